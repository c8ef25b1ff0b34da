// The studio's screen navigation (on the UI root): panel switches and their onSwitch* messages, the back key, the exit prompt.
using System;
using System.Collections.Generic;
using UnityEngine;
using Valbezo;

/// <summary>
/// The panel transitions. Nothing is drawn, so a transition is its timing and its messages:
/// E_NONE is immediate, every other type takes TransitionDuration.
/// </summary>
public enum ETransitionType
{
	E_NONE,
	DEFAULT,
	E_LAYER,
	// The old panel leaves to the left, the new one comes from the right.
	ETT_ANIM_PANEL_NEXT_MIDDLE,
	// The old panel leaves to the right, the new one comes from the left.
	ETT_ANIM_PANEL_PREVIOUS_MIDDLE,
	E_TYPE_CENTER_DOWN,
	SlideHorizontal,
	SWITCH_MIDDLE,
	SWITCH_MIDDLE_THEN_BACK,
}

public class NavigationManager : MonoBehaviour
{
	/// <summary>
	/// Shorter than the screens' own 0.5 s slides, so a switch has sent onSwitchFinishExit before
	/// a screen's tween deactivates the container holding the old panel.
	/// </summary>
	private const float TransitionDuration = 0.4f;

	private class Switch
	{
		public UIPanel from;
		public UIPanel to;
		public ETransitionType transition;
		public float time;
		public bool middleSent;
	}

	[SerializeField]
	private PopupConfirmExitGame _popupConfirmExitGame;

	/// <summary>
	/// The first switch runs; the others wait their turn, so each panel gets its messages in order.
	/// </summary>
	private readonly List<Switch> _switches = new List<Switch>();

	private static NavigationManager _instance = null;

	public static NavigationManager Instance
	{
		get { return _instance; }
	}

	public static bool IsSwitching
	{
		get { return _instance != null && _instance._switches.Count > 0; }
	}

	/// <summary>
	/// While set (an ad or the loading screen is up), the back key goes here and nowhere else.
	/// </summary>
	public Action BackNavigationAndroidHandler { get; set; }

	private void Awake()
	{
		_instance = this;
	}

	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
	}

	public static void LaunchSwitchStatic(UIPanel from, UIPanel to)
	{
		LaunchSwitchStatic(from, to, ETransitionType.DEFAULT);
	}

	/// <summary>
	/// onSwitchStartExit goes to 'from' at once; at the middle 'to' is activated and gets
	/// onSwitchMiddle; at the end 'from' gets onSwitchFinishExit and is deactivated, then 'to' gets
	/// onSwitchFinished. Either panel may be null.
	/// </summary>
	public static void LaunchSwitchStatic(UIPanel from, UIPanel to, ETransitionType transition)
	{
		ValbezoDebug.Log("[NavigationManager] Switch " + (from != null ? from.name : "null") + " -> " + (to != null ? to.name : "null") + " (" + transition + ")");
		Switch s = new Switch();
		s.from = from;
		s.to = to;
		s.transition = transition;
		_instance._switches.Add(s);
		if (_instance._switches.Count == 1)
		{
			_instance.StartSwitches();
		}
	}

	/// <summary>
	/// Activates or deactivates a panel; activating also wakes its children when all are inactive
	/// (NGUI's rule).
	/// </summary>
	public static void SetActiveState(Transform panel, bool state)
	{
		NGUITools.SetActive(panel.gameObject, state);
	}

	public void OnExitGame()
	{
		NotificationsManager.AskForPopup(_popupConfirmExitGame, new object[] { "ExitGame_PopupTitle", "ExitGame_PopupDesc", gameObject.GetFullName(), string.Empty });
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			OnBackKey();
		}

		if (_switches.Count > 0)
		{
			Switch s = _switches[0];
			s.time += Time.unscaledDeltaTime;
			if (!s.middleSent && s.time >= TransitionDuration * 0.5f)
			{
				Middle(s);
			}
			if (s.time >= TransitionDuration)
			{
				End(s);
				StartSwitches();
			}
		}
	}

	private void OnBackKey()
	{
		if (BackNavigationAndroidHandler != null)
		{
			BackNavigationAndroidHandler();
		}
		else if (NotificationsManager.DisplayingPopup)
		{
			NotificationsManager.TopPopup.OnBackActionCalled();
		}
	}

	/// <summary>
	/// Starts the first waiting switch; an E_NONE switch runs to its end at once and the next one
	/// starts.
	/// </summary>
	private void StartSwitches()
	{
		while (_switches.Count > 0)
		{
			Switch s = _switches[0];
			Send(s.from, "onSwitchStartExit");
			if (s.transition != ETransitionType.E_NONE)
			{
				return;
			}
			Middle(s);
			End(s);
		}
	}

	private void Middle(Switch s)
	{
		s.middleSent = true;
		if (s.to != null)
		{
			SetActiveState(s.to.transform, true);
			Send(s.to, "onSwitchMiddle");
		}
	}

	/// <summary>
	/// The switch stays first in the list until its messages are sent, so a switch launched from
	/// one of them waits.
	/// </summary>
	private void End(Switch s)
	{
		if (s.from != null)
		{
			Send(s.from, "onSwitchFinishExit");
			SetActiveState(s.from.transform, false);
		}
		Send(s.to, "onSwitchFinished");
		_switches.Remove(s);
	}

	private static void Send(UIPanel panel, string message)
	{
		if (panel != null)
		{
			panel.gameObject.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}
	}
}
