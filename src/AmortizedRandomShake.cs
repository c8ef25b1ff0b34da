// The studio's camera shake: a random offset that ramps up, then dies away, optionally weaker far from its source.
using UnityEngine;

public class AmortizedRandomShake : CameraFx
{
	private readonly float _scale;
	private readonly float _frequency;
	private readonly float _duration;
	private readonly float _amortizement;
	private readonly float _startDuration;
	private readonly float _cameraDistanceAmortizement;
	private readonly Transform _source;
	private readonly Transform _camera;
	private readonly bool _loop;

	private float _time;
	private float _sinceTarget;
	private Vector3 _from;
	private Vector3 _to;

	public AmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration)
		: this(scale, frequency, duration, amortizement, startDuration, 0f, null, null, false)
	{
	}

	public AmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration, bool loop)
		: this(scale, frequency, duration, amortizement, startDuration, 0f, null, null, loop)
	{
	}

	// scale: largest offset; frequency: new random directions per second; amortizement: decay rate per second after the
	// startDuration ramp; a looping shake starts over every duration and never finishes. The offset is divided by
	// 1 + cameraDistanceAmortizement x the distance from source to camera.
	public AmortizedRandomShake(float scale, float frequency, float duration, float amortizement, float startDuration,
		float cameraDistanceAmortizement, Transform source, Transform camera, bool loop)
	{
		_scale = scale;
		_frequency = frequency;
		_duration = duration;
		_amortizement = amortizement;
		_startDuration = startDuration;
		_cameraDistanceAmortizement = cameraDistanceAmortizement;
		_source = source;
		_camera = camera;
		_loop = loop;
		_to = Random.insideUnitSphere;
	}

	public override Vector3 Update(float dt)
	{
		_time += dt;
		if (_time >= _duration)
		{
			if (!_loop)
			{
				IsFinished = true;
				return Vector3.zero;
			}
			_time = _duration > 0f ? _time % _duration : 0f;
		}

		_sinceTarget += dt;
		float period = _frequency > 0f ? 1f / _frequency : float.MaxValue;
		if (_sinceTarget >= period)
		{
			_sinceTarget = 0f;
			_from = _to;
			_to = Random.insideUnitSphere;
		}

		float amplitude = _scale * Mathf.Exp(-_amortizement * Mathf.Max(0f, _time - _startDuration));
		if (_startDuration > 0f)
		{
			amplitude *= Mathf.Clamp01(_time / _startDuration);
		}
		if (_source != null && _camera != null)
		{
			amplitude /= 1f + _cameraDistanceAmortizement * Vector3.Distance(_source.position, _camera.position);
		}
		return Vector3.Lerp(_from, _to, _sinceTarget / period) * amplitude;
	}
}
