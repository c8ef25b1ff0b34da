// Playing a level from the start: the launch from the menu, waves walking the path network, gunners and climbers
// hurting the yeti, snowballs by tap, score and kills, the magazine, gestures, pause and background, losing and giving
// up, winning, and the mission end's save.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

public class PlayTests
{
	// Starts a level with the menu's Play button and waits for its scene to be ready (the random mountain once
	// Mission1Set1 is owned; life upgrades bought up to lifeLevel on the way; the tutorials done).
	private static TestGame Play(bool mountain, int lifeLevel = 1)
	{
		TestGame game = new TestGame();
		TutoTests.AllTutorialsDone();
		if (mountain)
		{
			Shop.Instance.GetGameItem("Mission1Set1").Give(1);
		}
		for (int level = 2; level <= lifeLevel; level++)
		{
			Shop.Instance.GetGameItem("LifeLevel" + level).Give(1);
		}
		Assert.True(game.Host.Click("Button_Play"));
		game.Until(() => WaveManager.Instance != null && WaveManager.Instance.SceneIsReady, 15f);
		return game;
	}

	public static List<Character> Enemies()
	{
		return WaveManager.Instance.ActiveEnnemies.Select(go => go.GetComponent<Character>()).ToList();
	}

	private static bool Is<T>(Character enemy)
	{
		return enemy.controller.GetCurrentControllerType() == typeof(T);
	}

	private static Vector3 OnScreen(Character enemy)
	{
		return CameraController.Instance.camera.WorldToScreenPoint(enemy.collider.bounds.center);
	}

	// Taps where the camera shows the enemy, then lets the shot cooldown pass.
	private static void TapOn(TestGame game, Character enemy)
	{
		Vector3 point = OnScreen(enemy);
		game.Host.Tap(point.x, point.y);
		game.Host.Wait(0.2f);
	}

	// Shoots every live enemy on screen until the condition holds.
	private static void ShootUntil(TestGame game, Func<bool> condition, float seconds)
	{
		for (float t = 0f; !condition(); t += 0.3f)
		{
			Assert.True(t < seconds, "timed out");
			Character target = Enemies().FirstOrDefault(e => e.IsAlive && OnScreen(e).y > 10f);
			if (target != null)
			{
				TapOn(game, target);
			}
			game.Host.Wait(0.1f);
		}
	}

