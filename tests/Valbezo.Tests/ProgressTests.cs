// Progression around play, run from the start: daily gift, lottery, collections, missions, end of game and results,
// level up, continues, pause and buying a super power from the HUD.
using System;
using System.Collections.Generic;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

public class ProgressTests
{
	// Random seeds whose first rolls are known: 6 -> 0.07 (the first lottery prize), 8 -> 0.91 then 0.16 (a collection
	// prize, then a collection early in the table), 7597963 -> 1.0 (the top of the range), 31288253 -> 0.95 then 1.0.
	private const int SeedFirstPrize = 6;
	private const int SeedCollection = 8;
	private const int SeedTop = 7597963;
	private const int SeedCollectionThenTop = 31288253;

	private static UserSettings Save
	{
		get { return UserSettings.Instance; }
	}

	private static int Owned(string item)
	{
		return Shop.Instance.GetGameItem(item).OwnedCount;
	}

	// The tutorials done (Mission1Set1 owned, the lessons seen), the save written, the app launched again.
	private static TestGame Tutored()
	{
		TestGame game = new TestGame();
		TutoTests.AllTutorialsDone();
		Shop.Instance.GetGameItem("Mission1Set1").Give(1);
		Relaunch(game);
		return game;
	}

	private static void Relaunch(TestGame game)
	{
		game.Host.Quit();
		game.Launch();
	}

	// The last visit 'daysAgo' days back, on gift day 'day'.
	private static void LastVisit(int daysAgo, int day)
	{
		Save.SetStoredValue(EEnvDict.E_LOCAL, "LastDate", DateTime.Now.AddDays(-daysAgo).ToBinary().ToString());
		Save.SetStoredValue(EEnvDict.E_LOCAL, "CurrentDay", day);
	}

	private static int Stored(EEnvDict dict, string key)
	{
		int value;
		return Save.GetStoredValue(dict, key, out value) ? value : -1;
	}

	private static void Close(TestGame game, string popup)
	{
		Assert.True(game.Host.Click(popup + "/Button_Close"));
		game.Host.Wait(0.1f);
	}

	// As a bought lottery box opens it.
	private static void OpenLottery(TestGame game)
	{
		NotificationsManager.AskForPopup(Scene.Get<LotteryYetiPopup>("LotteryPopup"));
		game.Host.Wait(0.1f);
	}

	private static void Draw(TestGame game, int seed)
	{
		UnityEngine.Random.InitState(seed);
		Assert.True(game.Host.Click("Popup_Lottery/Button_Accept"));
	}

	// The collection named holds 'count' items, the others are full or empty.
	private static void SetCollections(string name, int count, bool othersFull)
	{
		foreach (CollectionManager.CollectionInfo info in CollectionManager.Collections)
		{
			Save.SetStoredValue(EEnvDict.E_LOCAL, info.Name, info.Name == name ? count : othersFull ? info.MaxNumber : 0);
		}
	}

	// From the menu into a level, until the game camera is in place.
	private static void Play(TestGame game)
	{
		Assert.True(game.Host.Click("Button_Play"));
		for (int i = 0; i < 60 && !MenuYeti.Instance.InGame; i++)
		{
			game.Host.Wait(0.25f);
		}
		Assert.True(MenuYeti.Instance.InGame);
	}

	// Play on for 'seconds', each enemy on the slope killed as it comes (as hits that finish it would).
	private static void PlayKilling(TestGame game, float seconds)
	{
		for (float t = 0f; t < seconds; t += 1f)
		{
			game.Host.Wait(1f);
			foreach (GameObject enemy in new List<GameObject>(WaveManager.Instance.ActiveEnnemies))
			{
				enemy.GetComponent<Hittable>().Kill(new DamageProperties());
			}
		}
	}

	// The yeti falls (as the debug console's "FinishMission Loss" makes it, unless the soldiers did): the continue
	// screen comes up.
	private static void Lose(TestGame game)
	{
		if (!WaveManager.Instance.MissionIsFinished)
		{
			WaveManager.Instance.HandleVictoryOrGameOverDebug(false);
		}
		game.Host.Wait(0.5f);
		Assert.Contains("[panel] Panel_Continue", game.Host.Screen());
	}

