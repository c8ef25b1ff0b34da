// Stand-in for the spline plug-in: the component holding a spline; every child of its object is a control point, in order.
using UnityEngine;

public class UniSplineComponent : MonoBehaviour
{
	private UniSpline _spline;

	public UniSpline Spline
	{
		get
		{
			if (_spline == null)
			{
				_spline = new UniSpline(transform);
			}
			return _spline;
		}
	}
}
