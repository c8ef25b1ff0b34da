// Ads (interstitials through InterstitialManager, Ads and the Chartboost wrapper), free coins by video, achievements, live
// tiles. No age is ever given, so the start never initialises the ads: a test that needs them calls Ads.InitAllAds itself.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

public class AdsTests
{
	private const string NoChartboost = "{\"variables\": {}, \"plugins\": []}";

	[Fact]
	public void InterstitialsShowEveryOtherReturnFromAGameAndStopOnceAdsAreDisabled()
	{
		using (TestGame game = new TestGame())
		{
			Ads.Instance.InitAllAds();
			List<bool> results = new List<bool>();
			// The first start of the app shows none.
			InterstitialManager.Instance.ShowInterstitial(results.Add);
			game.Host.Quit();
			game.Launch();
			Ads.Instance.InitAllAds();
			for (int i = 0; i < 3; i++)
			{
				InterstitialManager.Instance.ShowInterstitial(results.Add);
				InterstitialManager.Instance.BackFromInGame();
			}
			Assert.Equal(new[] { false, true, false, true }, results);
			Assert.Equal(2, game.Count("[Chartboost] interstitial shown"));
			// The next one is cached as soon as one closes.
			Assert.True(Chartboost.Instance.IsInterstitialCached(""));

			InterstitialManager.Instance.BackFromInGame();
			Shop.Instance.GetGameItem("NoAdvertisementItem").Give(1);
			InterstitialManager.Instance.ShowInterstitial(results.Add);
			Assert.False(results.Last());
			Assert.Equal(2, game.Count("[Chartboost] interstitial shown"));
		}
	}

	// Plays until the results screen shows (the yeti falls, the continue screen runs out).
	private static void PlayUntilResults(TestGame game, string button)
	{
		Assert.True(game.Host.Click(button));
		game.Host.Wait(2f);
		for (int i = 0; i < 90 && Scene.FindActive("Panel_Score") == null; i++)
			game.Host.Wait(1f);
		game.Host.Wait(3f);
	}

	[Fact]
	public void AfterEverySecondGameTheResultsScreenShowsAChartboostInterstitialAndGoesOn()
	{
		using (TestGame game = ShopTests.AfterTutorial())
		{
			Ads.Instance.InitAllAds();
			PlayUntilResults(game, "Button_Play");
			Assert.Contains("[InterstitialManager] BackFromInGame: 0", game.Log);
			Assert.Equal(0, game.Count("[Chartboost] interstitial shown"));
			PlayUntilResults(game, "Button_PlayAgain");
			Assert.Equal(1, game.Count("[Chartboost] interstitial shown"));
			Assert.True(Chartboost.Instance.IsInterstitialCached(""));
			// The callback came: the results screen's buttons work again.
			Assert.True(Scene.FindActive("Button_PlayAgain").GetComponent<Collider>().enabled);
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
		}
	}

	[Fact]
	public void TheChartboostWrapperDrivesTheDriverOnlyWhenItsPluginIsEnabled()
	{
		using (TestGame game = new TestGame())
		{
			Ads.Instance.InitAllAds();
			Assert.Contains("[Chartboost] Initialize", game.Log);
			Assert.True(Chartboost.Instance.IsInterstitialCached("Splash"));
			bool shown = false;
			Chartboost.Instance.ShowInterstitial(null, result => shown = result);
			Assert.True(shown);
			Assert.False(Chartboost.Instance.IsInterstitialCached(""));
		}
		using (TestGame game = new TestGame(NoChartboost))
		{
			Ads.Instance.InitAllAds();
			Assert.Contains("[Chartboost] Chartboost is DISABLED.", game.Log);
			bool? shown = null;
			bool? cached = null;
			Chartboost.Instance.ShowInterstitial("", result => shown = result);
			Chartboost.Instance.CacheInterstitial("", result => cached = result);
			Assert.False(shown.Value);
			Assert.False(cached.Value);
			Assert.False(Chartboost.Instance.IsInterstitialCached("Splash"));
			Assert.Equal(6, game.Count("[Chartboost] Chartboost driver not found!"));
		}
	}

	private static TestGame GoldTab(int offeredReward)
	{
		TestGame game = ShopTests.AfterTutorial();
		Ads.Instance.InitAllAds();
		if (offeredReward > 0)
			RewardedAdsNetwork.Instance.OfferReward(offeredReward);
		game.Host.Click("Button_Shop");
		game.Host.Wait(1f);
		game.Host.Click("Button_Gold");
		game.Host.Wait(0.5f);
		return game;
	}

	[Fact]
	public void AWatchedVideoGivesTheOfferedCoinsOnceAfterTheFirstTimeTutorial()
	{
		using (TestGame game = GoldTab(100))
		{
			game.Host.Click("Button_FreeCoins");
			Assert.Contains("[popup] Popup_FreeCoinsTuto", game.Host.Screen());
			Assert.Equal(40, Shop.Instance.CurrentMoney);
			game.Host.Click("Popup_FreeCoinsTuto/Button_Yes");
			Assert.Equal(140, Shop.Instance.CurrentMoney);
			Assert.Contains("Label_Text: You earned 100 free coins!", game.Host.Screen());
			Assert.Contains("Label_Money: 140", game.Host.Screen());
			Assert.Contains("[Analytics] iapFreeCoinOfferPurchase", game.Log);
			int count;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.Game, "totalNumberOfCoinsEarnedInFreeTransactions", out count));
			Assert.Equal(100, count);
			Assert.Empty(RewardedAdsNetwork.Instance.GetEarnedRewards());

			// No tutorial the second time; nothing is offered, so nothing is given.
			game.Host.Click("Button_FreeCoins");
			Assert.DoesNotContain("Popup_FreeCoinsTuto", game.Host.Screen());
			Assert.Equal(140, Shop.Instance.CurrentMoney);
		}
	}

	[Fact]
	public void ARewardIsSpentOnlyOnceTheSaveHasBeenWritten()
	{
		using (TestGame game = GoldTab(50))
		{
			string save = Path.Combine(game.Options.SaveFolder, "save.json");
			File.Delete(save);
			Directory.CreateDirectory(save);
			game.Host.Click("Button_FreeCoins");
			game.Host.Click("Popup_FreeCoinsTuto/Button_Yes");
			Assert.Equal(90, Shop.Instance.CurrentMoney);
			Assert.Single(RewardedAdsNetwork.Instance.GetEarnedRewards());
		}
	}

	[Fact]
	public void WithoutAnOfferTheFreeCoinsButtonIsHidden()
	{
		using (TestGame game = GoldTab(0))
		{
			Assert.Null(Scene.FindActive("Button_FreeCoins"));
			Assert.Contains("[panel] Panel_Gold", game.Host.Screen());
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