	// Gives up on the continue screen and lets the results count to the end (closing the missions popup they open
	// first when the game achieved missions).
	private static void GiveUp(TestGame game)
	{
		Assert.True(game.Host.Click("Button_Surrender"));
		game.Host.Wait(1f);
		if (game.Host.Screen().Contains("[popup] Popup_Missions"))
		{
			Close(game, "Popup_Missions");
		}
		game.Host.Wait(10f);
	}

	// A crate broken in play, as a tap on it does (crates drop from enemies in the powers part; here one is made).
	private static void CollectCrate(CratePattern.ERewardType reward, int amount)
	{
		GameObject go = new GameObject("Crate");
		go.AddComponent<SphereCollider>();
		Crate crate = go.AddComponent<Crate>();
		crate.Init(reward, amount);
		crate.Kill(new DamageProperties());
		UnityEngine.Object.Destroy(go);
	}

	private static bool Enabled(string button)
	{
		return Scene.FindActive(button).GetComponent<UIButton>().isEnabled;
	}

	[Fact]
	public void TheDailyGiftGivesDayOneOnceADayOnceTheTutorialIsDone()
	{
		using (TestGame game = new TestGame())
		{
			Assert.DoesNotContain("Popup_DailyGift", game.Host.Screen());
			string lastDate;
			Assert.False(Save.GetStoredValue(EEnvDict.E_LOCAL, "LastDate", out lastDate));

			Shop.Instance.GetGameItem("Mission1Set1").Give(1);
			int coins = Shop.Instance.CurrentMoney;
			Relaunch(game);
			string screen = game.Host.Screen();
			Assert.Contains("[popup] Popup_DailyGift", screen);
			Assert.Contains("Label_TodayGift: 200 coins", screen);
			Assert.Equal(coins + 200, Shop.Instance.CurrentMoney);
			Assert.Equal(1, Stored(EEnvDict.E_LOCAL, "CurrentDay"));
			Close(game, "Popup_DailyGift");

			Relaunch(game);
			Assert.DoesNotContain("Popup_DailyGift", game.Host.Screen());
			Assert.Equal(coins + 200, Shop.Instance.CurrentMoney);
		}
	}

	[Fact]
	public void TheGiftDayFollowsTheCalendar()
	{
		using (TestGame game = Tutored())
		{
			Close(game, "Popup_DailyGift");
			// The next calendar day: day 2, a sneeze, two days ticked.
			LastVisit(1, 1);
			Relaunch(game);
			Assert.Equal(2, Stored(EEnvDict.E_LOCAL, "CurrentDay"));
			Assert.Equal(1, Owned("Sneeze"));
			DailyGiftYetiScreen gift = Scene.Get<DailyGiftYetiScreen>("DailyGiftPopup");
			Assert.True(gift.transform.Find("Sprite_CheckDay2").GetComponent<UISprite>().enabled);
			Assert.False(gift.transform.Find("Sprite_CheckDay3").GetComponent<UISprite>().enabled);

			// A day missed: back to day 1.
			LastVisit(2, 3);
			Relaunch(game);
			Assert.Equal(1, Stored(EEnvDict.E_LOCAL, "CurrentDay"));
			Assert.Contains("Label_TodayGift: 200 coins", game.Host.Screen());

			// Day 5 is the lottery, opened once the gift is closed; the day stays 5 after that.
			foreach (int day in new int[] { 4, 5 })
			{
				LastVisit(1, day);
				Relaunch(game);
				Assert.Equal(5, Stored(EEnvDict.E_LOCAL, "CurrentDay"));
				Assert.DoesNotContain("Popup_Lottery", game.Host.Screen());
				Close(game, "Popup_DailyGift");
				Assert.Contains("[popup] Popup_Lottery", game.Host.Screen());
			}
		}
	}

	[Fact]
	public void TheLotteryGivesTheDrawnPrizeOnce()
	{
		using (TestGame game = Tutored())
		{
			Close(game, "Popup_DailyGift");
			LastVisit(1, 4);
			Relaunch(game);
			Close(game, "Popup_DailyGift");
			int coins = Shop.Instance.CurrentMoney;
			Draw(game, SeedFirstPrize);
			Assert.Equal(coins + 100, Shop.Instance.CurrentMoney);
			Assert.Contains("Label_Prize: 100 coins", game.Host.Screen());
			Assert.False(game.Host.Click("Popup_Lottery/Button_Accept"));
			Close(game, "Popup_Lottery");
			Assert.Equal(coins + 100, Shop.Instance.CurrentMoney);

			// A second lottery in the same launch (a bought box) draws again.
			OpenLottery(game);
			Draw(game, SeedFirstPrize);
			Assert.Equal(coins + 200, Shop.Instance.CurrentMoney);
		}
	}

