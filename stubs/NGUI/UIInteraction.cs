// Stand-in for the NGUI UI toolkit: the UI camera (event delivery), buttons, button messages and tweens, sliders.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
	static List<UICamera> _cameras = new List<UICamera>();

	// The Camera of the first enabled, active UICamera.
	public static Camera mainCamera
	{
		get
		{
			foreach (UICamera cam in _cameras)
			{
				if (cam != null && cam.enabled && cam.gameObject.activeInHierarchy)
				{
					return cam.GetComponent<Camera>();
				}
			}
			return null;
		}
	}

	// How NGUI delivers an event; the host clicks with Notify(go, "OnClick", null).
	public static void Notify(GameObject go, string funcName, object obj)
	{
		if (go != null)
		{
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
	}

	void Awake()
	{
		_cameras.Add(this);
	}

	void OnDestroy()
	{
		_cameras.Remove(this);
	}
}

public class UIButtonColor : MonoBehaviour
{
}

public class UIButton : UIButtonColor
{
	// What UpdateColor last showed (NGUI tints the widget; nothing is drawn here).
	public bool showsEnabled { get; private set; } = true;

	// A disabled button's collider is off, so it takes no clicks.
	public bool isEnabled
	{
		get
		{
			Collider col = GetComponent<Collider>();
			return col != null && col.enabled;
		}
		set
		{
			Collider col = GetComponent<Collider>();
			if (col != null && col.enabled != value)
			{
				col.enabled = value;
				UpdateColor(value, false);
			}
		}
	}

	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		showsEnabled = shouldBeEnabled;
	}
}

public class UIButtonMessage : MonoBehaviour
{
	public enum Trigger
	{
		OnClick,
		OnMouseOver,
		OnMouseOut,
		OnPress,
		OnRelease,
		OnDoubleClick,
	}

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	void OnClick()
	{
		if (enabled && trigger == Trigger.OnClick)
		{
			Send();
		}
	}

	void Send()
	{
		if (string.IsNullOrEmpty(functionName))
		{
			return;
		}
		if (target == null)
		{
			target = gameObject;
		}
		if (includeChildren)
		{
			foreach (Transform t in target.GetComponentsInChildren<Transform>())
			{
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}

public class UIButtonTween : MonoBehaviour
{
	public GameObject tweenTarget;
	public int tweenGroup = 0;
	public bool includeChildren = false;

	void OnClick()
	{
		if (enabled)
		{
			Play(true);
		}
	}

	// Plays the target's tweens of this group; nothing when the target is inactive.
	public void Play(bool forward)
	{
		GameObject go = (tweenTarget == null) ? gameObject : tweenTarget;
		if (!go.activeInHierarchy)
		{
			return;
		}
		UITweener[] tweens = includeChildren ? go.GetComponentsInChildren<UITweener>() : go.GetComponents<UITweener>();
		foreach (UITweener tween in tweens)
		{
			if (tween.tweenGroup == tweenGroup)
			{
				tween.Play(forward);
			}
		}
	}
}

public class UISlider : MonoBehaviour
{
	public static UISlider current;

	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	[SerializeField] float _value = 1f;

	// 0..1; a change is sent to eventReceiver's functionName with the new value.
	public float sliderValue
	{
		get { return _value; }
		set
		{
			float val = Mathf.Clamp01(value);
			if (val < 0.001f)
			{
				val = 0f;
			}
			if (val == _value)
			{
				return;
			}
			_value = val;
			if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			{
				current = this;
				eventReceiver.SendMessage(functionName, val, SendMessageOptions.DontRequireReceiver);
				current = null;
			}
		}
	}
}
