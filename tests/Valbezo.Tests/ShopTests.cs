// The shop and the economy from the main menu: tabs, coin purchases, upgrades, not enough coins, in-apps, stop ads.
using System.Linq;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

public class ShopTests
{
	private const string Premium = "{\"variables\": {\"valbezo.application.type\": \"premium\"}, \"plugins\": []}";

	// A player past the tutorial (Mission1Set1 owned) who had today's gift: the main menu shows the shop button from the
	// next launch.
	public static TestGame AfterTutorial(string buildConfig = null)
	{
		TestGame game = new TestGame(buildConfig);
		Shop.Instance.GetGameItem("Mission1Set1").Give(1);
		UserSettings.Instance.SetStoredValue(EEnvDict.E_LOCAL, "LastDate", System.DateTime.Now.ToBinary().ToString());
		game.Host.Quit();
		game.Launch();
		return game;
	}

	private static void OpenShop(TestGame game)
	{
		Assert.True(game.Host.Click("Button_Shop"));
		game.Host.Wait(1f);
	}

	// The listed item of the open tab (or popup) that sells entry.
	private static PromoItem Item(string entry)
	{
		SerializedPriceEntry price = Object.FindObjectsOfType<SerializedPriceEntry>().FirstOrDefault(p => p.gameObject.activeInHierarchy && p.ShopEntryName == entry && p.GetComponentInParent<PromoItem>() != null);
		return price == null ? null : price.GetComponentInParent<PromoItem>();
	}

	private static string Label(Component item, string name)
	{
		return item.GetComponentsInChildren<UILabel>().First(l => l.name == name).text;
	}

	// Clicks a child button of the item as the player would: only when it is active and its collider takes clicks.
	private static void Click(TestGame game, Component item, string button)
	{
		GameObject go = item.GetComponentsInChildren<Transform>().First(t => t.name == button).gameObject;
		Assert.True(go.activeInHierarchy && go.GetComponent<Collider>().enabled, button + " cannot be clicked");
		UICamera.Notify(go, "OnClick", null);
		game.Host.Wait(0.2f);
	}

	// Selects the item in its list, then presses its buy button.
	private static void Buy(TestGame game, string entry)
	{
		PromoItem item = Item(entry);
		Click(game, item, "Button_Item");
		Click(game, item, "Button_Buy");
	}

	[Fact]
	public void TheShopOpensFromTheMenuAndListsEachTabInOrderWithLocksAndMaxLevels()
	{
		using (TestGame game = AfterTutorial())
		{
			OpenShop(game);
			string screen = game.Host.Screen();
			Assert.Contains("[panel] Panel_Shop", screen);
			Assert.Contains("Label_Money: 40", screen);
			// Powers: one entry per power, the next level to buy, sorted by the tab's tag.
			Assert.Equal(new[] { "SnowballLevel1", "HugeSnowballLevel1", "FreezeLevel1", "StalactiteLevel1" }, Listed("Panel_Powers"));

			game.Host.Click("Button_Boosts");
			game.Host.Wait(0.5f);
			Assert.DoesNotContain("[panel] Panel_Powers", game.Host.Screen());
			Assert.Equal(new[] { "LifeLevel2", "FrenzyLevel2", "MultiplierLevel2", "TreasureLevel3" }, Listed("Panel_Boosts"));
			// Treasure 3 waits for a player level: locked, with the level it needs, and not sold even with the coins; level 2
			// items fill a sixth of the bar.
			PromoItem treasure = Item("TreasureLevel3");
			Assert.True(treasure.transform.Find("Sprite_Lock").GetComponent<UISprite>().enabled);
			Assert.Equal("Unlocks at level 5", Label(treasure, "Label_Desc"));
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).SetOwnedCount(500);
			Buy(game, "TreasureLevel3");
			Assert.False(Shop.Instance.GetGameItem("TreasureLevel3").IsOwned);
			Assert.Equal(500, Shop.Instance.CurrentMoney);
			Assert.DoesNotContain("[popup]", game.Host.Screen());
			Assert.False(Item("FrenzyLevel2").transform.Find("Sprite_Lock").GetComponent<UISprite>().enabled);
			Assert.Equal(1f / 6f, Item("FrenzyLevel2").transform.Find("Sprite_Level_Fill").GetComponent<UISprite>().fillAmount, 4);

			// A player at level index 25 owning every snowball level: its top level stays listed as Max.
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "playerLevelIndex", 25);
			for (int i = 1; i <= 6; i++)
				Shop.Instance.GetGameItem("SnowballLevel" + i).Give(1);
			game.Host.Click("Button_Powers");
			game.Host.Wait(0.5f);
			Assert.Equal(new[] { "SnowballLevel6", "HugeSnowballLevel1", "FreezeLevel1", "StalactiteLevel1" }, Listed("Panel_Powers"));
			PromoItem snowball = Item("SnowballLevel6");
			Assert.True(snowball.transform.Find("Label_Max").gameObject.activeSelf);
			Assert.Equal(1f, snowball.transform.Find("Sprite_Level_Fill").GetComponent<UISprite>().fillAmount);
			Assert.Equal("Maximum level reached.", Label(snowball, "Label_Desc"));