	[Fact]
	public void ARollAtTheTopOfTheTotalGivesTheLastEligibleEntry()
	{
		using (TestGame game = Tutored())
		{
			// Every collection complete: the collection prize, last in the table, is out; the top roll gives the continue.
			SetCollections(string.Empty, 0, true);
			Relaunch(game);
			OpenLottery(game);
			Draw(game, SeedTop);
			Assert.Equal(1, Owned("Continue"));

			// The last collection of the table finished: a collection prize with the top roll goes to the one before it.
			SetCollections("CollectionFourrure", 500, false);
			Relaunch(game);
			OpenLottery(game);
			Draw(game, SeedCollectionThenTop);
			Assert.Equal(1, Stored(EEnvDict.E_LOCAL, "CollectionTroue"));
		}
	}

	[Fact]
	public void ACollectionFinishedInTheLotteryGivesItsRewardAndShowsTheFinishPopup()
	{
		using (TestGame game = Tutored())
		{
			SetCollections("CollectionBlanc", 4, true);
			Relaunch(game);
			OpenLottery(game);
			int coins = Shop.Instance.CurrentMoney;
			Draw(game, SeedCollection);
			Assert.Equal(5, Stored(EEnvDict.E_LOCAL, "CollectionBlanc"));
			Assert.Equal(coins + 200, Shop.Instance.CurrentMoney);
			Assert.Contains("Label_Prize: White boxers", game.Host.Screen());
			Close(game, "Popup_Lottery");
			string screen = game.Host.Screen();
			Assert.Contains("[popup] Popup_FinishCollection", screen);
			Assert.Contains("Label_Title: White boxers", screen);
			Assert.Contains("Label_NbCalecons: 5 / 5", screen);
			Assert.Equal(1, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "CollectionsFinish"));
			Close(game, "Popup_FinishCollection");
			Assert.Empty(Scene.Get<FinishCollectionPopup>("FinishCollectionPopup").GetComponentsInChildren<CollectionItem>(true));
		}
	}

	[Fact]
	public void ACollectionIsCompletedOnceAndItsFirstItemsCountForTheAchievements()
	{
		using (TestGame game = Tutored())
		{
			// Every other collection finished, this one empty: its first item makes "one of each" true.
			SetCollections("CollectionBlanc", 0, true);
			Relaunch(game);
			CollectionManager.Instance.CollectionHasBeenEarnedInLottery();
			Assert.True(UserGameCenter.Instance.IsAchievementUnlocked((int)EAchievementsYeti.E_ACHIEVEMENT_06));
			int coins = Shop.Instance.CurrentMoney;
			for (int i = 0; i < 4; i++)
			{
				CollectionManager.Instance.CollectionHasBeenEarnedInLottery();
			}
			Assert.Equal(coins + 200, Shop.Instance.CurrentMoney);
			Assert.True(CollectionManager.HasCompletedAllCollections);
			Assert.Null(CollectionManager.Instance.CollectionHasBeenEarnedInLottery());
			Assert.Equal(coins + 200, Shop.Instance.CurrentMoney);
			Assert.Equal(5, Stored(EEnvDict.E_LOCAL, "CollectionsEarned"));
		}
	}

	[Fact]
	public void TheMissionsPopupMovesToTheNextSetAndSpendingInTheShopAchievesAMission()
	{
		using (TestGame game = Tutored())
		{
			Close(game, "Popup_DailyGift");
			Assert.True(game.Host.Click("Button_Missions"));
			Assert.Contains("Label_Mission1: Defeat 3 climbers in one game", game.Host.Screen());
			Close(game, "Popup_Missions");

			// The three achieved, not shown yet: the popup shows them, then the next set.
			for (int i = 0; i < 3; i++)
			{
				Save.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "missionAtIndex" + i, 0);
			}
			Relaunch(game);
			Assert.True(MissionsManager.Instance.ShouldDisplayPopup());
			Assert.True(game.Host.Click("Button_Missions"));
			string screen = game.Host.Screen();
			Assert.Contains("Label_Mission1: Collect 3 treasures in one game", screen);
			Assert.Contains("Label_Mission3: Spend 100 coins in total (100 left)", screen);
			Assert.Equal(1, MissionsManager.CurrentMissionSetIndex);
			Assert.Equal(-1, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "missionAtIndex0"));
			Close(game, "Popup_Missions");

			// Coins spent in the menus count for the set's third mission: 120 spent achieve it and give its item.
			int missing;
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(200);
			Assert.True(Shop.Instance.GetShopEntry("Sneeze").Buy(out missing));
			Assert.False(Shop.Instance.GetGameItem("Mission3Set2").IsOwned);
			Assert.True(Shop.Instance.GetShopEntry("Sneeze").Buy(out missing));
			Assert.True(Shop.Instance.GetGameItem("Mission3Set2").IsOwned);
			Assert.Equal(0, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "missionAtIndex2"));
			Assert.Equal(1, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "MissionsAchieved"));
			Assert.True(MissionsManager.Instance.ShouldDisplayPopup());
			Assert.True(game.Host.Click("Button_Missions"));
			Assert.True(Scene.Get<MissionYetiPopup>("MissionsPopup").transform.Find("Sprite_Check3").GetComponent<UISprite>().enabled);
			Assert.False(Scene.Get<MissionYetiPopup>("MissionsPopup").transform.Find("Sprite_Check1").GetComponent<UISprite>().enabled);
			Assert.Equal(42, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "missionAtIndex2"));
		}
	}

	[Fact]
	public void AGameLostAndGivenUpEndsOnTheCountedResultsWithTheGameSaved()
	{
		using (TestGame game = Tutored())
		{
			Close(game, "Popup_DailyGift");
			int coins = Shop.Instance.CurrentMoney;
			Play(game);
			game.Host.Wait(8f);
			Lose(game);
			string screen = game.Host.Screen();
			Assert.Contains("Label_NbContinues: You own 0", screen);
			Assert.Contains("Label_NbContinuesNeed: 1 needed to continue", screen);
			GiveUp(game);

			int seconds = (int)ScoreManager.Instance.MissionTime;
			Assert.InRange(seconds, 5, 9);
			screen = game.Host.Screen();
			Assert.Contains("[panel] Panel_Score", screen);
			Assert.Contains("Label_ScoreCount: 0", screen);
			Assert.Contains("Label_Death: 0", screen);
			Assert.Contains("Label_TimeSpent: 0:0" + seconds, screen);
			Assert.Contains("Label_Money: 0", screen);
			Assert.Contains("Label_MoneyTotal: " + coins, screen);
			Assert.Contains("Label_LvMin: Lvl 1", screen);
			Assert.Contains("Label_LvMax: Lvl 2", screen);
			Assert.Equal(seconds / 90f, Scene.FindActive("Sprite_Xp").GetComponent<UIFilledSprite>().fillAmount, 3);
			Assert.Equal(seconds, ScoreManager.TotalXp);
			float best;
			Assert.True(Save.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "BestTime", out best));
			Assert.Equal(ScoreManager.Instance.MissionTime, best);
			Assert.Equal(1, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "numberOfGamesPlayed"));
			Assert.Equal(1, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "NumberGamedPlayed"));
			Assert.Equal(0, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "E_MISSION_EASYHighScore"));
			Assert.True(Enabled("Button_PlayAgain"));
			Assert.False(Enabled("Button_Skip"));

			Assert.True(game.Host.Click("Panel_Score/Button_Menu"));
			game.Host.Wait(1f);
			Assert.Contains("[panel] Panel_MainMenu", game.Host.Screen());
			Assert.DoesNotContain("Panel_Score", game.Host.Screen());
		}
	}

	[Fact]
	public void XpFromTheGameTimeRaisesTheLevelAndTheLevelUpOpensTheShopOnTheUnlockedItem()
	{
		using (TestGame game = Tutored())
		{
			Close(game, "Popup_DailyGift");
			// At the last level nothing more is credited.
			Save.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "playerLevelIndex", StaticGameData.levels.Length - 1);
			Save.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "totalXp", 499);
			Play(game);
			game.Host.Wait(8f);
			Lose(game);
			GiveUp(game);
			Assert.Equal(0, ScoreManager.Instance.NbXpEarned);
			Assert.Equal(499, ScoreManager.TotalXp);
			Assert.DoesNotContain("Popup_LevelUp", game.Host.Screen());

			// 85 of the 90 XP of level 1: the game's seconds reach the level; the rest is lost.
			Save.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "playerLevelIndex", 0);
			Save.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "totalXp", 85);
			Assert.True(game.Host.Click("Button_PlayAgain"));
			for (int i = 0; i < 60 && !MenuYeti.Instance.InGame; i++)
			{
				game.Host.Wait(0.25f);
			}
			game.Host.Wait(8f);
			Lose(game);
			GiveUp(game);
			Assert.Equal(5, ScoreManager.Instance.NbXpEarned);
			Assert.Equal(1, ScoreManager.LevelIndex);
			Assert.Equal(0, ScoreManager.TotalXp);
			string screen = game.Host.Screen();
			Assert.Contains("[popup] Popup_LevelUp(Clone)", screen);
			Assert.Contains("Label_Level: Level 2", screen);
			Assert.Contains("Label_UpgradeName: Snow cadet", screen);
			Assert.Contains("Label_Title: Snowball level 3", screen);
			Assert.Contains("Label_LvMin: Lvl 2", screen);
			Assert.Contains("Label_LvMax: Lvl 3", screen);

			Assert.True(game.Host.Click("Popup_LevelUp(Clone)/Button_Shop"));
			game.Host.Wait(1f);
			screen = game.Host.Screen();
			Assert.Contains("[panel] Panel_Shop", screen);
			Assert.DoesNotContain("Popup_LevelUp", screen);
			Assert.DoesNotContain("Panel_Score", screen);
			Assert.True(InterstitialManager.Instance.ShouldTryToLaunchInMenu);
			// The ad waits for the menu, and the results end as after any count: the game resumed.
			Assert.False(InGameScene.Paused);
		}
	}

	[Fact]
	public void PauseStopsTheGameUntilResumedAndLeadsBackToTheMenu()
	{
		using (TestGame game = Tutored())
		{
			Close(game, "Popup_DailyGift");
			Play(game);
			game.Host.Wait(2f);
			Assert.True(game.Host.Click("Button_Pause"));
			game.Host.Wait(0.5f);
			string screen = game.Host.Screen();
			Assert.Contains("[panel] Panel_Pause", screen);
			Assert.Contains("Label_MoneyTop: " + Shop.Instance.CurrentMoney, screen);
			Assert.Contains("Label_Mission3: Play 1:00 in one game", screen);
			Assert.Contains("Label_Multiplier1: x1", screen);
			Assert.True(InGameScene.Paused);
			float time = ScoreManager.Instance.MissionTime;
			game.Host.Wait(2f);
			Assert.Equal(time, ScoreManager.Instance.MissionTime);

			Assert.True(game.Host.Click("Button_Resume"));
			game.Host.Wait(0.5f);
			Assert.False(InGameScene.Paused);
			Assert.Contains("[panel] Panel_InGame", game.Host.Screen());
			game.Host.Wait(1f);
			Assert.True(ScoreManager.Instance.MissionTime > time);
			// Closed, the pause screen no longer follows the coins.
			string shown = Scene.Get<UIPanel>("PausePanel").transform.Find("Label_MoneyTop").GetComponent<UILabel>().text;
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(10);
			Assert.Equal(shown, Scene.Get<UIPanel>("PausePanel").transform.Find("Label_MoneyTop").GetComponent<UILabel>().text);

			Assert.True(game.Host.Click("Button_Pause"));
			game.Host.Wait(0.5f);
			Assert.True(game.Host.Click("Panel_Pause/Button_Menu"));
			game.Host.Wait(2f);
			screen = game.Host.Screen();
			Assert.Contains("[panel] Panel_MainMenu", screen);
			Assert.DoesNotContain("Panel_Pause", screen);
			Assert.False(MenuYeti.Instance.InGame);
		}
	}

	[Fact]
	public void ThePlayNMinutesInTotalMissionAddsThisGameToTheTotal()
	{
		using (TestGame game = Tutored())
		{
			Close(game, "Popup_DailyGift");
			// Set 5 begins with "play 15:00 in total"; 800 s were played in earlier games.
			Save.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "playerNumberOfMissionSetsAcomplished", 4);
			Save.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "CurrentMissionObjectiveINDEX_0", 800);
			Relaunch(game);
			Play(game);
			game.Host.Wait(8f);
			Lose(game);
			GiveUp(game);
			Assert.Equal(800 + (int)ScoreManager.Instance.MissionTime, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "CurrentMissionObjectiveINDEX_0"));
		}
	}

	[Fact]
	public void MissionsAreTrackedInPlaySkippedFromThePauseAndTheSetMovesOnAfterTheGame()
	{
		using (TestGame game = Tutored())
		{
			Close(game, "Popup_DailyGift");
			int coins = Shop.Instance.CurrentMoney;
			Play(game);
			// Set 1: defeat 3 climbers, score 300 points, play 1:00 in one game.
			PlayKilling(game, 12f);
			Assert.True(Shop.Instance.GetGameItem("Mission1Set1").IsOwned);
			Assert.Equal(0, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "missionAtIndex0"));
			Assert.Equal(-1, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "missionAtIndex1"));

			// Skipping the second mission from the pause screen costs its price.
			Assert.True(game.Host.Click("Button_Pause"));
			game.Host.Wait(0.5f);
			Assert.True(game.Host.Click("Button_SkipMissions"));
			Assert.Contains("Label_Price: 50", game.Host.Screen());
			Assert.True(game.Host.Click("SerializedPriceEntryYeti2"));
			game.Host.Wait(1f);
			Assert.Equal(coins - 50, Shop.Instance.CurrentMoney);
			Assert.True(Shop.Instance.GetGameItem("Mission2Set1").IsOwned);
			// Achieved and shown (42) on the pause screen.
			Assert.Equal(42, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "missionAtIndex1"));
			Assert.True(Scene.FindActive("Sprite_Check2").GetComponent<UISprite>().enabled);
			Assert.True(game.Host.Click("Button_Resume"));
			game.Host.Wait(0.5f);

			PlayKilling(game, 58f - ScoreManager.Instance.MissionTime);
			Assert.False(Shop.Instance.GetGameItem("Mission3Set1").IsOwned);
			for (int i = 0; i < 50 && !Shop.Instance.GetGameItem("Mission3Set1").IsOwned; i++)
			{
				game.Host.Wait(0.1f);
			}
			Assert.True(Shop.Instance.GetGameItem("Mission3Set1").IsOwned);
			Assert.Contains("Label_Text: Mission 3 completed!", game.Host.Screen());
			Assert.Equal(3, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "MissionsAchieved"));

			// The results show the missions first; the popup moves on to set 2, then the count runs.
			Lose(game);
			Assert.True(game.Host.Click("Button_Surrender"));
			game.Host.Wait(1f);
			string screen = game.Host.Screen();
			Assert.Contains("[popup] Popup_Missions", screen);
			Assert.Contains("Label_Mission1: Collect 3 treasures in one game", screen);
			Assert.Equal(1, MissionsManager.CurrentMissionSetIndex);
			Assert.Equal(" ", Scene.FindActive("Label_ScoreCount").GetComponent<UILabel>().text);
			Close(game, "Popup_Missions");
			game.Host.Wait(10f);
			Assert.Contains("Label_ScoreCount: " + ScoreManager.Instance.NbPoints, game.Host.Screen());
			Assert.False(MissionsManager.Instance.ShouldDisplayPopup());
		}
	}

	[Fact]
	public void PointsGiveBonusCoinsAndCrateCoinsAreDoubledOnlyWithTheCoinDoubler()
	{
		using (TestGame game = Tutored())
		{
			Close(game, "Popup_DailyGift");
			// A record that stays: no new high score.
			Save.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "E_MISSION_EASYHighScore", 100000);
			int coins = Shop.Instance.CurrentMoney;
			Play(game);
			PlayKilling(game, 40f);
			CollectCrate(CratePattern.ERewardType.REWARD_TYPE_DOLLARS, 10);
			Assert.Equal(coins + 10, Shop.Instance.CurrentMoney);
			Lose(game);
			GiveUp(game);
			int bonus = Mathf.FloorToInt(ScoreManager.Instance.NbPoints * 0.006f);
			Assert.True(bonus > 0);
			Assert.Equal(bonus, ScoreManager.Instance.NbBonusDollarsEarnedThisMission);
			Assert.Equal(coins + 10 + bonus, Shop.Instance.CurrentMoney);
			string screen = game.Host.Screen();
			Assert.Contains("Label_Money: 10", screen);
			Assert.Contains("Label_MoneyTotal: " + Shop.Instance.CurrentMoney, screen);
			Assert.DoesNotContain("Label_Record", screen);
			Assert.DoesNotContain("Label_MoneyDoubler", screen);
			Assert.Equal(100000, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "E_MISSION_EASYHighScore"));

			// The coin doubler bought on the results screen doubles this game's crate coins at once.
			Assert.True(game.Host.Click("Button_BuyDoubler"));
			Assert.Contains("[popup] Popup_CoinDoubler", game.Host.Screen());
			PrivateShopInternalFacade.Instance.SetNextResult(PrivateShopInternalFacade.EPurchaseResult.Success);
			Assert.True(game.Host.Click("Popup_CoinDoubler/Button_Buy"));
			Assert.True(Shop.Instance.GetGameItem("CoinDoublerItem").IsOwned);
			Assert.Equal(coins + 10 + bonus + 10, Shop.Instance.CurrentMoney);
			Close(game, "Popup_CoinDoubler");
			Assert.Contains("Label_MoneyDoubler: 10", game.Host.Screen());

			// With the coin doubler the crate coins come again at the end of the count; the score is a new record.
			Save.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "E_MISSION_EASYHighScore", 1);
			coins = Shop.Instance.CurrentMoney;
			Assert.True(game.Host.Click("Button_PlayAgain"));
			game.Host.Wait(8f);
			PlayKilling(game, 4f);
			CollectCrate(CratePattern.ERewardType.REWARD_TYPE_DOLLARS, 10);
			Lose(game);
			GiveUp(game);
			bonus = ScoreManager.Instance.NbBonusDollarsEarnedThisMission;
			Assert.Equal(coins + 10 + 10 + bonus, Shop.Instance.CurrentMoney);
			screen = game.Host.Screen();
			Assert.Contains("Label_MoneyDoubler: 10", screen);
			Assert.Contains("Label_Record: New record!", screen);
			Assert.Equal(ScoreManager.Instance.NbPoints, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "E_MISSION_EASYHighScore"));
		}
	}

	[Fact]
	public void TwoCollectionsFinishedInAGameShowTwoPopupsThenOneCount()
	{
		using (TestGame game = Tutored())
		{
			Close(game, "Popup_DailyGift");
			SetCollections("CollectionBlanc", 4, true);
			Save.SetStoredValue(EEnvDict.E_LOCAL, "CollectionMariniere", 4);
			Relaunch(game);
			Shop.Instance.GetGameItem("CoinDoublerItem").Give(1);
			int coins = Shop.Instance.CurrentMoney;
			Play(game);
			game.Host.Wait(3f);
			CollectCrate(CratePattern.ERewardType.REWARD_TYPE_COLLECTIBLE, 1);
			CollectCrate(CratePattern.ERewardType.REWARD_TYPE_COLLECTIBLE, 1);
			CollectCrate(CratePattern.ERewardType.REWARD_TYPE_DOLLARS, 10);
			Assert.True(CollectionManager.HasCompletedAllCollections);
			Assert.Equal(1, Owned("Sneeze"));
			Lose(game);
			Assert.True(game.Host.Click("Button_Surrender"));
			game.Host.Wait(1f);
			Assert.Contains("[popup] Popup_FinishCollection", game.Host.Screen());
			Close(game, "Popup_FinishCollection");
			Assert.Contains("[popup] Popup_FinishCollection", game.Host.Screen());
			Close(game, "Popup_FinishCollection");
			game.Host.Wait(10f);
			// The collection coins (200), the crate coins and their double, once.
			Assert.Equal(coins + 200 + 10 + 10, Shop.Instance.CurrentMoney);
			Assert.Equal(2, Stored(EEnvDict.E_ENV_USER_PREFERENCES, "CollectionsFinish"));

			// A later popup closing does not start the count again.
			string score = Scene.FindActive("Label_ScoreCount").GetComponent<UILabel>().text;
			Assert.True(game.Host.Click("Panel_Score/Button_MoreCoins"));
			Assert.True(game.Host.Click("Popup_MoreCoins/Button_Close"));
			game.Host.Wait(5f);
			Assert.Equal(coins + 220, Shop.Instance.CurrentMoney);
			Assert.Equal(score, Scene.FindActive("Label_ScoreCount").GetComponent<UILabel>().text);
			Assert.DoesNotContain("should not be here", game.Log);
		}
	}

	[Fact]
	public void EachContinueInAGameCostsOneMoreAndMissingContinuesAreBought()
	{
		using (TestGame game = Tutored())
		{
			Close(game, "Popup_DailyGift");
			Shop.Instance.GetGameItem("Continue").Give(2);
			int coins = Shop.Instance.CurrentMoney;
			Play(game);
			game.Host.Wait(3f);
			Lose(game);
			Assert.Contains("Label_NbContinues: You own 2", game.Host.Screen());
			Assert.True(game.Host.Click("Button_Continue"));
			game.Host.Wait(0.5f);
			Assert.Equal(1, Owned("Continue"));
			Assert.Contains("[panel] Panel_InGame", game.Host.Screen());
			Assert.False(WaveManager.Instance.MissionIsFinished);
			Assert.Equal(1, Yeti.Instance.hitPointProperties.hitPoint);

			// The second continue costs 2: one is missing and bought in the popup, then the game goes on.
			game.Host.Wait(6f);
			Lose(game);
			Assert.Contains("Label_NbContinuesNeed: 2 needed to continue", game.Host.Screen());
			Assert.True(game.Host.Click("Button_Continue"));
			game.Host.Wait(0.5f);
			string screen = game.Host.Screen();
			Assert.Contains("[popup] Popup_BuyContinues", screen);
			Assert.Contains("Label_Quantity: 1", screen);
			Assert.True(game.Host.Click("PromoItem_Continue/Button_Buy"));
			game.Host.Wait(0.5f);
			Assert.Equal(coins - 30, Shop.Instance.CurrentMoney);
			Assert.Equal(0, Owned("Continue"));
			Assert.Contains("[panel] Panel_InGame", game.Host.Screen());
			Assert.DoesNotContain("Popup_BuyContinues", game.Host.Screen());

			// The third costs 3: closing the popup without buying ends the game.
			game.Host.Wait(6f);
			Lose(game);
			Assert.Contains("Label_NbContinuesNeed: 3 needed to continue", game.Host.Screen());
			Assert.True(game.Host.Click("Button_Continue"));
			game.Host.Wait(0.5f);
			Assert.Contains("Label_Quantity: 3", game.Host.Screen());
			Close(game, "Popup_BuyContinues");
			game.Host.Wait(1f);
			Assert.Contains("[panel] Panel_Score", game.Host.Screen());
			// The continues' yeti waves killed every enemy on the slope, which can achieve a kill mission: its popup
			// comes over the results first.
			if (game.Host.Screen().Contains("[popup] Popup_Missions"))
			{
				Close(game, "Popup_Missions");
			}

			// A new game starts again at one continue; the rescue timer running out ends it.
			game.Host.Wait(10f);
			Assert.True(game.Host.Click("Button_PlayAgain"));
			game.Host.Wait(8f);
			Lose(game);
			Assert.Contains("Label_NbContinuesNeed: 1 needed to continue", game.Host.Screen());
			game.Host.Wait(11f);
			Assert.Contains("[panel] Panel_Score", game.Host.Screen());
			Assert.DoesNotContain("Panel_Continue", game.Host.Screen());
		}
	}

	[Fact]
	public void ASuperPowerBoughtFromTheHudIsLaunchedAtOnce()
	{
		using (TestGame game = Tutored())
		{
			Close(game, "Popup_DailyGift");
			Play(game);
			game.Host.Wait(3f);
			int coins = Shop.Instance.CurrentMoney;
			Assert.True(game.Host.Click("Button_Triangle"));
			game.Host.Wait(0.5f);
			string screen = game.Host.Screen();
			Assert.Contains("[popup] Popup_NoSuperPower(Clone)", screen);
			Assert.Contains("Label_Title: Triangle", screen);
			Assert.Contains("Label_Price: 60", screen);
			Assert.True(InGameScene.Paused);

			Assert.True(game.Host.Click("Popup_NoSuperPower(Clone)/Button_Buy"));
			Assert.Equal(coins - 60, Shop.Instance.CurrentMoney);
			Assert.Equal(0, Owned("Triangle"));
			Assert.True(Triangle.Instance.Launched);
			Assert.False(InGameScene.Paused);
			Assert.DoesNotContain("Popup_NoSuperPower", game.Host.Screen());

			// One owned: the button uses it, with no popup.
			Shop.Instance.GetGameItem("Sneeze").Give(1);
			game.Host.Wait(6f);
			Assert.True(game.Host.Click("Button_Sneeze"));
			Assert.Equal(0, Owned("Sneeze"));
			Assert.True(Sneeze.Instance.Launched);
			Assert.DoesNotContain("Popup_NoSuperPower", game.Host.Screen());
		}
	}
}
