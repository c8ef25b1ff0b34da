// The studio's parabolic mover: flies its object on an arc to a point, then reports the hit and the end.
using System;
using UnityEngine;

public class ParabolicMover : MonoBehaviour
{
	private Vector3 _start;
	private Vector3 _target;
	private float _height;
	private float _duration;
	private bool _orientAlongPath;
	private float _time;
	private bool _moving;
	private Action<GameObject> _onEnd;
	private Action<GameObject> _onHit;

	// The arc rises height above the straight line at its middle; speed is along that line, in units per second.
	public void ParabolaTo(Vector3 target, float height, float speed, bool orientAlongPath)
	{
		_target = target;
		_height = height;
		_orientAlongPath = orientAlongPath;
		_duration = speed > 0f ? Vector3.Distance(transform.position, target) / speed : 0f;
	}

	// Leaves from where the object stands now.
	public void StartFx(Action<GameObject> onEnd, Action<GameObject> onHit)
	{
		_onEnd = onEnd;
		_onHit = onHit;
		_start = transform.position;
		_time = 0f;
		_moving = true;
	}

	// Ends the flight where it is: no hit, only the end callback.
	public void Stop()
	{
		if (!_moving)
		{
			return;
		}
		_moving = false;
		_onHit = null;
		Finish();
	}

	private void Update()
	{
		if (!_moving || InGameScene.Paused)
		{
			return;
		}
		_time += Time.deltaTime;
		float t = _duration > 0f ? Mathf.Clamp01(_time / _duration) : 1f;
		Vector3 position = Vector3.Lerp(_start, _target, t) + Vector3.up * (4f * _height * t * (1f - t));
		if (_orientAlongPath && position != transform.position)
		{
			transform.forward = position - transform.position;
		}
		transform.position = position;
		if (t >= 1f)
		{
			_moving = false;
			Action<GameObject> onHit = _onHit;
			_onHit = null;
			if (onHit != null)
			{
				onHit(gameObject);
			}
			Finish();
		}
	}

	private void Finish()
	{
		Action<GameObject> onEnd = _onEnd;
		_onEnd = null;
		if (onEnd != null)
		{
			onEnd(gameObject);
		}
	}
}
