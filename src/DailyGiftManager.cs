/*
 * Lazily created singleton that tracks a daily visit streak in local user settings. Each read of
 * TodayGiftAvailable compares the stored last-visit time with now, then overwrites it with now. If
 * more than a day was skipped, it resets the streak. On a new day it advances the stored day
 * counter, up to 5.
 */
using UnityEngine;
using System;

public class DailyGiftManager
{
	private const string c_valueNameCurrentDay = "CurrentDay";
	private const string c_valueNameLastDate = "LastDate";

	private int _currentDay = 0;
	private bool _isADailyGift = false;

	private bool _sameDay = false;
	private bool _consecutiveDay = true;

	private DailyGiftManager():base(){}

	private static DailyGiftManager _instance = null;

	public static DailyGiftManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new DailyGiftManager();
			}
			return _instance;
		}
	}

	public int CurrentDay
	{
		get{ return _currentDay; }
	}

	public bool TodayGiftAvailable
	{
		get
		{
			// Reading this has side effects: it rewrites the last date, so a second read on the
			// same day returns false.
			InitDailyGift();
			return _isADailyGift;
		}
	}

	private void InitDailyGift()
	{
		_isADailyGift = false;

		CheckDayOK();
		
		if(!_consecutiveDay)
		{
			ResetSettings();
		}
		
		if(!_sameDay)
		{
			_isADailyGift = true;
			FindCurrentDay();
		}
	}

	private void ResetSettings()
	{
		_currentDay = 0;
		
		_sameDay = false;
		_consecutiveDay = true;
		
		Valbezo.Game.UserSettings.Instance.SetStoredValue (Valbezo.Game.EEnvDict.E_LOCAL, c_valueNameCurrentDay, 0);
	}

	private void FindCurrentDay()
	{
		bool found = Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_LOCAL, c_valueNameCurrentDay, out _currentDay);
		
		// A missing or zero counter becomes 1; otherwise it increments and holds at 5. Example: a
		// stored 4 becomes 5, and a stored 5 stays 5.
		if (found && _currentDay != 0)
		{
			if(_currentDay != 5)
			{
				 _currentDay ++;
			}
		}
		else
		{
			_currentDay = 1;
		}
		
		Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_LOCAL, c_valueNameCurrentDay, _currentDay);
	}

	private void CheckDayOK()
	{
		string storedDateInString;
		bool found = Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_LOCAL, c_valueNameLastDate, out storedDateInString);
		
		// With no stored date, _sameDay keeps its earlier value, which is false at first, so the
		// first visit counts as a new day.
		if (found && storedDateInString != string.Empty)
		{
			long lastDate = 0;
			if (long.TryParse(storedDateInString, out lastDate))
			{	
				DateTime todayDate = DateTime.Now;
				// The date is stored as the ToBinary long in string form, and FromBinary turns it
				// back into a DateTime.
				DateTime lastDateCame = DateTime.FromBinary(lastDate);

				IsSameDay(lastDateCame, todayDate);
				IsConsecutiveDay(lastDateCame, todayDate);
			}
		}

		Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_LOCAL, c_valueNameLastDate, DateTime.Now.ToBinary().ToString());
	}

	private void IsSameDay(DateTime lastDateCame, DateTime todayDate)
	{
		_sameDay = lastDateCame.Date == todayDate.Date;
	}

	private void IsConsecutiveDay(DateTime lastDateCame, DateTime todayDate)
	{
		DateTime lastDatePlusOne = lastDateCame.Add (new TimeSpan(1, 0, 0, 0));

		// The streak holds on the same day or exactly the next calendar day. Example: a last visit
		// on the 10th keeps it on the 11th and resets it on the 12th.
		_consecutiveDay = _sameDay || todayDate.Date == lastDatePlusOne.Date;
	}

}
