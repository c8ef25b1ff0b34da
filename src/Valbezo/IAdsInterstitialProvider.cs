// What Ads needs from an interstitial network (Chartboost is one).
using System;

namespace Valbezo
{
	public interface IAdsInterstitialProvider
	{
		void Initialize();
		void OnBackPressed();
		void ShowInterstitial(string sLocation, Action<bool> completionAction);
		void CacheInterstitial(string sLocation, Action<bool> completionAction);
	}
}
