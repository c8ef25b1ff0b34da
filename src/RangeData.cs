/*
 * An immutable pair of a range category and its distance, both fixed by the constructor.
 */
using System;

public class RangeData {

	public enum ERange
	{
		E_RANGE_SHORT = 0,
		E_RANGE_LONG,
		E_RANGE_INFINITY,
	}

	private ERange _eRange;
	private float _rangeDistance = 100.0f;

	public RangeData(float distance, ERange eRange)
	{
		_rangeDistance = distance;
		_eRange = eRange;
	}

	public float RangeDistance
	{
		get { return _rangeDistance; }
	}

	public ERange Range
	{
		get { return _eRange; }
	}
}
