// The studio's gameplay timer: advances by the scaled frame time only when its owner calls Update, and reports its end once.
using System;
using UnityEngine;

[Serializable]
public class GameplayTimer
{
	[SerializeField]
	private float _timerDuration = 1f;

	private float _timerTime;
	private bool _inTimer;

	public event Action timerEndedEvent;

	public float TimerDuration
	{
		get { return _timerDuration; }
		set { _timerDuration = value; }
	}

	// Seconds elapsed since the start (or the last period of a loop).
	public float timerTime
	{
		get { return _timerTime; }
		set { _timerTime = value; }
	}

	public float timerRatio
	{
		get { return _timerDuration > 0f ? _timerTime / _timerDuration : 1f; }
	}

	public bool inTimer
	{
		get { return _inTimer; }
	}

	public void Init()
	{
		_inTimer = false;
		_timerTime = 0f;
	}

	public void StartTimer()
	{
		_timerTime = 0f;
		_inTimer = true;
	}

	public void Stop()
	{
		_inTimer = false;
	}

	public virtual void Update()
	{
		if (!_inTimer)
		{
			return;
		}
		_timerTime += Time.deltaTime;
		if (_timerTime >= _timerDuration)
		{
			_timerTime = _timerDuration;
			_inTimer = false;
			RaiseTimerEnded();
		}
	}

	protected void RaiseTimerEnded()
	{
		if (timerEndedEvent != null)
		{
			timerEndedEvent();
		}
	}
}