			game.Host.Click("Button_Consums");
			game.Host.Wait(0.5f);
			Assert.Equal(new[] { "Sneeze", "Triangle", "Continue", "LotteryBox" }, Listed("Panel_Consums"));
			game.Host.Click("Button_Gold");
			game.Host.Wait(0.5f);
			Assert.Equal(new[] { "CoinsPack1", "CoinsPack2", "CoinsPack3", "CoinsPack4" }, Listed("Panel_Gold"));

			game.Host.Click("Panel_Shop/Button_Back");
			game.Host.Wait(1f);
			screen = game.Host.Screen();
			Assert.Contains("[panel] Panel_MainMenu", screen);
			Assert.DoesNotContain("Panel_Shop", screen);
			Assert.DoesNotContain("Panel_Gold", screen);

			// Reopened on the powers tab, only its button is off; a tab clicked while another slides in changes nothing.
			OpenShop(game);
			Assert.True(Scene.FindActive("Button_Gold").GetComponent<UIButton>().enabled);
			game.Host.Click("Button_Boosts");
			game.Host.Click("Button_Consums");
			game.Host.Wait(0.5f);
			Assert.Contains("[panel] Panel_Boosts", game.Host.Screen());
			Assert.True(Scene.FindActive("Button_Boosts").transform.Find("Sprite_Selected").GetComponent<UISprite>().enabled);
			Assert.False(Scene.FindActive("Button_Consums").transform.Find("Sprite_Selected").GetComponent<UISprite>().enabled);
		}
	}

	private static string[] Listed(string tab)
	{
		return Scene.FindActive(tab).GetComponentsInChildren<SerializedPriceEntry>().Select(p => p.ShopEntryName).ToArray();
	}

	[Fact]
	public void BuyingAnUpgradeSpendsTheCoinsOwnsItEquipsItAndShowsTheNextLevel()
	{
		using (TestGame game = AfterTutorial())
		{
			int events = 0;
			Shop.Instance.GetGameItem("StalactiteLevel1").OwnedCountHasChanged += (item, oldCount, newCount) => { events++; Assert.Equal(0, oldCount); Assert.Equal(1, newCount); };
			Assert.Equal(AbstractWeapon.EWeapon.E_NONE, MissionVariables.EquippedSlideVerticalWeapon);
			OpenShop(game);
			Buy(game, "StalactiteLevel1");

			Assert.Equal(0, Shop.Instance.CurrentMoney);
			Assert.Contains("Label_Money: 0", game.Host.Screen());
			Assert.True(Shop.Instance.GetGameItem("StalactiteLevel1").IsOwned);
			Assert.Equal(1, events);
			Assert.Contains("[Analytics] contentItemPurchaseStalactiteLevel1", game.Log);
			// The selected item now sells the next level, and the stalactite fills the empty vertical-slide slot.
			PromoItem next = Item("StalactiteLevel2");
			Assert.Equal("Stalactites level 2", Label(next, "Label_Title"));
			Assert.Equal("100", Label(next, "Label_Price"));
			Assert.Equal(AbstractWeapon.EWeapon.E_STALACTITE, MissionVariables.EquippedSlideVerticalWeapon);

			// 0 coins: the next one is refused and the get-more-coins popup lists the coin packs.
			Buy(game, "StalactiteLevel2");
			Assert.False(Shop.Instance.GetGameItem("StalactiteLevel2").IsOwned);
			string screen = game.Host.Screen();
			Assert.Contains("[popup] Popup_GetMoreCoins(Clone)", screen);
			Assert.Contains("Label_Amount: 150 coins", screen);
			game.Host.Click("Popup_GetMoreCoins(Clone)/Button_Close");
			Assert.DoesNotContain("Popup_GetMoreCoins", game.Host.Screen());

			// The purchase and the equipment are kept.
			game.Host.Quit();
			game.Launch();
			Assert.True(Shop.Instance.GetGameItem("StalactiteLevel1").IsOwned);
			Assert.Equal(0, Shop.Instance.CurrentMoney);
			Assert.Equal(AbstractWeapon.EWeapon.E_STALACTITE, MissionVariables.EquippedSlideVerticalWeapon);
		}
	}

	[Fact]
	public void AnUpgradeBoughtInTheMenuIsOnTheWeaponInPlayAndOneGainedInPlayAppliesAtOnce()
	{
		using (TestGame game = AfterTutorial())
		{
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).SetOwnedCount(140);
			OpenShop(game);
			Buy(game, "SnowballLevel1");
			Buy(game, "SnowballLevel2");
			Assert.Equal(0, Shop.Instance.CurrentMoney);
			game.Host.Click("Panel_Shop/Button_Back");
			game.Host.Wait(1f);
			game.Host.Click("Button_Play");
			game.Host.Wait(5f);
			AbstractWeapon snowball = AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_SNOWBALL);
			Assert.Equal(1, WeaponLevel(snowball));
			Shop.Instance.GetGameItem("SnowballLevel3").Give(1);
			Assert.Equal(2, WeaponLevel(snowball));
			Assert.DoesNotContain("error : weapon null", game.Log);
		}
	}

	private static int WeaponLevel(AbstractWeapon weapon)
	{
		return (int)typeof(Snowball).GetField("_level", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(weapon);
	}

	[Fact]
	public void AfterAWinWithFortyCoinsTheShopTutorialOpensTheStalactiteAndBuyingItEndsTheTutorial()
	{
		using (TestGame game = new TestGame())
		{
			// The first game is the easy level, won here with the debug console's FinishMission.
			game.Host.Click("Button_Play");
			for (int i = 0; i < 100 && !MenuYeti.Instance.InGame; i++)
				game.Host.Wait(0.1f);
			game.Host.Execute("console FinishMission Victory");
			// The results count up, then only the shop button is offered.
			for (int i = 0; i < 60 && !Clickable("Panel_Score/Button_Shop"); i++)
			{
				if (Scene.FindActive("Button_OK") != null)
					game.Host.Click("Button_OK");
				game.Host.Wait(0.5f);
			}
			Assert.False(Clickable("Panel_Score/Button_PlayAgain"));
			game.Host.Click("Panel_Score/Button_Shop");
			game.Host.Wait(1.5f);
			Assert.Contains("Label_Desc: Buy upgrades for your powers here.", game.Host.Screen());
			game.Host.Click("Button_OK");
			// Only buying is possible, and the stalactite is the item opened.
			Assert.False(Clickable("Button_Boosts") || Clickable("Panel_Shop/Button_Back"));
			PromoItem stalactite = Item("StalactiteLevel1");
			Assert.False(stalactite.transform.Find("Sprite_Darken").GetComponent<UISprite>().enabled);
			Assert.True(Item("SnowballLevel2").transform.Find("Sprite_Darken").GetComponent<UISprite>().enabled);

			Click(game, stalactite, "Button_Buy");
			Assert.True(Shop.Instance.GetGameItem("StalactiteLevel1").IsOwned);
			Assert.Equal(0, Shop.Instance.CurrentMoney);
			Assert.Contains("[Analytics] progressTutorialFinished07_Shop", game.Log);
			bool finished;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, "hasFinishedTutoShop", out finished) && finished);
			Assert.True(Clickable("Button_Boosts") && Clickable("Panel_Shop/Button_Back"));

			// The next game's level replaces the won one: the results' shop button no longer calls the old lesson.
			game.Host.Click("Panel_Shop/Button_Back");
			game.Host.Wait(1f);
			game.Host.Click("Button_OK");
			game.Host.Click("Button_Play");
			game.Until(() => MenuYeti.Instance.InGame, 10f);
			Assert.Null(typeof(ScoreYetiScreen).GetField("GoToShopDuringTuto",
				System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null));
		}
	}

	private static bool Clickable(string name)
	{
		GameObject go = Scene.FindActive(name);
		return go != null && go.GetComponent<Collider>().enabled;
	}

	[Fact]
	public void APriceIsPaidOnlyWhenTheCoinsCoverItAndALotteryBoxIsOpenedAtOnce()
	{
		using (TestGame game = AfterTutorial())
		{
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).SetOwnedCount(49);
			OpenShop(game);
			game.Host.Click("Button_Consums");
			game.Host.Wait(0.5f);
			Buy(game, "LotteryBox");
			Assert.Equal(49, Shop.Instance.CurrentMoney);
			Assert.Contains("[popup] Popup_GetMoreCoins(Clone)", game.Host.Screen());
			game.Host.Click("Popup_GetMoreCoins(Clone)/Button_Close");

			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(1);
			Buy(game, "LotteryBox");
			Assert.Equal(0, Shop.Instance.CurrentMoney);
			Assert.Equal(0, Shop.Instance.GetGameItem("LotteryBox").OwnedCount);
			Assert.Contains("[popup] Popup_Lottery", game.Host.Screen());
		}
	}

	[Fact]
	public void APremiumBuildAsksForThePremiumCoinsPopupOnceAtATime()
	{
		using (TestGame game = AfterTutorial(Premium))
		{
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).SetOwnedCount(0);
			OpenShop(game);
			Buy(game, "SnowballLevel1");
			Buy(game, "HugeSnowballLevel1");
			Buy(game, "FreezeLevel1");
			string screen = game.Host.Screen();
			Assert.Equal(1, screen.Split('\n').Count(line => line.Contains("[popup] Popup_PremiumCoins(Clone)")));
			Assert.Contains("Label_Desc: Earn more coins by playing!", screen);
			Assert.DoesNotContain("Label_CoinsPack1", screen);
			game.Host.Click("Popup_PremiumCoins(Clone)/Button_Close");
			Buy(game, "StalactiteLevel1");
			Assert.Contains("[popup] Popup_PremiumCoins(Clone)", game.Host.Screen());
		}
	}

	[Fact]
	public void ACoinPackShowsTheStorePriceAndTheStoreLeavesItUnpaid()
	{
		using (TestGame game = AfterTutorial())
		{
			OpenShop(game);
			game.Host.Click("Button_Gold");
			game.Host.Wait(0.5f);
			PromoItem pack = Item("CoinsPack2");
			Assert.Equal("$4.99", Label(pack, "Label_Price"));
			Assert.Equal("750 coins", Label(pack, "Label_Amount"));
			Assert.Equal("+150 free coins", Label(pack, "Label_FreeAmount"));

			Click(game, pack, "Button_Buy");
			Assert.Contains("[Store] Purchase of CoinsPack2: Cancelled", game.Log);
			Assert.Contains("Label_Text: Purchase cancelled.", game.Host.Screen());
			Assert.Equal(40, Shop.Instance.CurrentMoney);
			game.Host.Wait(2.5f);
			PrivateShopInternalFacade.Instance.SetNextResult(PrivateShopInternalFacade.EPurchaseResult.FAILED);
			Click(game, pack, "Button_Buy");
			Assert.Contains("Label_Text: The purchase failed.", game.Host.Screen());
			Assert.Equal(40, Shop.Instance.CurrentMoney);
			// Refused purchases are not logged nor counted as purchases.
			Assert.Equal(0, game.Count("[Analytics] iapPurchase") + game.Count("[Analytics] iapUniquePayingUser"));
			int bought;
			Assert.False(UserSettings.Instance.GetStoredValue(EEnvDict.E_LOCAL, "numberOfIapBought", out bought));
		}
	}

	[Fact]
	public void StopAdsIsNotPaidSoTheAdsStayOnUnlessTheStoreAnswersPaid()
	{
		using (TestGame game = new TestGame())
		{
			game.Host.Click("Button_StopAds");
			Assert.Contains("Label_Price: $1.99", game.Host.Screen());
			game.Host.Click("Popup_StopAds/Button_Buy");
			Assert.Contains("Label_Text: Purchase cancelled.", game.Host.Screen());
			game.Host.Click("Popup_StopAds/Button_Close");
			Assert.DoesNotContain("Popup_StopAds", game.Host.Screen());
			Assert.False(Shop.Instance.GetGameItem("NoAdvertisementItem").IsOwned);
			Assert.True(Ads.IsEnable);
			Assert.True(Scene.FindActive("Button_StopAds") != null);

			// Paid only when the test itself makes the store answer Success: the ads go off and the button goes away.
			game.Host.Wait(2.5f);
			game.Host.Click("Button_StopAds");
			PrivateShopInternalFacade.Instance.SetNextResult(PrivateShopInternalFacade.EPurchaseResult.Success);
			game.Host.Click("Popup_StopAds/Button_Buy");
			Assert.Contains("Label_Text: Purchase complete. Thank you!", game.Host.Screen());
			Assert.False(Ads.IsEnable);
			Assert.Equal(1, game.Count("[Analytics] iapUniquePayingUser"));
			game.Host.Click("Popup_StopAds/Button_Close");
			Assert.Null(Scene.FindActive("Button_StopAds"));
			game.Host.Quit();
			game.Launch();
			Assert.False(Ads.IsEnable);
			Assert.Null(Scene.FindActive("Button_StopAds"));
		}
	}

	[Fact]
	public void RestoreIsOfferedOnIosAndGivesBackTheNonConsumablesTheStoreSold()
	{
		using (TestGame game = new TestGame())
		{
			game.Host.Click("Button_Options");
			game.Host.Wait(1f);
			Assert.Null(Scene.FindActive("Button_Restore"));

			game.Options.Platform = RuntimePlatform.IPhonePlayer;
			game.Launch();
			game.Host.Click("Button_StopAds");
			PrivateShopInternalFacade.Instance.SetNextResult(PrivateShopInternalFacade.EPurchaseResult.Success);
			game.Host.Click("Popup_StopAds/Button_Buy");
			game.Host.Click("Popup_StopAds/Button_Close");
			// A new save: the purchase is gone until the store gives it back.
			game.Host.Quit();
			System.IO.File.Delete(UserSettings.SaveFilePath);
			game.Launch();
			Assert.True(Ads.IsEnable);
			game.Host.Click("Button_Options");
			game.Host.Wait(1f);
			Assert.True(game.Host.Click("Button_Restore"));
			Assert.True(Shop.Instance.GetGameItem("NoAdvertisementItem").IsOwned);
			Assert.False(Ads.IsEnable);
		}
	}

	// The shop's swipe check (SlidePanel, reached by a prefab's message) compares ground points: a swipe with no vertical
	// gap is the most horizontal one and must move to the next tab.
	[Fact]
	public void AHorizontalSwipeWithNoVerticalGapMovesToTheNextTab()
	{
		using (TestGame game = AfterTutorial())
		{
			OpenShop(game);
			GameObject camera = new GameObject("SwipeCamera");
			camera.transform.position = new Vector3(-10000f, 100f, 0f);
			camera.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
			InGameCursor.Instance.Init(camera.AddComponent<Camera>());
			InGameCursor.Instance.ComputeInGameTarget(new Vector2(0f, 360f));
			Assert.Equal(0f, InGameCursor.Instance.PositionOnClosestGround.y);
			Scene.Get<ShopYetiScreen>("ShopScreen").SendMessage("SlidePanel");
			game.Host.Wait(0.5f);
			Assert.Contains("[panel] Panel_Boosts", game.Host.Screen());
		}
	}
}
