/*
 * Animates a UILabel from one integer to another over a given time and raises EndTextCounting when
 * the target is reached. StartCounting sets the state and a constant rate. Update then advances
 * the value each frame, formats it through an optional IIntegerFormatter and turns the label green
 * once the value passes the threshold. FinishCounting makes the next frame land on the target.
 */
using UnityEngine;

public class TextCounter : MonoBehaviour {

	public delegate void EndTextCountingEvent();
	public event EndTextCountingEvent EndTextCounting;

	[SerializeField]
	private UILabel _counterLabel;
	private bool _roll = false;
	private float _current;
	private int _to;
	private float _speed;
	private int _threshold;
	private IIntegerFormatter _formatter = null;

	public class TimeFormatter : IIntegerFormatter
	{
		#region IIntegerFormatter implementation
		public string Format (int iValue)
		{
			// Seconds are padded to two digits: 125 gives 2:05.
			string seconds = (iValue % 60 < 10) ? "0" + (iValue % 60).ToString() : (iValue % 60).ToString();
			return (iValue/60).ToString () + ":" + seconds;
		}
		#endregion

	}

	public class PercentageFormatter : IIntegerFormatter
	{
		#region IIntegerFormatter implementation
		public string Format (int iValue)
		{
			// The value is clamped to 0..100 before display, so 130 shows "100 %".
			return Mathf.Clamp(iValue,0,100).ToString () + " %";
		}
		#endregion
	}

	public interface IIntegerFormatter
	{
		string Format(int iValue);
	}

	public UILabel CounterLabel 
	{
		get 
		{
			return _counterLabel;
		}
		set
		{
			_counterLabel = value;
		}
	}

	public void StartCounting( int iFrom, int iTo, float time)
	{
		StartCounting(iFrom,iTo,time,int.MaxValue,null);
	}

	public void StartCounting( int iFrom, int iTo, float time, IIntegerFormatter formatter )
	{
		StartCounting(iFrom,iTo,time,int.MaxValue,formatter);
	}

	public void StartCounting( int iFrom, int iTo, float time, int threshold )
	{
		StartCounting(iFrom,iTo,time,threshold,null);
	}

	public void StartCounting( int iFrom, int iTo, float time, int threshold, IIntegerFormatter formatter )
	{
		_formatter = formatter;
		_to = iTo ;
		_current = iFrom;
		_roll = true;
		_counterLabel.text = (_formatter == null) ? iFrom.ToString () :  _formatter.Format(iFrom);
		_threshold = threshold;
		// The rate is units per second: counting from 0 to 300 over 2 s adds 150 per second. If
		// iTo is below iFrom, the first Update already meets the end test and the label jumps to
		// iTo.
		_speed = (float) (iTo - iFrom) / time;
	}

	public void FinishCounting()
	{
		_current = _to;
	}

	void Update()
	{
		if (_roll) 
		{
			_current+= Time.deltaTime * _speed;


			_counterLabel.text = (_formatter == null) ? Mathf.RoundToInt(_current).ToString() : _formatter.Format(Mathf.RoundToInt(_current));

			if( _current > _threshold )
				_counterLabel.color = Color.green;

			if( _current >= _to )
			{
				// The final text uses _to itself, so the overshoot from the last frame step is
				// never shown.
				_counterLabel.text = (_formatter == null) ? _to.ToString() : _formatter.Format(_to);
				_roll = false;

				if( EndTextCounting != null )
					EndTextCounting(); 
			}
		}
	}
}
