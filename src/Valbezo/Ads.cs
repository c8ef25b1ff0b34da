// The studio's ads manager: interstitials through an interstitial provider, rewards through the rewarded network.
using System;
using System.Collections.Generic;

namespace Valbezo
{
	public class Ads
	{
		private const string SplashLocation = "Splash";

		private static Ads _instance = null;
		private static bool _isEnable = true;

		// Both stay null until InitAllAds (the age check passed): no ad is shown before that.
		private IAdsInterstitialProvider _interstitialProvider = null;
		private RewardedAdsNetwork _rewardedNetwork = null;

		public static Ads Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Ads();
				}
				return _instance;
			}
		}

		/// <summary>
		/// False once the no-ads item is owned; interstitials then call back false.
		/// </summary>
		public static bool IsEnable
		{
			get { return _isEnable; }
		}

		public static void DisableAds()
		{
			ValbezoDebug.Log("[Ads] Ads disabled.");
			_isEnable = false;
		}

		/// <summary>
		/// The Android back key while an ad is up: closes it through the provider.
		/// </summary>
		public Action BackNavigationAndroidHandler
		{
			get { return OnBackPressed; }
		}

		public void InitAllAds()
		{
			ValbezoDebug.Log("[Ads] InitAllAds");
			_interstitialProvider = Chartboost.Instance;
			_interstitialProvider.Initialize();
			// The first interstitials are cached now, so the splash and the first in-menu ad can show.
			_interstitialProvider.CacheInterstitial(SplashLocation, null);
			_interstitialProvider.CacheInterstitial(string.Empty, null);

			_rewardedNetwork = RewardedAdsNetwork.Instance;
			_rewardedNetwork.Initialize();
		}

		public void ShowSplashInterstitial(Action<bool> completionAction)
		{
			ShowInterstitial(SplashLocation, completionAction);
		}

		public void ShowInterstitial(string location, Action<bool> completionAction)
		{
			if (_isEnable && _interstitialProvider == null)
			{
				ValbezoDebug.Log("[Ads] ShowInterstitial: ads are not initialised");
			}
			if (_isEnable && _interstitialProvider != null)
			{
				_interstitialProvider.ShowInterstitial(location, completionAction);
			}
			else if (completionAction != null)
			{
				completionAction(false);
			}
		}

		public void CacheInterstitial(string location, Action<bool> completionAction)
		{
			if (_isEnable && _interstitialProvider != null)
			{
				_interstitialProvider.CacheInterstitial(location, completionAction);
			}
			else if (completionAction != null)
			{
				completionAction(false);
			}
		}

		/// <summary>
		/// With checkAvailability, a type with nothing to offer calls back false without showing.
		/// </summary>
		public void ShowRewardedAds(ERewardedAdsType type, bool checkAvailability, Action<bool> completionAction)
		{
			if (_rewardedNetwork == null || (checkAvailability && !IsRewardedAdsAvailable(type)))
			{
				ValbezoDebug.Log("[Ads] No rewarded ad available: " + type);
				if (completionAction != null)
				{
					completionAction(false);
				}
				return;
			}
			_rewardedNetwork.Show(type.ToString(), completionAction);
		}

		public bool IsRewardedAdsAvailable(ERewardedAdsType type)
		{
			return _rewardedNetwork != null && _rewardedNetwork.IsRewardAvailable();
		}

		/// <summary>
		/// Hands on the rewards the network holds for the player (not yet spent); nothing without a network.
		/// </summary>
		public void CheckRewardedCoinsOnAds(ERewardedAdsType type, Action<List<OfferData>> completionAction)
		{
			if (_rewardedNetwork != null && completionAction != null)
			{
				completionAction(_rewardedNetwork.GetEarnedRewards());
			}
		}

		public void SpendRewardCoins(List<OfferData> offers)
		{
			ValbezoDebug.Log("[Ads] SpendRewardCoins: " + offers.Count);
			if (_rewardedNetwork != null)
			{
				_rewardedNetwork.SpendRewards(offers);
			}
		}

		private void OnBackPressed()
		{
			if (_interstitialProvider != null)
			{
				_interstitialProvider.OnBackPressed();
			}
		}
	}
}
