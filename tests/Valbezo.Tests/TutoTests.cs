// The tutorials as a new player meets them (the easy level, mountain 2, the treasure) and the debug console, run from
// the start.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

public class TutoTests
{
	// Every lesson marked done, as on the save of a player who went through them: the levels then show no tip and
	// upgrade no weapon (the easy level still launches its first wave itself, 1.1 s into the game).
	public static void AllTutorialsDone()
	{
		foreach (string lesson in new string[] { "Climber", "Snowball", "HugeSnowball", "Freeze", "PowerUp", "WinFirst",
			"YetiRetire", "LootClimber", "Stalactite", "LootOthers", "FastClimber", "Gunner", "Teleporter", "BigWaves",
			"GoToTriangle", "GiveTrianglesAndSneezes", "Triangle", "LootTreasure", "GoToShop", "Shop" })
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS, "hasFinishedTuto" + lesson, true);
		}
	}

	private static void Play(TestGame game)
	{
		Assert.True(game.Host.Click("Button_Play"));
		game.Until(() => MenuYeti.Instance.InGame, 10f);
		game.Host.Wait(0.5f);
	}

	private static List<Character> Enemies()
	{
		return WaveManager.Instance.ActiveEnnemies.Select(go => go.GetComponent<Character>()).Where(c => c.IsAlive).ToList();
	}

	private static Vector3 OnScreen(Character enemy)
	{
		return CameraController.Instance.camera.WorldToScreenPoint(enemy.collider.bounds.center);
	}

	private static bool Done(string tuto)
	{
		bool done;
		return UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, tuto, out done) && done;
	}

	// The tip on screen: the popup's name, with its title for the generic tip ("Popup_Tuto: Climbers"), or null.
	private static string Tip(TestGame game)
	{
		string[] lines = game.Host.Screen().Split('\n');
		int i = Array.FindLastIndex(lines, l => l.StartsWith("[popup] Popup_Tuto"));
		if (i < 0)
		{
			return null;
		}
		string name = lines[i].Substring(8).Replace("(Clone)", string.Empty);
		return name == "Popup_Tuto" ? name + ": " + lines[i + 1].Substring("  Label_Title: ".Length) : name;
	}

	// Plays as a new player until the awaited tip shows: closes each other tip and does what it asks (a long press on
	// the slope for the huge snowball, a swipe down for the stalactites, a swipe across an enemy's row for the wind),
	// else taps the highest enemy. The tips closed on the way, in order.
	private static List<string> PlayAlong(TestGame game, string lastTip, float seconds)
	{
		List<string> tips = new List<string>();
		string asked = null;
		for (float t = 0f; ; t += 0.3f)
		{
			Assert.True(t < seconds, "timed out; tips " + string.Join(", ", tips));
			string tip = Tip(game);
			if (tip == lastTip)
			{
				return tips;
			}
			if (tip != null)
			{
				tips.Add(tip);
				asked = tip;
				Assert.True(game.Host.Click("Button_OK"));
				continue;
			}
			Character target = Enemies().Where(e => OnScreen(e).y > 10f).OrderByDescending(e => OnScreen(e).y).FirstOrDefault();
			if (target != null)
			{
				Vector3 point = OnScreen(target);
				if (asked == "Popup_TutoHugeSnowball" && !Done("hasFinishedTutoHugeSnowball"))
				{
					Vector3 slope = CameraController.Instance.camera.WorldToScreenPoint(PlayLevel.G(0f, 0f));
					game.Host.Hold(slope.x, slope.y, 1.6f);
				}
				else if (asked == "Popup_TutoStalactite" && !Done("hasFinishedTutoStalactite"))
				{
					game.Host.Swipe(640f, 450f, 640f, 150f);
				}
				else if (asked == "Popup_TutoFreeze" && !Done("hasFinishedTutoFreeze"))
				{
					Vector3 feet = CameraController.Instance.camera.WorldToScreenPoint(target.transform.position);
					game.Host.Swipe(300f, feet.y, 1000f, feet.y);
				}
				else
				{
					game.Host.Tap(point.x, point.y);
				}
			}
			game.Host.Wait(0.3f);
		}
	}

	private static int Shells(AbstractWeapon.EWeapon weapon)
	{
		return AbstractWeapon.GetInstance(weapon).Magazine.magazineProperties.currentNbShells;
	}

	// The gestures that fire their weapon (spend one of its shells) when made on the middle of the slope.
	private static string Gestures(TestGame game)
	{
		Vector3 p = CameraController.Instance.camera.WorldToScreenPoint(PlayLevel.G(0f, 0f));
		List<string> fired = new List<string>();
		foreach (AbstractWeapon.EWeapon weapon in new AbstractWeapon.EWeapon[] { AbstractWeapon.EWeapon.E_SNOWBALL,
			AbstractWeapon.EWeapon.E_HUGESNOWBALL, AbstractWeapon.EWeapon.E_FREEZE, AbstractWeapon.EWeapon.E_STALACTITE })
		{
			int before = Shells(weapon);
			switch (weapon)
			{
				case AbstractWeapon.EWeapon.E_SNOWBALL: game.Host.Tap(p.x, p.y); break;
				case AbstractWeapon.EWeapon.E_HUGESNOWBALL: game.Host.Hold(p.x, p.y, 1.6f); break;
				case AbstractWeapon.EWeapon.E_FREEZE: game.Host.Swipe(p.x - 250f, p.y, p.x + 250f, p.y); break;
				default: game.Host.Swipe(640f, 450f, 640f, 150f); break;
			}
			if (Shells(weapon) < before)
			{
				fired.Add(weapon.ToString());
			}
		}
		return string.Join(" ", fired.ToArray());
	}

	private static int SnowballLevel()
	{
		return (int)typeof(Snowball).GetField("_level", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
			.GetValue(AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_SNOWBALL));
	}

	[Fact]
	public void TheEasyLevelTeachesANewPlayerStepByStepUntilTheFirstWin()
	{
		using (TestGame game = new TestGame())
		{
			Assert.Null(Scene.FindActive("Button_Shop"));
			Play(game);
			List<string> tips = PlayAlong(game, "Popup_TutoWinFirst", 240f);
			Assert.Equal(new string[] { "Popup_Tuto: Climbers", "Popup_TutoSnowball", "Popup_TutoHugeSnowball", "Popup_TutoFreeze",
				"Popup_Tuto: Power up" }, tips);
			Assert.True(InGameScene.Paused);
			Assert.True(Shop.Instance.GetGameItem("Mission1Set1").IsOwned);
			Assert.True(game.Host.Click("Button_OK"));

			// The results, with the missions achieved first; back in the menu state the old yeti retires (once).
			game.Until(() => game.Host.Screen().Contains("[popup] Popup_Missions"), 3f);
			Assert.Contains("[panel] Panel_Score", game.Host.Screen());
			Engine.PressKey(KeyCode.Escape);
			game.Until(() => Tip(game) == "Popup_TutoYetiRetire", 3f);
			Assert.True(game.Host.Click("Button_OK"));
			Assert.DoesNotContain("Exception", game.Log);

			// The next start shows the menu's buttons and no tip.
			game.Host.Quit();
			game.Launch();
			game.Host.Wait(1f);
			Assert.NotNull(Scene.FindActive("Button_Shop"));
			Assert.NotNull(Scene.FindActive("Button_Missions"));
			Assert.Null(Tip(game));
		}
	}

	[Fact]
	public void EachLessonLocksTheOtherGesturesUntilItsOwnIsUsedAndItsTipRepeatsUntilThen()
	{
		using (TestGame game = new TestGame())
		{
			Shop.Instance.GetGameItem("LifeLevel2").Give(1);
			Shop.Instance.GetGameItem("LifeLevel3").Give(1);
			Play(game);
			// The waves' rolls from a known seed: the wind lesson ends with climbers left, so the level goes on.
			UnityEngine.Random.InitState(3);
			game.Until(() => Tip(game) == "Popup_Tuto: Climbers", 3f);
			Assert.True(game.Host.Click("Button_OK"));
			game.Until(() => WaveManager.Instance.SceneIsReady, 3f);
			// Only the tap works before the lessons (the stalactites stay locked in this level).
			Assert.Equal("E_SNOWBALL", Gestures(game));

			// The snowball tip comes 5 s after the first climber, then every 5 s until a climber dies.
			game.Until(() => Tip(game) == "Popup_TutoSnowball", 8f);
			Assert.True(game.Host.Click("Button_OK"));
			game.Host.Wait(4.5f);
			Assert.Null(Tip(game));
			game.Until(() => Tip(game) == "Popup_TutoSnowball", 1f);
			Assert.True(game.Host.Click("Button_OK"));
			for (float t = 0f; !Done("hasFinishedTutoSnowball"); t += 0.3f)
			{
				Assert.True(t < 10f);
				Vector3 climber = OnScreen(Enemies().First());
				game.Host.Tap(climber.x, climber.y);
				game.Host.Wait(0.3f);
			}
			game.Host.Wait(6f);
			Assert.Null(Tip(game));

			// The huge-snowball lesson (first tutorial wave): the tap is locked until a huge ball is thrown.
			Assert.Empty(PlayAlong(game, "Popup_TutoHugeSnowball", 60f));
			Assert.True(game.Host.Click("Button_OK"));
			Assert.Equal("E_HUGESNOWBALL", Gestures(game));
			Assert.True(Done("hasFinishedTutoHugeSnowball"));

			// The wind lesson (second tutorial wave): only the wind until it blows a climber away.
			Assert.Empty(PlayAlong(game, "Popup_TutoFreeze", 60f));
			Assert.True(game.Host.Click("Button_OK"));
			Assert.Equal("E_FREEZE", Gestures(game));
			Assert.False(Done("hasFinishedTutoFreeze"));
			for (float t = 0f; !Done("hasFinishedTutoFreeze"); t += 0.5f)
			{
				Assert.True(t < 30f);
				if (Tip(game) != null)
				{
					Assert.True(game.Host.Click("Button_OK"));
				}
				Character target = Enemies().FirstOrDefault(e => OnScreen(e).y > 10f);
				if (target != null)
				{
					Vector3 feet = CameraController.Instance.camera.WorldToScreenPoint(target.transform.position);
					game.Host.Swipe(300f, feet.y, 1000f, feet.y);
				}
				game.Host.Wait(0.5f);
			}
			game.Host.Wait(3f);
			if (Tip(game) != null)
			{
				Assert.True(game.Host.Click("Button_OK"));
			}
			Assert.Equal("E_SNOWBALL E_HUGESNOWBALL E_FREEZE", Gestures(game));
		}
	}

	[Fact]
	public void MountainTwoTeachesItsNewEnemiesBigWavesStalactitesAndTheTriangle()
	{
		using (TestGame game = new TestGame())
		{
			foreach (string item in new string[] { "Mission1Set1", "StalactiteLevel1", "LifeLevel2", "LifeLevel3", "LifeLevel4" })
			{
				Shop.Instance.GetGameItem(item).Give(1);
			}
			Play(game);
			Assert.NotNull(Scene.FindActive("Level_Mountain(Clone)/Tuto"));
			List<string> tips = PlayAlong(game, "Popup_Tuto: Triangle", 240f);
			// The stalactite tip first (5 s in, again until a swipe down), the big wave and the new gunners' tips
			// once each; crates may add theirs.
			Assert.Equal(new string[] { "Popup_TutoStalactite", "Popup_TutoBigWaves", "Popup_Tuto: Gunners" }, tips.Take(3));
			Assert.Single(tips, "Popup_TutoBigWaves");
			Assert.Single(tips, "Popup_Tuto: Gunners");
			Assert.True(Done("hasFinishedTutoStalactite"));

			// After the second tutorial wave: the triangle lesson. Two of each super power given, the game held with
			// only the triangle button until it is used.
			Assert.True(game.Host.Click("Button_OK"));
			Assert.True(InGameScene.Paused);
			Assert.Equal(2, Shop.Instance.GetGameItem("Triangle").OwnedCount);
			Assert.Equal(2, Shop.Instance.GetGameItem("Sneeze").OwnedCount);
			Assert.Null(Scene.FindActive("Button_Pause"));
			Assert.Null(Scene.FindActive("Button_Sneeze"));
			Assert.NotNull(Scene.FindActive("Sprite_Arrow"));
			game.Host.Wait(5f);
			Assert.True(InGameScene.Paused);
			Assert.True(game.Host.Click("Button_Triangle"));
			Assert.False(InGameScene.Paused);
			Assert.NotNull(Scene.FindActive("Button_Pause"));
			Assert.NotNull(Scene.FindActive("Button_Sneeze"));
			Assert.True(Done("hasFinishedTutoTriangle") && Done("hasFinishedTutoGoToTriangle"));
			Assert.Equal(1, Shop.Instance.GetGameItem("Triangle").OwnedCount);
			// Its end brings the praise.
			game.Until(() => Scene.FindActive("Tuto_Cleared(Clone)") != null, 30f);
			Assert.DoesNotContain("Exception", game.Log);
		}
	}

	// Kills the first enemy on screen after making it drop a crate of this reward; the crate.
	private static Crate DropCrate(TestGame game, CratePattern.ERewardType reward)
	{
		game.Until(() => Enemies().Any(e => OnScreen(e).y > 10f), 20f);
		Character enemy = Enemies().First(e => OnScreen(e).y > 10f);
		CratePattern pattern = ScriptableObject.CreateInstance<CratePattern>();
		for (int i = 0; i < pattern.percentagesByRewardType.Count; i++)
		{
			pattern.percentagesByRewardType[i] = i == (int)reward ? 100f : 0f;
		}
		enemy.LootProperties = new LootProperties(pattern, 100f);
		for (float t = 0f; enemy.IsAlive; t += 0.3f)
		{
			Assert.True(t < 10f);
			Vector3 point = OnScreen(enemy);
			game.Host.Tap(point.x, point.y);
			game.Host.Wait(0.3f);
		}
		Func<Crate> dropped = () => UnityEngine.Object.FindObjectsOfType<Crate>()
			.FirstOrDefault(c => c.gameObject.activeInHierarchy && c.IsAlive);
		game.Until(() => dropped() != null, 5f);
		game.Host.Wait(0.3f);
		return dropped();
	}

	[Fact]
	public void TreasureAndOtherLootCratesBringTheirTipsUntilTheirLessonIsDone()
	{
		using (TestGame game = new TestGame())
		{
			foreach (string item in new string[] { "Mission1Set1", "LifeLevel2", "LifeLevel3", "LifeLevel4" })
			{
				Shop.Instance.GetGameItem(item).Give(1);
			}
			foreach (string seen in new string[] { "hasFinishedTutoBigWaves", "hasFinishedTutoGunner" })
			{
				UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS, seen, true);
			}
			Play(game);
			// A treasure crate left alone: the tip comes 5 s after the drop, the lesson stays open.
			DropCrate(game, CratePattern.ERewardType.REWARD_TYPE_BIG_DOLLARS);
			game.Host.Wait(4.5f);
			Assert.Null(Tip(game));
			game.Until(() => Tip(game) == "Popup_Tuto: Treasure", 1f);
			Assert.True(game.Host.Click("Button_OK"));
			Assert.False(Done("hasFinishedTutoLootTreasure"));

			// Collecting big dollars ends it with the praise; later treasure crates bring no tip.
			Crate treasure = DropCrate(game, CratePattern.ERewardType.REWARD_TYPE_BIG_DOLLARS);
			Vector3 point = CameraController.Instance.camera.WorldToScreenPoint(treasure.collider.bounds.center);
			game.Host.Tap(point.x, point.y);
			Assert.True(Done("hasFinishedTutoLootTreasure"));
			Assert.NotNull(Scene.FindActive("Tuto_Cleared(Clone)"));
			game.Until(() => Tip(game) == "Popup_Tuto: Treasure", 6f);
			Assert.True(game.Host.Click("Button_OK"));
			DropCrate(game, CratePattern.ERewardType.REWARD_TYPE_BIG_DOLLARS);
			game.Host.Wait(6f);
			Assert.Null(Tip(game));

			// Other loot than coins: its tip once, 5 s after the first such crate.
			DropCrate(game, CratePattern.ERewardType.REWARD_TYPE_FRENZY);
			game.Until(() => Tip(game) == "Popup_Tuto: Bonuses", 6f);
			Assert.True(game.Host.Click("Button_OK"));
			Assert.True(Done("hasFinishedTutoLootOthers"));
			DropCrate(game, CratePattern.ERewardType.REWARD_TYPE_HEALTH);
			game.Host.Wait(6f);
			Assert.Null(Tip(game));
			Assert.DoesNotContain("Exception", game.Log);
		}
	}

	[Fact]
	public void AWinWithoutTheFirstMissionPlaysTheEasyLevelAgainWithNoStepTwiceAndEndsItAgain()
	{
		using (TestGame game = new TestGame())
		{
			// Under 40 coins the results leave only Play again (the shop tutorial needs 40).
			Shop.Instance.GetGameItem(Shop.Instance.MoneyName).SetOwnedCount(0);
			Play(game);
			game.Until(() => Tip(game) == "Popup_Tuto: Climbers", 3f);
			Assert.Equal(1, SnowballLevel());
			Assert.True(game.Host.Click("Button_OK"));
			game.Host.Execute("console FinishMission Victory");
			game.Until(() => Tip(game) == "Popup_TutoWinFirst", 3f);
			Assert.True(game.Host.Click("Button_OK"));
			Assert.Equal(0, SnowballLevel());
			game.Until(() => Tip(game) == "Popup_TutoYetiRetire", 5f);
			Assert.True(game.Host.Click("Button_OK"));
			game.Host.Wait(10f);
			Assert.False(Shop.Instance.GetGameItem("Mission1Set1").IsOwned);
			Assert.True(game.Host.Click("Button_PlayAgain"));

			// The second game: the same level, no tip already shown, no weapon upgrade; its win ends it too. The first
			// game's tutorial, destroyed with its level, no longer listens to the pauses.
			game.Until(() => MenuYeti.Instance.InGame, 10f);
			Assert.True(MenuYeti.Instance.IsInEasyLevel);
			Delegate pause = (Delegate)typeof(InGameScene).GetField("PauseEvent",
				System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).GetValue(null);
			Assert.Single(pause.GetInvocationList(), d => d.Target is TutoManager);
			Assert.Single(pause.GetInvocationList(), d => d.Target is TutoManager && (TutoManager)d.Target != null);
			game.Host.Wait(3f);
			Assert.Null(Tip(game));
			Assert.Equal(0, SnowballLevel());
			Assert.Contains("[play] life 1/1, score 0, killed 0, wave (Climbers/Pattern01@Center)", game.Host.Screen());
			game.Host.Execute("console FinishMission Victory");
			game.Host.Wait(2f);
			Assert.Null(Tip(game));
			game.Until(() => MenuYeti.Instance.InMenu, 5f);
			Assert.Contains("[panel] Panel_Score", game.Host.Screen());
			Assert.Equal(1, game.Count("[Analytics] progressTutorialFinished06_WinFirst"));
		}
	}

	[Fact]
	public void ConsoleCheatsGiveMoneyGradeItemsUpgradesAndPickTheNextMission()
	{
		using (TestGame game = new TestGame())
		{
			int coins = Shop.Instance.CurrentMoney;
			game.Host.Execute("console FreeMoney 500");
			Assert.Equal(coins + 500, Shop.Instance.CurrentMoney);
			game.Host.Execute("console FreeMoney");
			Assert.Contains("Not enough args", game.Log);

			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "totalXp", 70);
			game.Host.Execute("console SetGrade 3");
			Assert.Equal(4, ScoreManager.GetCurrentLevel());
			Assert.Equal(0, ScoreManager.TotalXp);

			Assert.False(Shop.Instance.GetGameItem("YetiUnleashedItem").IsOwned);
			game.Host.Execute("console GiveYetiUnleashed");
			Assert.True(Shop.Instance.GetGameItem("YetiUnleashedItem").IsOwned);

			game.Host.Execute("console Achievement stat 5");
			Assert.Contains("Achievement: stat 5", game.Log);

			// The next game plays the elite mission of the level asked for.
			game.Host.Execute("console GoToLevel Map Elite");
			Assert.Equal("Map", LoadingSceneManager.CurrentLevelName);
			Shop.Instance.GetGameItem("Mission1Set1").Give(1);
			Play(game);
			game.Until(() => game.Log.Contains("[WaveManager] The mission is E_MISSION_HARD"), 10f);

			Assert.Equal(0, SnowballLevel());
			game.Host.Execute("console UpgradeAllWeapons");
			Assert.Equal(5, SnowballLevel());

			// A loss asked from the console ends the game as a defeat: the continue screen.
			game.Host.Execute("console FinishMission Loss");
			game.Host.Wait(1f);
			Assert.Contains("[panel] Panel_Continue", game.Host.Screen());
			Assert.DoesNotContain("Exception", game.Log);
		}
	}

	[Fact]
	public void ConsoleUtilitiesDriveTheSaveLanguagePopupsScreenAndGraphicsInfo()
	{
		using (TestGame game = new TestGame())
		{
			// The Windows build's pause screen removes itself on any other platform.
			Assert.Null(GameObject.Find("WindowsMetroManagement"));

			game.Host.Execute("console SwitchLang fre");
			Assert.Equal(ValbezoLocManager.AvailableLanguages.eFR, ValbezoLocManager.GetCurrentLanguage());
			game.Host.Execute("console SwitchLang klingon");
			Assert.Equal(ValbezoLocManager.AvailableLanguages.eFR, ValbezoLocManager.GetCurrentLanguage());
			game.Host.Execute("console SwitchLang eng");

			string save = System.IO.Path.Combine(game.Options.SaveFolder, "save.json");
			game.Host.Execute("console SetRandomValues");
			game.Host.Execute("console SaveGame");
			Assert.Contains("booltest", System.IO.File.ReadAllText(save));
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "booltest", false);
			game.Host.Execute("console LoadGame");
			game.Host.Execute("console DisplayValues");
			Assert.Contains("booltest True", game.Log);
			game.Host.Execute("console DeleteSaveFile");
			Assert.False(System.IO.File.Exists(save));
			game.Host.Execute("console DisplayValues");
			Assert.Contains("booltest False", game.Log);

			game.Host.Execute("console Cloud SaveOnCloud");
			Assert.Contains("[DebugConsoleUtils][SaveOnCloud] Finished with status: E_CLOUD_NOT_REACHED", game.Log);

			game.Host.Execute("console SetResolution 800x600");
			game.Host.Execute("console SetResolution x600");
			Assert.Equal(800, Screen.width);
			Assert.Equal(600, Screen.height);
			Assert.Contains("Could not parse resolution from argument: x600", game.Log);

			// Popup1 shows at once, Popup2 (one argument) waits its turn, the money popup opens on top.
			game.Host.Execute("console AskForPopup Popup1");
			game.Host.Execute("console AskForPopup Popup2");
			game.Host.Execute("console AskForPopup PopupMoney");
			Assert.Contains("[popup] Popup_SimpleText(Clone)", game.Host.Screen());
			Assert.Contains("[popup] Popup_PremiumCoins(Clone)", game.Host.Screen());
			Assert.Equal(2, game.Count("[NotificationsManager] Showing popup"));

			game.Host.Execute("console RemoveUIPanel Panel_MainMenu");
			Assert.DoesNotContain("Panel_MainMenu", game.Host.Screen());

			game.Host.Execute("console ShowGraphicInfo");
			Assert.Contains("[gui] Current GraphConfig : High", game.Host.Screen());
			Assert.Contains("[gui] ScreenRes: 800 X 600", game.Host.Screen());
			game.Host.Execute("console ShowGraphicInfo");
			Assert.DoesNotContain("[gui]", game.Host.Screen());
			Assert.DoesNotContain("Exception", game.Log);
		}
	}

	[Fact]
	public void ConsoleForcesALevelAndTogglesTheYetiAndTheMountainForPerformanceTests()
	{
		using (TestGame game = new TestGame())
		{
			game.Host.Execute("console TestPerf ChangeMontainstate");
			Assert.Null(Scene.FindActive("Mountain_Easy"));
			game.Host.Execute("console TestPerf ChangeMontainstate");
			Assert.NotNull(Scene.FindActive("Mountain_Easy"));
			game.Host.Execute("console TestPerf ChangeYetiState");
			Assert.Null(Scene.FindActive("Yeti"));
			game.Host.Execute("console TestPerf ChangeYetiState");
			Assert.NotNull(Scene.FindActive("Yeti"));
			game.Host.Execute("console TestPerf addMeshForTest");
			Assert.NotNull(Scene.FindActive("YetiForTestPerf(Clone)"));

			// A forced level is played even before the tutorial is done.
			game.Host.Execute("console ForceDebugLevel Normal01");
			Play(game);
			Assert.False(MenuYeti.Instance.IsInEasyLevel);
			Assert.NotNull(Scene.FindActive("Mountain_2"));
			Assert.NotNull(Scene.FindActive("Level_Mountain(Clone)"));
			game.Host.Execute("console FinishMission Loss");
			game.Host.Wait(1f);
			Assert.Contains("[panel] Panel_Continue", game.Host.Screen());
		}
	}
}
