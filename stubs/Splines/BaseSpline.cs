// Stand-in for the spline plug-in: the spline base, with its wrap modes and the iterator that walks a spline by distance.
using UnityEngine;

public abstract class BaseSpline
{
	public enum SplineWrapMode
	{
		Loop,
		PingPong,
		Repeat,
		Once
	}

	private SplineWrapMode _wrapMode = SplineWrapMode.Once;

	public SplineWrapMode WrapMode
	{
		get { return _wrapMode; }
		set { _wrapMode = value; }
	}

	public bool DrawingGizmo { get; set; }

	public abstract float Length { get; }

	// Local position and unit direction at a distance in [0, Length] from the start.
	protected abstract Vector3 PositionAt(float distance);
	protected abstract Vector3 TangentAt(float distance);

	public SplineIterator GetIterator()
	{
		return new SplineIterator(this, false);
	}

	// Starts at the end and runs towards the start.
	public SplineIterator GetReverseIterator()
	{
		return new SplineIterator(this, true);
	}

	private float Wrap(float distance)
	{
		float length = Length;
		if (length <= 0f)
		{
			return 0f;
		}
		switch (_wrapMode)
		{
			case SplineWrapMode.Loop:
			case SplineWrapMode.Repeat:
				return Mathf.Repeat(distance, length);
			case SplineWrapMode.PingPong:
				return Mathf.PingPong(distance, length);
			default:
				return Mathf.Clamp(distance, 0f, length);
		}
	}

	public class SplineIterator
	{
		private readonly BaseSpline _spline;
		private readonly bool _reverse;
		private float _offset;
		private Transform _transform;

		public SplineIterator(BaseSpline spline, bool reverse)
		{
			_spline = spline;
			_reverse = reverse;
		}

		public void Reset()
		{
			_offset = 0f;
		}

		public void SetOffset(float offset)
		{
			_offset = offset;
		}

		// With a transform, positions and tangents come out in world space; without, in the spline's local space.
		public void SetTransform(Transform transform)
		{
			_transform = transform;
		}

		public Vector3 GetPosition()
		{
			Vector3 position = _spline.PositionAt(Distance);
			return _transform != null ? _transform.TransformPoint(position) : position;
		}

		public Vector3 GetTangent()
		{
			Vector3 tangent = _spline.TangentAt(Distance);
			if (_reverse)
			{
				tangent = -tangent;
			}
			return _transform != null ? _transform.TransformDirection(tangent) : tangent;
		}

		private float Distance
		{
			get
			{
				float distance = _spline.Wrap(_offset);
				return _reverse ? _spline.Length - distance : distance;
			}
		}
	}
}
