// Ads behind the age gate (COPPA): no age is ever given, so Ads is never initialised and every request to it is refused
// (callback false, "[Ads] ShowInterstitial: ads are not initialised"). Interstitials through InterstitialManager, the
// Chartboost wrapper on its own, free coins by video and the reward rules, achievements, live tiles.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

public class AdsTests
{
	private const string Refused = "[Ads] ShowInterstitial: ads are not initialised";

	// Plays until the results screen shows (the yeti falls, the continue screen runs out), reading the tutorial tips.
	private static void PlayUntilResults(TestGame game, string button)
	{
		Assert.True(game.Host.Click(button));
		game.Host.Wait(2f);
		for (int i = 0; i < 90 && Scene.FindActive("Panel_Score") == null; i++)
		{
			if (Scene.FindActive("Button_OK") != null)
				game.Host.Click("Button_OK");
			game.Host.Wait(1f);
		}
		game.Host.Wait(3f);
	}

	[Fact]
	public void AfterEverySecondGameTheResultsScreenAsksForAnInterstitialAndGoesOn()
	{
		using (TestGame game = ShopTests.AfterTutorial())
		{
			// Past the shop tutorial too (while it waits, the results screen shows it instead of an ad).
			UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS, "hasFinishedTutoGoToShop", true);
			int atBoot = game.Count(Refused);
			PlayUntilResults(game, "Button_Play");
			Assert.Contains("[InterstitialManager] BackFromInGame: 0", game.Log);
			Assert.Equal(atBoot, game.Count(Refused));
			PlayUntilResults(game, "Button_PlayAgain");
			Assert.Equal(atBoot + 1, game.Count(Refused));
			// The refusal called back: the results screen's buttons work again.
			Assert.True(Scene.FindActive("Button_PlayAgain").GetComponent<Collider>().enabled);
			Assert.DoesNotContain("[Ads] InitAllAds", game.Log);
			Assert.DoesNotContain("Exception", game.Log);
		}
	}

	[Fact]
	public void InterstitialsAreAskedForOnEvenCountsOnlyNotOnTheFirstStartNorOnceAdsAreBought()
	{
		using (TestGame game = new TestGame())
		{
			List<bool> results = new List<bool>();
			int before = game.Count(Refused);
			InterstitialManager.Instance.ShowInterstitial(results.Add);
			Assert.Equal(before, game.Count(Refused));
			game.Host.Quit();
			game.Launch();
			before = game.Count(Refused);
			InterstitialManager.Instance.ShowInterstitial(results.Add);
			InterstitialManager.Instance.BackFromInGame();
			InterstitialManager.Instance.ShowInterstitial(results.Add);
			InterstitialManager.Instance.BackFromInGame();
			Assert.Equal(before + 1, game.Count(Refused));

			Shop.Instance.GetGameItem("NoAdvertisementItem").Give(1);
			Assert.False(Ads.IsEnable);
			InterstitialManager.Instance.ShowInterstitial(results.Add);
			Assert.Equal(before + 1, game.Count(Refused));
			Assert.Equal(new[] { false, false, false, false }, results);
		}
	}

	[Fact]
	public void TheChartboostWrapperDrivesTheDriverOnlyWhenItsPluginIsEnabled()
	{
		using (TestGame game = new TestGame())
		{
			bool? cached = null, shown = null;
			Chartboost.Instance.Initialize();
			Assert.Contains("[Chartboost] Initialize", game.Log);
			Assert.False(Chartboost.Instance.IsInterstitialCached(""));
			Chartboost.Instance.CacheInterstitial(null, result => cached = result);
			Assert.True(cached.Value);
			Assert.True(Chartboost.Instance.IsInterstitialCached(null));
			Chartboost.Instance.ShowInterstitial(null, result => shown = result);
			Assert.True(shown.Value);
			Assert.Equal(1, game.Count("[Chartboost] interstitial shown"));
			Assert.False(Chartboost.Instance.IsInterstitialCached(""));
			Chartboost.Instance.ShowInterstitial("", result => shown = result);
			Assert.False(shown.Value);
		}
		using (TestGame game = new TestGame("{\"variables\": {}, \"plugins\": []}"))
		{
			bool? cached = null, shown = null;
			Chartboost.Instance.Initialize();
			Assert.Contains("[Chartboost] Chartboost is DISABLED.", game.Log);
			Chartboost.Instance.CacheInterstitial("", result => cached = result);
			Chartboost.Instance.ShowInterstitial("", result => shown = result);
			Assert.False(cached.Value);
			Assert.False(shown.Value);
			Assert.False(Chartboost.Instance.IsInterstitialCached(""));
			Assert.Equal(4, game.Count("[Chartboost] Chartboost driver not found!"));
			Assert.DoesNotContain("[Chartboost] Initialize", game.Log);
		}
	}

	[Fact]
	public void FreeCoinsShowTheTutorialFirstThenAskForAVideoThatGivesNothingBehindTheGate()
	{
		using (TestGame game = ShopTests.AfterTutorial())
		{
			RewardedAdsNetwork.Instance.OfferReward(100);
			Assert.True(game.Host.Click("Button_Shop"));
			game.Host.Wait(1f);
			Assert.True(game.Host.Click("Button_Gold"));
			game.Host.Wait(0.5f);
			// No rewarded ad is available behind the gate, so the button hides; its message still reaches WatchVideo.
			Assert.Null(Scene.FindActive("Button_FreeCoins"));
			GameObject box = Scene.FindActive("FreeCoins");
			box.SendMessage("OnWatchVideoClick");
			game.Host.Wait(0.5f);
			Assert.Contains("[popup] Popup_FreeCoinsTuto", game.Host.Screen());
			Assert.Equal(0, game.Count("[Ads] No rewarded ad available: RewardedVideo"));
			game.Host.Click("Popup_FreeCoinsTuto/Button_Yes");
			Assert.Equal(1, game.Count("[Ads] No rewarded ad available: RewardedVideo"));
			bool seen;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.Game, "HasAlreadyWatchFreeCoinsTuto", out seen) && seen);
			Assert.Equal(40, Shop.Instance.CurrentMoney);

			// No tutorial the second time: the ad is asked for at once.
			box.SendMessage("OnWatchVideoClick");
			game.Host.Wait(0.5f);
			Assert.DoesNotContain("Popup_FreeCoinsTuto", game.Host.Screen());
			Assert.Equal(2, game.Count("[Ads] No rewarded ad available: RewardedVideo"));
			Assert.Equal(40, Shop.Instance.CurrentMoney);
		}
	}

	private static void AssertTotals(int transactions, int coins)
	{
		int value;
		Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.Game, "totalNumberOfFreeTransactions", out value));
		Assert.Equal(transactions, value);
		Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.Game, "totalNumberOfCoinsEarnedInFreeTransactions", out value));
		Assert.Equal(coins, value);
	}

	[Fact]
	public void ARewardGivesItsCoinsCountsInTheStoredTotalsAndShowsAToast()
	{
		using (TestGame game = ShopTests.AfterTutorial())
		{
			WatchVideo.CallbackToSaveCoins(new List<OfferData> { new OfferData(100), new OfferData(0) });
			game.Host.Wait(0.1f);
			Assert.Equal(140, Shop.Instance.CurrentMoney);
			Assert.Contains("You earned 100 free coins!", game.Host.Screen());
			Assert.Equal(1, game.Count("[Analytics] iapFreeCoinOfferPurchase"));
			AssertTotals(1, 100);
			Assert.Equal(1, game.Count("[Ads] SpendRewardCoins: 2"));

			// A save that cannot be written keeps the reward unspent.
			string saveFolder = Engine.PersistentDataPath;
			Engine.PersistentDataPath = Path.Combine(UserSettings.SaveFilePath, "unwritable");
			WatchVideo.CallbackToSaveCoins(new List<OfferData> { new OfferData(10) });
			Engine.PersistentDataPath = saveFolder;
			Assert.Equal(0, game.Count("[Ads] SpendRewardCoins: 1"));
			Assert.Equal(150, Shop.Instance.CurrentMoney);

			// Stored: the next start goes on from there; no offer gives nothing.
			game.Host.Quit();
			game.Launch();
			WatchVideo.CallbackToSaveCoins(new List<OfferData> { new OfferData(50) });
			WatchVideo.CallbackToSaveCoins(new List<OfferData>());
			Assert.Equal(200, Shop.Instance.CurrentMoney);
			AssertTotals(3, 160);
			Assert.Equal(3, game.Count("[Analytics] iapFreeCoinOfferPurchase"));
		}
	}

	[Fact]
	public void StartingALevelUnlocksAnAchievementOnTheGameCenterAndInAnalytics()
	{
		using (TestGame game = ShopTests.AfterTutorial())
		{
			Assert.False(UserGameCenter.Instance.IsAchievementUnlocked((int)EAchievementsYeti.E_ACHIEVEMENT_01));
			game.Host.Click("Button_Play");
			game.Host.Wait(3f);
			Assert.True(UserGameCenter.Instance.IsAchievementUnlocked((int)EAchievementsYeti.E_ACHIEVEMENT_01));
			Assert.Contains("[Analytics] statsAchievement1Complete", game.Log);
			// Reported again by the next game, it is not newly earned.
			PlayTests.BackToMenu(game);
			game.Host.Click("Button_Play");
			game.Host.Wait(3f);
			Assert.Equal(1, game.Count("[Analytics] statsAchievement1Complete"));
		}
	}

	[Fact]
	public void LiveTilesFollowTheStoredNotificationSetting()
	{
		using (TestGame game = new TestGame())
		{
			Assert.Contains("[LiveTilesManager] Notifications are: True", game.Log);
			UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS, "AndroidNotification", false);
			game.Host.Quit();
			game.Launch();
			Assert.Contains("[LiveTilesManager] Notifications are: False", game.Log);
		}
	}
}
