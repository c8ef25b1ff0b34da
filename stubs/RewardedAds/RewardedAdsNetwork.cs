// Stand-in for the rewarded-video/offerwall network: no real ad; it offers only the rewards a host call gave it.
using System;
using System.Collections.Generic;
using UnityEngine;

public class RewardedAdsNetwork
{
	private static RewardedAdsNetwork _instance;

	private readonly List<OfferData> _offered = new List<OfferData>();
	private readonly List<OfferData> _earned = new List<OfferData>();

	public static RewardedAdsNetwork Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new RewardedAdsNetwork();
			}
			return _instance;
		}
	}

	// Host only: the next ad watched earns this many coins.
	public void OfferReward(int amount)
	{
		_offered.Add(new OfferData(amount));
	}

	public void Initialize()
	{
		Debug.Log("[RewardedAds] Initialize");
	}

	public bool IsRewardAvailable()
	{
		return _offered.Count > 0;
	}

	// Watching moves the first offered reward to the earned ones; nothing offered: false.
	public void Show(string placement, Action<bool> completionAction)
	{
		bool watched = _offered.Count > 0;
		if (watched)
		{
			_earned.Add(_offered[0]);
			_offered.RemoveAt(0);
			Debug.Log("[RewardedAds] " + placement + " watched");
		}
		if (completionAction != null)
		{
			completionAction(watched);
		}
	}

	public List<OfferData> GetEarnedRewards()
	{
		return new List<OfferData>(_earned);
	}

	public void SpendRewards(List<OfferData> offers)
	{
		foreach (OfferData offer in offers)
		{
			_earned.Remove(offer);
		}
	}
}
