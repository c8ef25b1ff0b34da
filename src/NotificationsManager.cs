// The studio's popup queue (one popup at a time, or on top when asked) and floating-text queue (one at a time).
using System;
using System.Collections.Generic;
using UnityEngine;

public static class NotificationsManager
{
	private class PopupRequest
	{
		public AbstractValbezoPopup popup;
		/// <summary>
		/// Set: 'popup' is a prefab, copied under this parent and destroyed when it finishes.
		/// Null: 'popup' is a scene object, activated in place and deactivated when it finishes.
		/// </summary>
		public Transform parent;
		public object[] args;
		public Action onDismissed;
		public AbstractValbezoPopup shown;
	}

	private class FloatingTextRequest
	{
		public SkippableFloatingText prefab;
		public Transform parent;
		public object[] args;
	}

	/// <summary>
	/// The popups on screen; the last one is on top and gets the back key.
	/// </summary>
	private static readonly List<PopupRequest> _shown = new List<PopupRequest>();
	private static readonly Queue<PopupRequest> _waiting = new Queue<PopupRequest>();
	private static readonly Queue<FloatingTextRequest> _waitingTexts = new Queue<FloatingTextRequest>();
	private static bool _showingText = false;

	/// <summary>
	/// Raised when the last popup closes and none is waiting.
	/// </summary>
	public static event Action AllPopupAreFinished;

	public static bool DisplayingPopup
	{
		get { return _shown.Count > 0; }
	}

	internal static AbstractValbezoPopup TopPopup
	{
		get { return _shown.Count > 0 ? _shown[_shown.Count - 1].shown : null; }
	}

	/// <summary>
	/// A scene popup. It waits while another popup shows, unless onTop opens it above that one.
	/// </summary>
	public static void AskForPopup(AbstractValbezoPopup popup, object[] args = null, bool onTop = false)
	{
		Ask(popup, null, args, onTop, null);
	}

	/// <summary>
	/// A popup prefab copied under parent (a scene popup if parent is null). The parent type is
	/// generic so that AskForPopup(popup, null), where null gives no type, means the overload above.
	/// </summary>
	public static void AskForPopup<T>(AbstractValbezoPopup popup, T parent, object[] args = null, bool onTop = false, Action onDismissed = null) where T : Transform
	{
		Ask(popup, parent, args, onTop, onDismissed);
	}

	public static void AskForFloatingText(SkippableFloatingText prefab, Transform parent, params object[] args)
	{
		FloatingTextRequest request = new FloatingTextRequest();
		request.prefab = prefab;
		request.parent = parent;
		request.args = args;
		_waitingTexts.Enqueue(request);
		if (!_showingText)
		{
			ShowNextFloatingText();
		}
	}

	public static void OnFloatingTextFinished()
	{
		_showingText = false;
		ShowNextFloatingText();
	}

	/// <summary>
	/// Called by AbstractValbezoPopup.OnFinish: closes the popup, calls its dismissal callback,
	/// then shows the next waiting popup or raises AllPopupAreFinished.
	/// </summary>
	internal static void PopupHasFinished(AbstractValbezoPopup popup)
	{
		PopupRequest request = _shown.Find(r => r.shown == popup);
		if (request == null)
		{
			ValbezoDebug.LogWarning("[NotificationsManager] " + popup.name + " finished but is not displayed.");
			return;
		}
		_shown.Remove(request);
		ValbezoDebug.Log("[NotificationsManager] Popup " + popup.name + " finished.");

		if (request.parent != null)
		{
			UnityEngine.Object.Destroy(popup.gameObject);
		}
		else
		{
			NGUITools.SetActive(popup.gameObject, false);
		}

		if (request.onDismissed != null)
		{
			request.onDismissed();
		}

		if (_shown.Count == 0)
		{
			if (_waiting.Count > 0)
			{
				Show(_waiting.Dequeue());
			}
			else if (AllPopupAreFinished != null)
			{
				AllPopupAreFinished();
			}
		}
	}

	private static void Ask(AbstractValbezoPopup popup, Transform parent, object[] args, bool onTop, Action onDismissed)
	{
		PopupRequest request = new PopupRequest();
		request.popup = popup;
		request.parent = parent;
		request.args = args;
		request.onDismissed = onDismissed;
		if (onTop || _shown.Count == 0)
		{
			Show(request);
		}
		else
		{
			_waiting.Enqueue(request);
		}
	}

	/// <summary>
	/// The popup counts as displayed before ShowPopup runs, so a popup it asks for waits behind it.
	/// </summary>
	private static void Show(PopupRequest request)
	{
		if (request.parent != null)
		{
			request.shown = NGUITools.AddChild(request.parent.gameObject, request.popup.gameObject).GetComponent<AbstractValbezoPopup>();
		}
		else
		{
			request.shown = request.popup;
		}
		NGUITools.SetActive(request.shown.gameObject, true);
		_shown.Add(request);
		ValbezoDebug.Log("[NotificationsManager] Showing popup " + request.shown.name + ".");
		request.shown.ShowPopup(request.args);
	}

	private static void ShowNextFloatingText()
	{
		if (_waitingTexts.Count == 0)
		{
			return;
		}
		FloatingTextRequest request = _waitingTexts.Dequeue();
		_showingText = true;
		SkippableFloatingText text = NGUITools.AddChild(request.parent.gameObject, request.prefab.gameObject).GetComponent<SkippableFloatingText>();
		text.Display(request.args);
	}
}
