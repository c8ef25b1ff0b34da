// The studio's one-shot effect: plays the object's animation (or lasts a set time when it has none), then reports its end.
using System;
using UnityEngine;

public class SimpleFx : MonoBehaviour
{
	// Seconds the effect lasts when the object has no animation clip; 0 or less: until StopFx.
	[SerializeField]
	private float _duration = 1f;

	private Animation _animation;
	private Action<GameObject> _onEnd;
	private Action<GameObject> _onStopped;
	private bool _playing;
	private float _time;

	public event Action<GameObject> fXEndEvent;

	public bool Playing
	{
		get { return _playing; }
	}

	public void StartFx()
	{
		StartFx(null);
	}

	// onEnd gets the effect's GameObject when it ends by itself or is stopped.
	public void StartFx(Action<GameObject> onEnd)
	{
		_onEnd = onEnd;
		_onStopped = null;
		_playing = true;
		_time = 0f;
		_animation = GetComponentInChildren<Animation>();
		if (_animation != null && _animation.clip != null)
		{
			_animation.Rewind();
			_animation.Play();
		}
		else
		{
			_animation = null;
		}
	}

	public void StopFx()
	{
		StopFx(null);
	}

	// Ends the effect now; onStopped runs after the end callbacks (at once when nothing plays).
	public void StopFx(Action<GameObject> onStopped)
	{
		if (!_playing)
		{
			if (onStopped != null)
			{
				onStopped(gameObject);
			}
			return;
		}
		_onStopped = onStopped;
		End();
	}

	private void Update()
	{
		if (!_playing)
		{
			return;
		}
		_time += Time.deltaTime;
		if (_animation != null ? !_animation.isPlaying : (_duration > 0f && _time >= _duration))
		{
			End();
		}
	}

	private void End()
	{
		_playing = false;
		if (_animation != null)
		{
			_animation.Stop();
		}
		Action<GameObject> onEnd = _onEnd;
		Action<GameObject> onStopped = _onStopped;
		_onEnd = null;
		_onStopped = null;
		if (onEnd != null)
		{
			onEnd(gameObject);
		}
		if (onStopped != null)
		{
			onStopped(gameObject);
		}
		if (fXEndEvent != null)
		{
			fXEndEvent(gameObject);
		}
	}
}