	private static int Shells()
	{
		return AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_SNOWBALL).Magazine.magazineProperties.currentNbShells;
	}

	private static int Hearts()
	{
		return Scene.FindActive("HUD").GetComponentsInChildren<UISprite>().Count(s => s.name.StartsWith("Sprite_Life") && !s.name.Contains("Empty") && s.enabled);
	}

	private static int Stored(string key)
	{
		int value;
		UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, key, out value);
		return value;
	}

	public static void BackToMenu(TestGame game)
	{
		Assert.True(game.Host.Click("Button_Pause"));
		game.Host.Wait(0.6f);
		Assert.True(game.Host.Click("Panel_Pause/Button_Menu"));
		game.Until(() => MenuYeti.Instance.InMenu, 3f);
		game.Host.Wait(0.6f);
		// The day's gift opens on the first return to the menu; the back key closes it.
		while (NotificationsManager.DisplayingPopup)
		{
			Engine.PressKey(KeyCode.Escape);
			game.Host.Wait(0.5f);
		}
	}

	[Fact]
	public void PlayLoadsTheEasyLevelThenARandomOneOnceMission1Set1IsOwned()
	{
		using (TestGame game = new TestGame())
		{
			TutoTests.AllTutorialsDone();
			Assert.True(game.Host.Click("Button_Play"));
			Assert.Contains("[panel] Panel_Loading", game.Host.Screen());
			game.Until(() => MenuYeti.Instance.InGame, 10f);
			game.Host.Wait(0.5f);
			Assert.DoesNotContain("Panel_Loading", game.Host.Screen());
			Assert.Contains("[panel] Panel_InGame", game.Host.Screen());
			Assert.True(MenuYeti.Instance.IsInEasyLevel);
			Assert.True(Vector3.Distance(new Vector3(0f, 80f, 110f), CameraController.Instance.transform.position) < 0.01f);
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(Yeti.Instance.hitPointProperties.maxHitPoint, Yeti.Instance.hitPointProperties.hitPoint);
			game.Until(() => Enemies().Count > 0, 5f);
			Assert.Contains("[play] life 1/1, score 0, killed 0, wave (Climbers/Pattern01@Center), enemies alive 1", game.Host.Screen());
			// The easy level is scripted (it carries its tutorial): the tutorial launched the first wave 1.1 s into
			// the game, the wave manager does not launch another once the scene is ready.
			Assert.Contains("[WaveManager] Sender is null, launching the first wave!", game.Log);
			game.Until(() => WaveManager.Instance.SceneIsReady, 5f);
			Assert.Contains("[WaveManager] The mission is E_MISSION_EASY waiting for a manual launch because of a tuto mission TutoManager.", game.Log);
			Assert.Equal(1, game.Count("launching the first wave"));

			BackToMenu(game);
			Shop.Instance.GetGameItem("Mission1Set1").Give(1);
			Assert.True(game.Host.Click("Button_Play"));
			game.Until(() => MenuYeti.Instance.InGame, 10f);
			Assert.False(MenuYeti.Instance.IsInEasyLevel);
			Assert.Single(UnityEngine.Object.FindObjectsOfType<WaveManager>());
			Assert.NotNull(Scene.FindActive("Mountain_2"));
			Assert.Null(Scene.FindActive("Mountain_Easy"));
			Assert.Equal(1, game.Count("[UserGameCenter] Achievement unlocked: " + (int)EAchievementsYeti.E_ACHIEVEMENT_01));
			// The menu's and both levels' systems all share the one in-game session.
			Assert.Equal(1, game.Count("[InGameScene] Creating new InGameScene"));
		}
	}

	[Fact]
	public void TheCameraGlidesIntoTheGameClosesOnTheLastEnemyAndItsPanEndsWithTheGame()
	{
		using (TestGame game = new TestGame())
		{
			TutoTests.AllTutorialsDone();
			Vector3 gamePose = new Vector3(0f, 80f, 110f);
			Transform camera = CameraController.Instance.transform;
			Assert.True(game.Host.Click("Button_Play"));
			game.Until(() => MenuYeti.Instance.GoingToGame, 10f);
			game.Host.Wait(0.3f);
			Assert.InRange(Vector3.Distance(gamePose, camera.position), 10f, 120f);
			game.Until(() => MenuYeti.Instance.InGame, 2f);
			Assert.True(Vector3.Distance(gamePose, camera.position) < 0.01f);

			// A one-second shake heading one way the whole time: twice as far off after 20 frames as after 10, then
			// back on the pose when it ends.
			CameraController.Instance.AddAmortizedRandomShake(2f, 1f, 1f, 0f, 0f);
			game.Host.Wait(1f / 3f);
			Vector3 drift = camera.position - gamePose;
			game.Host.Wait(1f / 3f);
			Assert.True(Vector3.Distance(2f * drift, camera.position - gamePose) < 0.01f * drift.magnitude);
			game.Host.Wait(1f / 3f);
			Assert.True(Vector3.Distance(gamePose, camera.position) < 0.01f);

			// 10 s in, the shot that kills the only enemy left: the camera closes on it, then comes back.
			game.Host.Wait(10f);
			ShootUntil(game, () => Vector3.Distance(gamePose, camera.position) > 20f, 20f);
			game.Until(() => Vector3.Distance(gamePose, camera.position) < 0.01f, 5f);

			game.Host.Swipe(600f, 100f, 700f, 100f);
			game.Host.Wait(1f);
			Assert.InRange(camera.position.x - gamePose.x, 15f, 22f);
			BackToMenu(game);
			Assert.True(game.Host.Click("Button_Play"));
			game.Until(() => MenuYeti.Instance.InGame, 10f);
			Assert.True(Vector3.Distance(gamePose, camera.position) < 0.01f);
		}
	}

	[Fact]
	public void GunnersWalkToTheirSpotsThenShootTheYetiOnACooldown()
	{
		using (TestGame game = Play(true, 3))
		{
			game.Until(() => Enemies().Any(Is<CharacterControllerShooting>), 15f);
			Character first = Enemies().First(Is<CharacterControllerShooting>);
			game.Until(() => Enemies().Count == 2 && Enemies().All(Is<CharacterControllerShooting>), 5f);
			ShootZone zone = Scene.FindActive("Zone_GunnerLeft").GetComponent<ShootZone>();
			foreach (Character gunner in Enemies())
			{
				Assert.Same(zone, gunner.shootProperties.shootZoneDestination);
				Assert.Equal(0f, Mathf.Abs(gunner.transform.position.z - zone.transform.position.z), 2);
			}
			Assert.Equal(0, zone.AvailablePositionCount);

			// The first shot comes one cooldown (4 s) after reaching the spot, the fire clip plays and the hit lands
			// when the fire effect ends.
			Assert.Equal(3, Yeti.Instance.hitPointProperties.hitPoint);
			game.Until(() => first.Child.animation.IsPlaying("Fire01") || first.Child.animation.IsPlaying("Fire02"), 4.5f);
			Assert.Equal(3, Yeti.Instance.hitPointProperties.hitPoint);
			game.Until(() => Yeti.Instance.hitPointProperties.hitPoint == 2, 1.5f);
			Assert.Equal(2, Hearts());
			Assert.Contains("[play] life 2/3", game.Host.Screen());
		}
	}

	[Fact]
	public void ClimbersTakeThePathToTheSpotTheyBookedAndClimbOnTheYeti()
	{
		using (TestGame game = Play(true, 3))
		{
			ShootUntil(game, () => Enemies().Any(e => e.characterType == Character.ECharacterType.E_CHAR_TYPE_CLIMBER), 30f);
			game.Until(() => Enemies().Any(e => e.controller.GetController<CharacterControllerWalking>().getCurrentValbezoPath().name.Contains("Up")), 15f);
			foreach (Character climber in Enemies())
			{
				string path = climber.controller.GetController<CharacterControllerWalking>().getCurrentValbezoPath().name;
				if (path.EndsWith("Up"))
				{
					Assert.Equal(path == "Path_LeftUp" ? "Zone_ClimbLeft" : "Zone_ClimbRight", climber.shootProperties.shootZoneDestination.name);
				}
			}
			game.Until(() => ScoreManager.Instance.NbClimbedThisMission == 1, 20f);
			Assert.True(Yeti.Instance.GetComponent<Animation>().IsPlaying("Flag"));
			game.Until(() => Yeti.Instance.hitPointProperties.hitPoint == 2, 3f);
			Assert.Equal(2, Hearts());

			// The routes from the centre path to the left climbing spot: the centre path, then the left climb.
			ValbezoPath center = Scene.FindActive("Path_Center").GetComponent<ValbezoPath>();
			int climbLeft = Scene.FindActive("Zone_ClimbLeft").GetComponent<DestinationZone>().m_DijsktraId;
			Assert.Equal(new[] { "Path_Center", "Path_LeftUp" }, center.GetPathAccessibility(climbLeft, false).Select(p => p.name));
		}
	}

	[Fact]
	public void TheYetiIdlesWithASingleIdleBesideIdle01AndHidesTheShortTriangleWhenItEnds()
	{
		using (TestGame game = new TestGame())
		{
			YetiAnimator animator = Yeti.Instance.GetComponent<YetiAnimator>();
			Animation clips = Yeti.Instance.GetComponent<Animation>();
			animator.PlaySpecificAnimation(YetiAnimator.EYetiAnimation.TRIANGLE_SHORT);
			game.Host.Wait(0.5f);
			Assert.NotNull(Scene.FindActive("Yeti/Triangle"));
			game.Until(() => clips.IsPlaying("Idle01"), 3f);
			game.Host.Wait(0.5f);
			Assert.Null(Scene.FindActive("Yeti/Triangle"));

			// Idle01 and Idle02 only: after Idle02 and three Idle01 in a row, Idle02 comes back.
			((System.Collections.IList)PlayLevel.Field(animator, "_idleAnimationInfo")).RemoveAt(2);
			int idle02 = 0;
			for (float t = 0f; t < 60f; t += GameHost.FrameTime)
			{
				bool playing = clips.IsPlaying("Idle02");
				game.Host.Wait(GameHost.FrameTime);
				if (!playing && clips.IsPlaying("Idle02"))
				{
					idle02++;
				}
			}
			Assert.True(idle02 >= 3);
		}
	}

	[Fact]
	public void ATapThrowsASnowballThatKillsScoresAndCountsTheKill()
	{
		using (TestGame game = Play(false))
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "playerNumberOfMissionSetsAcomplished", 2);
			game.Until(() => Enemies().Count > 0 && OnScreen(Enemies()[0]).y > 10f, 5f);
			Character climber = Enemies()[0];
			TapOn(game, climber);
			Assert.Equal(4, Shells());
			game.Until(() => !climber.IsAlive, 2f);
			Assert.Equal(30, ScoreManager.Instance.NbPoints);
			Assert.Contains("Label_Points: 30", game.Host.Screen());
			game.Until(() => ScoreManager.Instance.NbKilledThisMission == 1, 2f);
			Assert.Equal(1, Stored("totalE_CHAR_TYPE_CLIMBERKilled"));
			game.Until(() => Shells() == 5, 1.5f);

			// A second shell on the same target while the first is on its way: one death, paid once.
			game.Until(() => Enemies().Any(e => e.IsAlive && OnScreen(e).y > 10f), 5f);
			Character second = Enemies().First(e => e.IsAlive);
			TapOn(game, second);
			TapOn(game, second);
			game.Until(() => ScoreManager.Instance.NbKilledThisMission == 2, 3f);
			Assert.Equal(60, ScoreManager.Instance.NbPoints);
		}
	}

	[Fact]
	public void TheMagazineRefusesShotsWhileCoolingOrEmptyAndReloadsAShellPerPeriod()
	{
		using (TestGame game = Play(false))
		{
			game.Host.Tap(640f, 300f);
			game.Host.Tap(640f, 300f);
			Assert.Equal(4, Shells());
			for (int i = 0; i < 4; i++)
			{
				game.Host.Wait(0.2f);
				game.Host.Tap(640f, 300f);
			}
			Assert.Equal(0, Shells());
			game.Host.Wait(0.2f);
			game.Host.Tap(640f, 300f);
			Assert.Equal(0, Shells());
			game.Host.Wait(0.9f);
			Assert.Equal(1, Shells());
			game.Host.Wait(5f);
			Assert.Equal(5, Shells());

			// Only a tap throws: a drag and a long hold leave the magazine full.
			game.Host.Swipe(400f, 300f, 900f, 300f);
			game.Host.Hold(640f, 300f, 1f);
			Assert.Equal(5, Shells());

			// A reload asked of the full magazine adds nothing.
			((SimpleMagazineController)AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_SNOWBALL).Magazine).Reload();
			game.Host.Wait(3f);
			Assert.Equal(5, Shells());
		}
	}

	[Fact]
	public void PauseFreezesPlayUntilResumeAndGoingToTheBackgroundPausesTooWithTheMusic()
	{
		using (TestGame game = Play(true, 3))
		{
			game.Until(() => Enemies().Count > 0, 5f);
			Character gunner = Enemies()[0];
			Assert.True(game.Host.Click("Button_Pause"));
			game.Host.Wait(0.6f);
			Assert.True(InGameScene.Paused);
			Assert.Contains("[panel] Panel_Pause", game.Host.Screen());
			Assert.DoesNotContain("Panel_InGame", game.Host.Screen());
			Vector3 position = gunner.transform.position;
			game.Host.Tap(640f, 300f);
			game.Host.Wait(2f);
			Assert.Equal(position, gunner.transform.position);
			Assert.Equal(5, Shells());

			Assert.True(game.Host.Click("Panel_Pause/Button_Resume"));
			game.Host.Wait(0.6f);
			Assert.False(InGameScene.Paused);
			Assert.Contains("[panel] Panel_InGame", game.Host.Screen());
			game.Host.Wait(0.5f);
			Assert.NotEqual(position, gunner.transform.position);

			// In the background the game pauses and the music stops; back, the music goes on where it was.
			AudioSource music = MusicManager.Instance.GetComponent<AudioSource>();
			Assert.True(music.isPlaying);
			game.Host.Execute("background on");
			Assert.True(InGameScene.Paused);
			Assert.False(music.isPlaying);
			float time = music.time;
			game.Host.Execute("background off");
			Assert.True(music.isPlaying);
			Assert.Equal(time, music.time);
			game.Host.Wait(0.6f);
			Assert.Contains("[panel] Panel_Pause", game.Host.Screen());
		}
	}

	[Fact]
	public void LosingOpensTheContinueScreenAndGivingUpEndsAndSavesTheMission()
	{
		using (TestGame game = Play(true))
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "playerNumberOfMissionSetsAcomplished", 9);
			int coins = Shop.Instance.CurrentMoney;
			game.Until(() => Enemies().Any(Is<CharacterControllerShooting>), 15f);
			TapOn(game, Enemies().First(Is<CharacterControllerShooting>));
			game.Until(() => !Yeti.Instance.IsAlive, 15f);
			game.Host.Wait(0.5f);
			Assert.Contains("[panel] Panel_Continue", game.Host.Screen());
			Assert.Contains("Label_NbContinuesNeed: 1 needed to continue", game.Host.Screen());
			Assert.True(Enemies().Where(e => e.IsAlive).All(Is<CharacterControllerEndGame>));
			Assert.True(WaveManager.Instance.WaitingForRescueTeam);
			Assert.DoesNotContain("[ScoreManager] EndMission()", game.Log);

			Assert.True(game.Host.Click("Panel_Continue/Button_Surrender"));
			game.Host.Wait(1f);
			Assert.Contains("[panel] Panel_Score", game.Host.Screen());
			Assert.True(MenuYeti.Instance.InMenu);
			Assert.Equal(1, game.Count("[ScoreManager] EndMission()"));
			Assert.Equal(200, ScoreManager.Instance.NbPoints);
			Assert.Equal(200, Stored("E_MISSION_EASYHighScore"));
			Assert.Equal(1, Stored("numberOfGamesPlayed"));
			Assert.Equal(coins + 1, Shop.Instance.CurrentMoney);
			Assert.Equal(Mathf.FloorToInt(ScoreManager.Instance.MissionTime), ScoreManager.Instance.NbXpEarned);
			Assert.True(ScoreManager.Instance.NbXpEarned > 0);
			int gunnersKilled;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.ePlayer, "stats_statsKilled20Gunners", out gunnersKilled));
			Assert.Equal(1, gunnersKilled);
			Assert.Contains("E_MISSION_EASYHighScore", System.IO.File.ReadAllText(System.IO.Path.Combine(game.Options.SaveFolder, "save.json")));
		}
	}

	[Fact]
	public void KillingEveryWaveOfTheEasyLevelWinsAndSavesTheVictory()
	{
		using (TestGame game = Play(false))
		{
			// The first wave sends its two climbers two seconds apart; the next waits until the field is empty.
			game.Until(() => Enemies().Count == 1, 1f);
			game.Host.Wait(2f);
			Assert.Equal(2, Enemies().Count);
			TapOn(game, Enemies()[0]);
			game.Host.Wait(3f);
			Assert.Single(Enemies());
			Assert.Equal(0, game.Count("[WaveManager] Unregistering from previous wave"));
			ShootUntil(game, () => ScoreManager.Instance.NbKilledThisMission == 2, 10f);
			game.Until(() => Enemies().Count > 0, 1f);
			Assert.Equal(1, game.Count("[WaveManager] Unregistering from previous wave"));

			// Then the pattern's second wave (3 climbers), the two tutorial waves (2 each) and the power-up wave (2):
			// killing the first climber of the last wave while the other is still alive does not win yet.
			ShootUntil(game, () => ScoreManager.Instance.NbKilledThisMission == 10, 60f);
			Assert.False(WaveManager.Instance.MissionIsFinished);
			ShootUntil(game, () => WaveManager.Instance.MissionIsFinished, 20f);
			Assert.Equal(11, ScoreManager.Instance.NbKilledThisMission);
			Assert.Equal(110, ScoreManager.Instance.NbPoints);
			Assert.NotNull(Scene.FindActive("VictoryFlag/Flag"));
			bool won;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "E_MISSION_EASY", out won) && won);
			Assert.Equal(110, Stored("E_MISSION_EASYHighScore"));
			Assert.Equal(0, ScoreManager.Instance.NbXpEarned);
			Assert.Equal(1, game.Count("[ScoreManager] EndMission()"));
			game.Host.Wait(1f);
			Assert.DoesNotContain("Panel_Continue", game.Host.Screen());
		}
	}

	[Fact]
	public void AStatIncrementReachesEachPooledSoldierOnceAndAKilledOneGoesBackToItsPoolHealed()
	{
		using (TestGame game = Play(true, 3))
		{
			Character[] pooled = WaveManager.Instance.GetComponentsInChildren<Character>(true);
			Assert.Equal(18, pooled.Length);
			foreach (Character soldier in pooled)
			{
				// Gunners have the mission's speed override (6), the others their own (8); the first wave adds 0.5.
				float speed = soldier.characterType == Character.ECharacterType.E_CHAR_TYPE_GUNNER ? 6.5f : 8.5f;
				Assert.Equal(speed, soldier.speedProperties.BaseSpeed);
			}
			game.Until(() => Enemies().Any(Is<CharacterControllerShooting>), 15f);
			Character gunner = Enemies().First(Is<CharacterControllerShooting>);
			TapOn(game, gunner);
			game.Until(() => !gunner.gameObject.activeSelf, 3f);
			Assert.Equal(gunner.hitPointProperties.maxHitPoint, gunner.hitPointProperties.hitPoint);
			Assert.Single(Enemies());
		}
	}

	[Fact]
	public void ABigWaveBannerIsGoneWhenTheNextGameStarts()
	{
		using (TestGame game = Play(true, 3))
		{
			game.Until(() => Enemies().Count > 0, 3f);
			Assert.Contains("Label_BigWave: Big wave: gunners!", game.Host.Screen());
			BackToMenu(game);
			Assert.True(game.Host.Click("Button_Play"));
			game.Until(() => MenuYeti.Instance.InGame, 10f);
			game.Host.Wait(0.5f);
			Assert.DoesNotContain("Label_BigWave", game.Host.Screen());
			game.Until(() => Enemies().Count > 0, 5f);
			Assert.DoesNotContain("previous one has not yet been destroyed", game.Log);
		}
	}

	[Fact]
	public void TheTeleporterAchievementWaitsForThirtyTeleportersKilledBeforeTheyTeleport()
	{
		using (TestGame game = new TestGame())
		{
			TutoTests.AllTutorialsDone();
			Shop.Instance.GetGameItem("Mission1Set1").Give(1);
			MissionVariables.Instance.nextMission = WaveManager.EMission.E_MISSION_HARD;
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "TeleporterHasEnterAchievement7", 27);
			Assert.True(game.Host.Click("Button_Play"));
			string unlocked = "[UserGameCenter] Achievement unlocked: " + (int)EAchievementsYeti.E_ACHIEVEMENT_07;
			game.Until(() => WaveManager.Instance != null && WaveManager.Instance.SceneIsReady, 15f);
			ShootUntil(game, () => Stored("TeleporterHasEnterAchievement7") == 29, 15f);
			Assert.Equal(0, game.Count(unlocked));
			ShootUntil(game, () => Stored("TeleporterHasEnterAchievement7") == 30, 15f);
			Assert.Equal(1, game.Count(unlocked));
		}
	}
}
