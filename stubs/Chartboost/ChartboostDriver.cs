// Stand-in for the Chartboost native driver: caches and "shows" interstitials by location and calls back; no real ad.
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChartboostDriver
{
	private readonly HashSet<string> _cached = new HashSet<string>();

	public void Initialize()
	{
		Debug.Log("[Chartboost] Initialize");
	}

	public void OnBackPressed()
	{
		Debug.Log("[Chartboost] Back pressed");
	}

	public bool IsInterstitialCached(string location)
	{
		return _cached.Contains(location);
	}

	public void CacheInterstitial(string location, Action<bool> completionAction)
	{
		_cached.Add(location);
		if (completionAction != null)
		{
			completionAction(true);
		}
	}

	// A cached interstitial is shown and closed at once (and no longer cached); else false.
	public void ShowInterstitial(string location, Action<bool> completionAction)
	{
		bool shown = _cached.Remove(location);
		if (shown)
		{
			Debug.Log("[Chartboost] interstitial shown");
		}
		if (completionAction != null)
		{
			completionAction(shown);
		}
	}
}
