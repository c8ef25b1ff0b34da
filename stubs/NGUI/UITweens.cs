// Stand-in for the NGUI UI toolkit: tweens (position, scale, alpha) that advance with time and call back.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Method
	{
		Linear,
		EaseIn,
		EaseOut,
		EaseInOut,
		BounceIn,
		BounceOut,
	}

	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	public delegate void OnFinished(UITweener tween);

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public bool ignoreTimeScale = true;
	public float delay = 0f;
	public float duration = 1f;
	public int tweenGroup = 0;
	public GameObject eventReceiver;
	public string callWhenFinished;
	public OnFinished onFinished;

	bool _started;
	float _delayLeft;
	float _factor;
	float _duration;
	float _amountPerDelta = 1f;
	int _lastFrame = -1;

	// Signed factor change per second: the sign is the direction.
	float AmountPerDelta()
	{
		if (_duration != duration)
		{
			_duration = duration;
			_amountPerDelta = (duration > 0f ? 1f / duration : 1000f) * (_amountPerDelta < 0f ? -1f : 1f);
		}
		return _amountPerDelta;
	}

	void OnEnable()
	{
		_lastFrame = Time.frameCount;
	}

	// Advances once a frame: a second call in the same frame (e.g. from Play) or the first ever adds no time.
	void Update()
	{
		float delta = (_lastFrame < 0 || _lastFrame == Time.frameCount) ? 0f : (ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
		_lastFrame = Time.frameCount;
		if (!_started)
		{
			_started = true;
			_delayLeft = delay;
		}
		if (_delayLeft > 0f)
		{
			_delayLeft -= delta;
			if (_delayLeft > 0f)
			{
				return;
			}
			delta = -_delayLeft;
			_delayLeft = 0f;
		}
		_factor += AmountPerDelta() * delta;
		if (style == Style.Loop)
		{
			if (_factor > 1f)
			{
				_factor -= Mathf.Floor(_factor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (_factor > 1f)
			{
				_factor = 1f - (_factor - Mathf.Floor(_factor));
				_amountPerDelta = -_amountPerDelta;
			}
			else if (_factor < 0f)
			{
				_factor = -_factor;
				_factor -= Mathf.Floor(_factor);
				_amountPerDelta = -_amountPerDelta;
			}
		}
		if (style == Style.Once && (_factor > 1f || _factor < 0f))
		{
			_factor = Mathf.Clamp01(_factor);
			Sample(_factor, true);
			enabled = false;
			if (onFinished != null)
			{
				onFinished(this);
			}
			if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished))
			{
				eventReceiver.SendMessage(callWhenFinished, this, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			Sample(_factor, false);
		}
	}

	public void Sample(float factor, bool isFinished)
	{
		float val = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn:
				val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val));
				break;
			case Method.EaseOut:
				val = Mathf.Sin(0.5f * Mathf.PI * val);
				break;
			case Method.EaseInOut:
				val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI);
				break;
			case Method.BounceIn:
				val = Bounce(val);
				break;
			case Method.BounceOut:
				val = 1f - Bounce(1f - val);
				break;
		}
		OnUpdate(val, isFinished);
	}

	static float Bounce(float val)
	{
		if (val < 0.363636f)
		{
			return 7.5685f * val * val;
		}
		if (val < 0.727272f)
		{
			val -= 0.545454f;
			return 7.5625f * val * val + 0.75f;
		}
		if (val < 0.909090f)
		{
			val -= 0.818181f;
			return 7.5625f * val * val + 0.9375f;
		}
		val -= 0.9545454f;
		return 7.5625f * val * val + 0.984375f;
	}

	/// <summary>
	/// As in NGUI, Play takes the magnitude of the current speed, applies the requested direction,
	/// enables the tween and calls Update at once. Here that Update adds no time, because of the
	/// same-frame guard, so it only samples the current factor. NGUI's Update would also advance by
	/// the last frame's delta.
	/// </summary>
	public void Play(bool forward)
	{
		_amountPerDelta = Mathf.Abs(AmountPerDelta());
		if (!forward)
		{
			_amountPerDelta = -_amountPerDelta;
		}
		enabled = true;
		Update();
	}

	// Back to the start of the current direction; the delay starts again.
	public void Reset()
	{
		_started = false;
		_factor = (_amountPerDelta < 0f) ? 1f : 0f;
		Sample(_factor, false);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localPosition = from * (1f - factor) + to * factor;
	}
}

public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	protected override void OnUpdate(float factor, bool isFinished)
	{
		transform.localScale = from * (1f - factor) + to * factor;
	}
}

public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	// The alpha of the panel on this object, else of the first widget on it or under it.
	protected override void OnUpdate(float factor, bool isFinished)
	{
		float alpha = Mathf.Lerp(from, to, factor);
		UIPanel panel = GetComponent<UIPanel>();
		if (panel != null)
		{
			panel.alpha = alpha;
			return;
		}
		UIWidget widget = GetComponentInChildren<UIWidget>();
		if (widget != null)
		{
			widget.alpha = alpha;
		}
	}
}
