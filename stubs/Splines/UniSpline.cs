// Stand-in for the spline plug-in: a spline of straight segments through the child points of its component's object.
using UnityEngine;

public class UniSpline : BaseSpline
{
	private readonly Transform _root;
	private Vector3[] _points = new Vector3[0];
	// _distances[i]: distance from the start to point i.
	private float[] _distances = new float[0];

	public UniSpline(Transform root)
	{
		_root = root;
	}

	public override float Length
	{
		get
		{
			Refresh();
			return _points.Length > 0 ? _distances[_points.Length - 1] : 0f;
		}
	}

	protected override Vector3 PositionAt(float distance)
	{
		Refresh();
		if (_points.Length == 0)
		{
			return Vector3.zero;
		}
		int i = Segment(distance);
		if (i < 0)
		{
			return _points[0];
		}
		float segmentLength = _distances[i + 1] - _distances[i];
		float t = segmentLength > 0f ? (distance - _distances[i]) / segmentLength : 0f;
		return Vector3.Lerp(_points[i], _points[i + 1], t);
	}

	protected override Vector3 TangentAt(float distance)
	{
		Refresh();
		int i = Segment(distance);
		return i < 0 ? Vector3.forward : (_points[i + 1] - _points[i]).normalized;
	}

	// The segment (from point i to i + 1, of non-zero length) holding the distance; -1 when there is none.
	private int Segment(float distance)
	{
		int found = -1;
		for (int i = 0; i + 1 < _points.Length; i++)
		{
			if (_distances[i + 1] > _distances[i])
			{
				found = i;
				if (distance < _distances[i + 1])
				{
					break;
				}
			}
		}
		return found;
	}

	// The points are the children's local positions, read again when the number of children changes.
	private void Refresh()
	{
		if (_points.Length == _root.childCount)
		{
			return;
		}
		_points = new Vector3[_root.childCount];
		_distances = new float[_points.Length];
		for (int i = 0; i < _points.Length; i++)
		{
			_points[i] = _root.GetChild(i).localPosition;
			_distances[i] = i == 0 ? 0f : _distances[i - 1] + Vector3.Distance(_points[i - 1], _points[i]);
		}
	}
}
