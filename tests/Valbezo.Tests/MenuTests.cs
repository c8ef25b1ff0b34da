// The main menu and its screens run from the start: first show and return, sign-in, options, help, credits, quit,
// profile, achievements, leaderboards, Facebook, more games, rating and the generic popups.
using System.Linq;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

public class MenuTests
{
	private const string GooglePlayConfig = "{\"variables\": {}, \"plugins\": [\"com.valbezo.googleplaygameservice\"]}";

	private static bool Active(string name)
	{
		return Scene.FindActive(name) != null;
	}

	private static T Get<T>(string name) where T : Component
	{
		return Scene.FindActive(name).GetComponent<T>();
	}

	// Clicks each named object in turn, letting the panel switches and slides end.
	private static void Click(TestGame game, params string[] names)
	{
		foreach (string name in names)
		{
			Assert.True(game.Host.Click(name), name);
			// The name is the assertion message, so a failed click reports which object was not
			// found. The 0.6 s wait is longer than a whole panel switch, which the switch test
			// shows is over within 0.4 s, so the next click lands on the new panel.
			game.Host.Wait(0.6f);
		}
	}

	private static void Back(TestGame game)
	{
		// Escape acts as the back key. The tests use it to cancel a confirm popup or to close
		// whatever popup is on top.
		Engine.PressKey(KeyCode.Escape);
		game.Host.Wait(0.6f);
	}

	// The labels of a list's shown rows, row by row.
	private static string[][] Rows(string grid)
	{
		// Only rows that are active themselves are kept, so hidden rows such as the leaderboard's
		// loading row are left out. GetComponentsInChildren without includeInactive also skips
		// labels under inactive children, so each array holds the visible labels in hierarchy
		// order, for example {"1", "Player", "1500"} for a leaderboard row.
		Transform rows = Scene.FindActive(grid).transform;
		return Enumerable.Range(0, rows.childCount).Select(i => rows.GetChild(i)).Where(row => row.gameObject.activeSelf)
			.Select(row => row.GetComponentsInChildren<UILabel>().Select(l => l.text).ToArray()).ToArray();
	}

	private static string Text(string key)
	{
		// Looks up the localised text for a key, so the asserts match whatever strings the
		// localisation manager holds rather than fixed wording.
		return ValbezoLocManager.GetLocalisation(key);
	}

	// Re-enters the main menu (as coming back from options), which refreshes its buttons.
	private static void ReturnToMenu(TestGame game)
	{
		// Leaving options makes the main menu show again. That reruns its show-time work (the
		// daily gift check, a deferred rater, the button visibility), and the gift counts in the
		// tests below depend on it.
		Click(game, "Button_Options", "Panel_Options/Button_Back");
	}

	private static void OpenProfile(TestGame game)
	{
		// Owning the tutorial item is what unlocks the profile button. The quit and relaunch then
		// start a fresh menu that reads this from the start, before the profile is opened.
		Shop.Instance.GetGameItem("Mission1Set1").Give(1);
		game.Host.Quit();
		game.Launch();
		Click(game, "Button_Profil");
	}

	[Fact]
	public void FirstMenuShowGivesTheStartItemsAndHidesTheButtonsUntilTheTutorialIsDone()
	{
		using (TestGame game = new TestGame())
		{
			// On a fresh save, the first menu show gives the start coins.
			Assert.Equal(40, Shop.Instance.CurrentMoney);
			foreach (string item in new[] { "FrenzyLevel1", "MultiplierLevel1", "TreasureLevel1", "TreasureLevel2" })
				Assert.True(Shop.Instance.GetGameItem(item).IsOwned, item);
			Assert.False(Shop.Instance.GetGameItem("TreasureLevel3").IsOwned);
			foreach (string button in new[] { "Button_Shop", "Button_Promo", "Button_Missions", "Button_Profil" })
				Assert.False(Active(button), button);
			// Before the tutorial, Play, Leave and StopAds are the buttons left visible.
			Assert.True(Active("Button_Play") && Active("Button_Leave") && Active("Button_StopAds"));
			Assert.Contains("Label_HighScore: 0", game.Host.Screen());
			Assert.Equal(1, game.Count("[MainMenuYetiScreen] Callback ShowSplashInterstitial."));
			Assert.Equal(1, game.Count("[MainMenuYetiScreen] Show daily gift."));
			// Interstitials stay off until the tutorial item is owned. After the relaunch below,
			// the same flag reads true.
			Assert.False(InterstitialManager.ActivateInterstitials);

			// The 40 coins are given on the first start only; the tutorial item shows the buttons.
			Shop.Instance.GetGameItem("Dollars").SetOwnedCount(75);
			Shop.Instance.GetGameItem("Mission1Set1").Give(1);
			// The easy mission's stored high score is what Label_HighScore shows after the
			// relaunch.
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "E_MISSION_EASYHighScore", 1234);
			// Back on the main menu in the same launch, the hidden buttons show.
			Click(game, "Button_Options", "Panel_Options/Button_Back");
			game.Host.Wait(1f);
			Assert.True(Active("Button_Shop") && Active("Button_Profil"));
			game.Host.Quit();
			game.Launch();
			// Not given again; the day's gift (day 1: 200 coins) is given now that the tutorial is done.
			Assert.Equal(275, Shop.Instance.CurrentMoney);
			foreach (string button in new[] { "Button_Shop", "Button_Promo", "Button_Missions", "Button_Profil" })
				Assert.True(Active(button), button);
			Assert.Contains("Label_HighScore: 1234", game.Host.Screen());
			Assert.True(InterstitialManager.ActivateInterstitials);
			// Any exception logged during the run fails the test. Most tests below end with the
			// same check.
			Assert.DoesNotContain("Exception", game.Log);
		}
	}

	[Fact]
	public void AGooglePlayFirstStartAsksToSignInBeforeTheGiftAndPlayWaitsForIt()
	{
		using (TestGame game = new TestGame(GooglePlayConfig))
		{
			// With the plugin, a confirm popup asking to sign in is up on the first start, before
			// the gift.
			string screen = game.Host.Screen();
			Assert.Contains("[popup] Popup_Confirm(Clone)", screen);
			Assert.Contains("Label_Title: " + Text("GoogleGameServices_PopupTitle"), screen);
			Assert.Equal(0, game.Count("[MainMenuYetiScreen] Show daily gift."));
			// With the plugin, a sign-in button is shown and Leave is hidden.
			Assert.False(Active("Button_Leave"));
			Assert.True(Active("Button_GoogleSignIn"));

			// Clicked directly, with no wait, Play is refused while the gift has not been checked.
			// Only a log line comes of it.
			game.Host.Click("Button_Play");
			Assert.Contains("Has not yet shown daily gift or a popup is being displayed!", game.Log);

			// Yes signs in; the gift check runs once the popup has gone; the buttons follow the signed-in state.
			UserGameCenter.Instance.SignInSucceeds = true;
			Click(game, "Button_Yes");
			Assert.Contains("[UserGameCenter] Signed in", game.Log);
			Assert.Equal(1, game.Count("[MainMenuYetiScreen] Show daily gift."));
			// Once signed in, the sign-in button hides and the achievements and leaderboards
			// buttons open the platform screens.
			Assert.False(Active("Button_GoogleSignIn"));
			Click(game, "Button_GoogleAchievements", "Button_GoogleLeaderboards");
			Assert.Contains("[UserGameCenter] ShowAchievementsUI", game.Log);
			Assert.Contains("[UserGameCenter] ShowLeaderboardsUI", game.Log);

			// Now Play starts: the menu goes and one loading background of five shows.
			game.Host.Click("Button_Play");
			// The count stays at 1 because this second Play passes the check.
			Assert.Equal(1, game.Count("Has not yet shown daily gift"));
			Assert.False(Active("Panel_MainMenu"));
			Assert.True(Active("Panel_Loading"));
			// Exactly one of Background1 to Background5 is active.
			Assert.Single(Enumerable.Range(1, 5), i => Active("Panel_Loading/Background" + i));

			// The next start asks no more; signed out again, the sign-in button is back.
			game.Host.Quit();
			game.Launch();
			// The log spans launches, so a count still at 1 shows the sign-in prompt came only on
			// the first start.
			Assert.Equal(1, game.Count("Showing popup Popup_Confirm(Clone)"));
			// The signed-in state is not kept across the relaunch, so the sign-in button returns
			// and the other two hide.
			Assert.True(Active("Button_GoogleSignIn"));
			Assert.False(Active("Button_GoogleAchievements") || Active("Button_GoogleLeaderboards"));
			Assert.DoesNotContain("Exception", game.Log);
		}
	}

	[Fact]
	public void BackInTheMenuADeferredRateRequestOpensTheRaterOnceTheInterstitialIsTriedAndTheGiftIsCheckedAgain()
	{
		using (TestGame game = new TestGame())
		{
			// As the level-up popup leaves it before going to the shop.
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "ShouldLaunchRaterInMenu", "FirstRateThisApp");
			InterstitialManager.Instance.ShouldTryToLaunchInMenu = true;
			ReturnToMenu(game);
			// Showing the menu clears the interstitial request.
			Assert.False(InterstitialManager.Instance.ShouldTryToLaunchInMenu);
			Assert.Contains("[popup] Popup_RateThisApp", game.Host.Screen());
			// The count is 2: once for the first show and once for the return from options. The
			// gift check runs on every menu show.
			Assert.Equal(2, game.Count("[MainMenuYetiScreen] Show daily gift."));
			bool asked;
			// The flag named by ShouldLaunchRaterInMenu is set to true once the popup is shown.
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "FirstRateThisApp", out asked) && asked);

			Click(game, "Popup_RateThisApp/Button_Yes");
			Assert.False(Active("Popup_RateThisApp"));
			Assert.Contains("[RateThisApp] Launch", game.Log);
			bool accepted;
			// Yes launches the rater and stores the acceptance.
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "AcceptedRateThisApp", out accepted) && accepted);

			ReturnToMenu(game);
			// The deferred request is not repeated, so the popup has still been shown only once.
			Assert.Equal(1, game.Count("Showing popup Popup_RateThisApp"));
			Assert.Equal(3, game.Count("[MainMenuYetiScreen] Show daily gift."));
		}
	}

	[Fact]
	public void OptionsSetTheVolumesHudSideAndNotificationsAndKeepThem()
	{
		using (TestGame game = new TestGame())
		{
			// A 30 s clip keeps a live source playing, so muting can be checked on a sound that is
			// already running.
			AudioSource playing = AudioManager.Instance.PlaySoundAtPos(new AudioClip { length = 30f }, Vector3.zero);
			AudioSource music = Object.FindObjectOfType<MusicManager>().GetComponent<AudioSource>();
			Click(game, "Button_Options");
			UISlider sound = Get<UISlider>("Slider_Sound");
			UISlider musicSlider = Get<UISlider>("Slider_Music");
			// Both sliders start at 0.5 on a fresh save.
			Assert.Equal(0.5f, sound.sliderValue);
			Assert.Equal(0.5f, musicSlider.sliderValue);
			Assert.Contains("Label_HudControl: " + Text("OptionsMenu_InterfacePosition_Left"), game.Host.Screen());

			// Mute silences the sounds already playing; unmute goes back to half volume.
			Click(game, "Button_SoundOff");
			Assert.Equal(0f, playing.volume);
			// Mute also sets NGUI's global sound volume to 0, not just the live source.
			Assert.Equal(0f, NGUITools.soundVolume);
			Assert.True(Get<UISprite>("Sprite_SoundOff").enabled);
			Click(game, "Button_SoundOff");
			// Unmute brings the live source back to 0.5, the volume before muting.
			Assert.Equal(0.5f, playing.volume);
			Assert.False(Get<UISprite>("Sprite_SoundOff").enabled);

			Click(game, "Button_MusicMinus");
			// One minus step takes 0.5 to 0.45. Two plus steps then give 0.55. Compared to 3
			// decimals because repeated float steps drift.
			Assert.Equal(0.45f, music.volume, 3);
			Click(game, "Button_MusicPlus", "Button_MusicPlus");
			Assert.Equal(0.55f, music.volume, 3);
			Click(game, "Button_MusicOff");
			Assert.Equal(0f, music.volume);
			Assert.True(Get<UISprite>("Sprite_MusicOff").enabled);

			// HudControl flips the interface side from left to right. The notifications button
			// turns notifications off and swaps which of the two buttons is shown.
			Click(game, "Button_HudControl", "Button_NotificationsOn");
			Assert.Contains("Label_HudControl: " + Text("OptionsMenu_InterfacePosition_Right"), game.Host.Screen());
			Assert.False(GoogleCloudMessaging.Instance.Registered);
			Assert.True(Active("Button_NotificationsOff") && !Active("Button_NotificationsOn"));
			// Each click turns the setting the other way and swaps the pair. Off then On registers
			// once, logging Register: True, then turns it off again, so Registered ends false.
			Click(game, "Button_NotificationsOff", "Button_NotificationsOn");
			Assert.False(GoogleCloudMessaging.Instance.Registered);
			Assert.Contains("[Push] Register: True", game.Log);
			// Support opens a mail link. Back then leaves options, which is when the settings are
			// written.
			Click(game, "Button_Support", "Panel_Options/Button_Back");
			Assert.Contains("[Application] OpenURL mailto:support@publisher.example", game.Log);

			// Saved on leaving: a new launch shows the same settings.
			game.Launch();
			// With notifications stored as off, start-up does not register.
			Assert.False(GoogleCloudMessaging.Instance.Registered);
			Click(game, "Button_Options");
			bool notifications;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, "AndroidNotification", out notifications));
			Assert.False(notifications);
			Assert.True(Active("Button_NotificationsOff"));
			// Music turned off is stored as volume 0, so the slider reloads at 0.
			Assert.Equal(0f, Get<UISlider>("Slider_Music").sliderValue);
			Assert.True(Get<UISprite>("Sprite_MusicOff").enabled);
			// Sound was muted and then unmuted, so it comes back at 0.5.
			Assert.Equal(0.5f, Get<UISlider>("Slider_Sound").sliderValue);
			Assert.Contains("Label_HudControl: " + Text("OptionsMenu_InterfacePosition_Right"), game.Host.Screen());
			Assert.DoesNotContain("Exception", game.Log);
		}
	}

	[Fact]
	public void HelpShowsTheHintsOfTheInputAndTheCreditsScrollAndLoop()
	{
		using (TestGame game = new TestGame())
		{
			Click(game, "Button_Options", "Button_Help");
			// Touch help is shown and mouse help hidden in this run.
			Assert.True(Active("Help_TOUCH"));
			Assert.False(Active("Help_MOUSE"));
			Click(game, "Panel_Help/Button_Back", "Button_Credits");
			// Credits replace options rather than opening over them.
			Assert.False(Active("Panel_Options"));
			Assert.Contains("Label: Thank you for playing", game.Host.Screen());
			Transform content = Scene.FindActive("Credits_Content").transform;
			float start = content.localPosition.y;
			game.Host.Wait(1f);
			// The credits rise 60 units in the first second (precision 0).
			Assert.Equal(60f, content.localPosition.y - start, 0);
			game.Host.Wait(22f);
			// After 23 s the content is above 700. Two seconds later it is below 0, so the scroll
			// wraps back to its start instead of stopping.
			Assert.True(content.localPosition.y > 700f);
			game.Host.Wait(2f);
			Assert.True(content.localPosition.y < 0f);
			Click(game, "Panel_Credits/Button_Back");
			// Back from credits returns to options, not to the main menu.
			Assert.True(Active("Panel_Options"));
			Click(game, "Panel_Options/Button_Back");
			Assert.True(Active("Panel_MainMenu"));
			Assert.DoesNotContain("Exception", game.Log);
		}
	}

	[Fact]
	public void QuitAsksFirstAndTheBackKeyCancels()
	{
		using (TestGame game = new TestGame())
		{
			Click(game, "Button_Leave");
			Assert.Contains("Label_Desc: " + Text("ExitGame_PopupDesc"), game.Host.Screen());
			// The back key closes the exit confirm without quitting.
			Back(game);
			Assert.False(Active("Popup_ConfirmExitGame"));
			Assert.False(game.Host.HasQuit);
			Click(game, "Button_Leave", "Popup_ConfirmExitGame/Button_Yes");
			Assert.True(game.Host.HasQuit);
			Assert.Contains("[Application] Quit", game.Log);
		}
	}

	[Fact]
	public void TheProfileShowsTheStoredStatisticsAndSwitchesTabs()
	{
		using (TestGame game = new TestGame())
		{
			// The keys the stats tab reads. Each value is distinct, so its row can be told apart
			// below.
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "E_MISSION_EASYHighScore", 999);
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "BestTime", 125.7f);
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "NumberGamedPlayed", 12);
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "TotalEnemiesKilled", 345);
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "NumberClimbersKilledMax", 7);
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "MissionsAchieved", 4);
			UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "CollectionsFinish", 2);
			OpenProfile(game);
			// The profile opens on the collections tab and hides the main menu.
			Assert.True(Active("Panel_Collections"));
			Assert.False(Active("Panel_MainMenu"));
			// One row per collection.
			Assert.Equal(CollectionManager.Collections.Length, Rows("Scroll_Collections/Grid").Length);

			Click(game, "Button_Stats");
			Assert.False(Active("Panel_Collections"));
			string[][] rows = Rows("Scroll_Stats/Grid");
			// The first column holds the localised names, in StaticGameData.Statistiques order.
			Assert.Equal(StaticGameData.Statistiques.Select(Text), rows.Select(r => r[0]));
			// Values follow the keys set above. 125.7 s shows as 2'05: 2 minutes and 5 seconds,
			// with the fraction dropped.
			Assert.Equal(new[] { "999", "2'05", "12", "345", "7", "4", "2" }, rows.Take(7).Select(r => r[1]));
			// The eighth row ends with " / 40".
			Assert.EndsWith(" / 40", rows[7][1]);

			Click(game, "Button_Collection", "Button_Stats", "Panel_Profil/Button_Back");
			Assert.True(Active("Panel_MainMenu"));
			Assert.False(Active("Panel_Profil"));
			// The count is 3: the first launch, the relaunch inside OpenProfile, and this return
			// from the profile, since the log spans launches.
			Assert.Equal(3, game.Count("[MainMenuYetiScreen] Show daily gift."));
			// Opened again, the profile starts on the collection tab and the statistics are not doubled.
			Click(game, "Button_Profil", "Button_Stats");
			// The stats are refilled rather than appended to, so the row count matches the first
			// opening.
			Assert.Equal(rows.Length, Rows("Scroll_Stats/Grid").Length);
			Assert.DoesNotContain("Exception", game.Log);
		}
	}

	[Fact]
	public void EachAchievementRowShowsItsOwnAchievementAndAndroidOpensTheSystemList()
	{
		using (TestGame game = new TestGame())
		{
			OpenProfile(game);
			// On the default platform, Achievements opens the platform's own screen.
			Click(game, "Button_Stats", "Button_Achievements");
			Assert.Contains("[UserGameCenter] ShowAchievementsUI", game.Log);

			// Without a platform list the game shows its own.
			game.Options.Platform = RuntimePlatform.WindowsPlayer;
			game.Launch();
			// Unlocks the first and twelfth achievements only.
			UserGameCenter.Instance.UnlockAchievements((int)EAchievementsYeti.E_ACHIEVEMENT_01);
			UserGameCenter.Instance.UnlockAchievements((int)EAchievementsYeti.E_ACHIEVEMENT_12);
			Click(game, "Button_Profil", "Button_Stats", "Button_Achievements");
			string[][] rows = Rows("Scroll_Achievements/Grid");
			// One row per achievement, 12 in all.
			Assert.Equal(12, rows.Length);
			// An unlocked row shows its After text and a locked one its Before text. The twelfth
			// uses the key with "012".
			Assert.Equal(new[] { Text("AchievementMenu_Title1"), Text("Achievement_01_Title_After_Desc") }, rows[0]);
			Assert.Equal(new[] { Text("AchievementMenu_Title2"), Text("Achievement_02_Title_Before_Desc") }, rows[1]);
			Assert.Equal(Text("Achievement_012_Title_After_Desc"), rows[11][1]);
			// Only check sprites on active rows are counted. Enabled checks match the two unlocked
			// achievements.
			UISprite[] checks = Object.FindObjectsOfType<UISprite>().Where(s => s.name == "Sprite_Check" && s.gameObject.activeInHierarchy).ToArray();
			Assert.Equal(2, checks.Count(s => s.enabled));
			Click(game, "Panel_Achievements/Button_Back");
			// Back from achievements returns to the stats tab.
			Assert.True(Active("Panel_Stats"));
			Assert.False(Active("Panel_Achievements"));
			Assert.DoesNotContain("Exception", game.Log);
		}
	}

	[Fact]
	public void TheLeaderboardReadsPagesUntilOneIsEmpty()
	{
		using (TestGame game = new TestGame())
		{
			// Set before OpenProfile's relaunch, so the game shows its own leaderboard.
			game.Options.Platform = RuntimePlatform.WindowsPlayer;
			OpenProfile(game);
			// Submits 1500 to the survival board with no callback.
			UserGameCenter.Instance.SubmitRanking((uint)ELeaderboardsYeti.E_LEADERBOARD_SURVIVAL, 1500, null);
			Click(game, "Button_Stats", "Button_Leaderboards");
			Assert.Contains("Label_Title: " + Text("ProfileMenu_Title"), game.Host.Screen());
			// The one row holds the rank, the player name and the score.
			Assert.Equal(new[] { "1", "Player", "1500" }, Rows("Scroll_Leaderboards/Grid").Single());
			// Two page loads: the first returns the entry, the second is empty and ends the
			// paging.
			Assert.Equal(2, game.Count("[LeaderboardsScreen] Tried to load page"));
			// The loading row is hidden, once pushed aside, after the empty second page.
			Transform loading = Scene.FindActive("Scroll_Leaderboards/Grid").transform.Find("loadingItem");
			Assert.False(loading.gameObject.activeSelf);
			Assert.Equal(-10000f, loading.localPosition.x);
			game.Host.Wait(1f);
			// Waiting brings no further loads.
			Assert.Equal(2, game.Count("[LeaderboardsScreen] Tried to load page"));
			Click(game, "Panel_Leaderboards/Button_Back");
			Assert.True(Active("Panel_Stats"));
			Assert.DoesNotContain("Exception", game.Log);
		}
	}

	[Fact]
	public void FacebookLikesPayEachPageOnceAndMoreGamesOpens()
	{
		using (TestGame game = new TestGame())
		{
			ReturnToMenu(game);
			Click(game, "Button_MoreGames");
			Assert.Contains("[GetMoreGames] DisplayGMG", game.Log);
			// More Games also records an analytics event.
			Assert.Contains(Analytics.instance.Events, e => e.Key == "socialMoreGamesClicked");

			Click(game, "Button_Facebook", "Button_Connect");
			// With no reachable service, the login fails and the label stays Connect.
			Assert.Contains("[Facebook] Login: service not reachable", game.Log);
			Assert.Contains("Label_Connect: " + Text("FacebookMenu_Connect"), game.Host.Screen());

			// A session (the host's) that likes the partner page, seen when the app comes back from the browser.
			Facebook.Instance.SessionValid = true;
			Facebook.Instance.LikedPages.Add("PARTNER_FACEBOOK_PAGE_ID");
			// A resume with pause false is what makes the panel check the session and the liked
			// pages.
			Engine.ApplicationPause(false);
			// Worked through: 40 start coins plus 100 for the partner page gives 140, and that
			// page's box hides.
			Assert.Equal(140, Shop.Instance.CurrentMoney);
			Assert.False(Active("FreeCoins_AMA"));
			Assert.Contains("Label_Connect: " + Text("FacebookMenu_Connected"), game.Host.Screen());
			Click(game, "FreeCoins_Valbezo/Button_Like");
			// Like opens the page in the browser. Liking only happens outside the game, so the
			// page is added by hand here.
			Assert.Contains("OpenURL https://www.facebook.com/MAKER_FACEBOOK_PAGE_ID", game.Log);
			Facebook.Instance.LikedPages.Add("MAKER_FACEBOOK_PAGE_ID");
			Engine.ApplicationPause(false);
			// Two resumes pay once: 140 + 100 = 240, not 340.
			Engine.ApplicationPause(false);
			Assert.Equal(240, Shop.Instance.CurrentMoney);

			// Disconnecting asks first; the boxes come back but the coins are not given again.
			Click(game, "Button_Connect", "Popup_Confirm(Clone)/Button_Yes");
			Assert.False(Facebook.Instance.SessionValid);
			Assert.True(Active("FreeCoins_AMA") && Active("FreeCoins_Valbezo"));
			Facebook.Instance.SessionValid = true;
			Engine.ApplicationPause(false);
			// Reconnected, the balance is still 240: pages already paid are not paid again.
			Assert.Equal(240, Shop.Instance.CurrentMoney);
			Click(game, "Panel_Facebook/Button_Back");
			Assert.True(Active("Panel_MainMenu"));
			// Reopened after the session ended elsewhere, the panel refreshes its connect button.
			Facebook.Instance.SessionValid = false;
			Click(game, "Button_Facebook");
			Assert.Contains("Label_Connect: " + Text("FacebookMenu_Connect"), game.Host.Screen());
			Assert.DoesNotContain("Exception", game.Log);
		}
	}

	[Fact]
	public void ASwitchShowsTheNewPanelHalfWayHidesTheOldAtTheEndAndKeepsSlidersOutOfTheStore()
	{
		using (TestGame game = new TestGame())
		{
			// Clicked directly, with no wait, so the switch can be seen halfway through.
			game.Host.Click("Button_Options");
			Assert.True(Active("Panel_MainMenu") && !Active("Panel_Options"));
			game.Host.Wait(0.2f);
			// By 0.2 s both panels are shown and a switch is in progress.
			Assert.True(Active("Panel_MainMenu") && Active("Panel_Options"));
			Assert.True(NavigationManager.IsSwitching);
			// The options reload the stored volumes at the switch's middle; a change made while switching is not stored.
			Get<UISlider>("Slider_Sound").sliderValue = 0.9f;
			float stored;
			// Nothing is written for it: a fresh save has no SoundVolume key.
			Assert.False(UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, "SoundVolume", out stored));
			game.Host.Wait(0.2f);
			Assert.False(Active("Panel_MainMenu"));
			Assert.False(NavigationManager.IsSwitching);
			// At the end of the switch the slider shows the default 0.5 again, and the 0.9 is
			// gone.
			Assert.Equal(0.5f, Get<UISlider>("Slider_Sound").sliderValue);
		}
	}

	[Fact]
	public void TheCollectionPagerHasADotPerCollectionAndFollowsTheDrag()
	{
		using (TestGame game = new TestGame())
		{
			OpenProfile(game);
			UISprite[] dots = Scene.FindActive("Panel_Dots").GetComponentsInChildren<UISprite>();
			Assert.Equal(CollectionManager.Collections.Length, dots.Length);
			// The current collection's dot is scaled to 30, the others to 20.
			Assert.Equal(new[] { 30f, 20f }, dots.Take(2).Select(d => d.transform.localScale.x));
			// Moving the scroll 600 units to the left makes the second dot the current one.
			Scene.FindActive("Scroll_Collections").transform.localPosition -= new Vector3(600f, 0f, 0f);
			game.Host.Wait(0.1f);
			Assert.Equal(new[] { 20f, 30f, 20f }, dots.Take(3).Select(d => d.transform.localScale.x));
		}
	}

	[Fact]
	public void PopupsWaitTheirTurnUnlessOnTopAndAllFinishedIsRaisedOnceTheQueueIsEmpty()
	{
		using (TestGame game = new TestGame())
		{
			int finished = 0;
			// Counts how often the whole queue has emptied.
			NotificationsManager.AllPopupAreFinished += () => finished++;
			Transform anchor = Scene.Get<AnchorCenter>("AnchorCenter").transform;
			PopupConfirm confirm = Scene.Get<PopupConfirm>("PopupConfirmPrefab");
			// The extra arguments are the title and description keys.
			NotificationsManager.AskForPopup(Scene.Get<SimpleTextPopup>("SimpleTextPopupPrefab"), anchor, new object[] { "Tuto_Shop_Title", "Tuto_Shop_Desc" });
			// Queued behind the text popup.
			NotificationsManager.AskForPopup(Scene.Get<RateThisAppPopup>("RateThisAppPopup"));
			// For a confirm, the arguments are the title, the description, the target object and
			// the method called on yes. The final true shows it on top at once instead of queuing
			// it.
			NotificationsManager.AskForPopup(confirm, anchor, new object[] { "ExitGame_PopupTitle", "ExitGame_PopupDesc", "Panel_MainMenu", "ShowOptions" }, true);
			game.Host.Wait(0.1f);
			// The first queued popup and the on-top confirm are both up, while the rate popup
			// waits its turn.
			Assert.True(Active("Popup_SimpleText(Clone)") && Active("Popup_Confirm(Clone)"));
			Assert.False(Active("Popup_RateThisApp"));

			// The back key goes to the top popup: "no" for a confirm.
			Back(game);
			// No was chosen, so ShowOptions was not called and options stay closed. The text popup
			// is now on top.
			Assert.False(Active("Popup_Confirm(Clone)"));
			Assert.False(Active("Panel_Options"));
			Assert.Contains("Label_Desc: " + Text("Tuto_Shop_Desc"), game.Host.Screen());
			Click(game, "Button_OK");
			// Closing the text popup lets the next queued popup, the rater, show.
			Assert.True(Active("Popup_RateThisApp"));
			// The event is not raised while a popup is still queued or shown.
			Assert.Equal(0, finished);
			Back(game);
			// Closing the rater empties the queue, so the event fires once.
			Assert.Equal(1, finished);
			Assert.False(NotificationsManager.DisplayingPopup);

			// "Yes" calls the named method on the named object once the popup has gone.
			NotificationsManager.AskForPopup(confirm, anchor, new object[] { "ExitGame_PopupTitle", "ExitGame_PopupDesc", "Panel_MainMenu", "ShowOptions" });
			Click(game, "Popup_Confirm(Clone)/Button_Yes");
			Assert.True(Active("Panel_Options"));
			// The event is raised again when this popup closes.
			Assert.Equal(2, finished);
		}
	}

	[Fact]
	public void FloatingTextsShowOneAtATimeAndTheFloatingPopupGoesByItself()
	{
		using (TestGame game = new TestGame())
		{
			Transform anchor = Scene.Get<AnchorCenter>("AnchorCenter").transform;
			NotificationsManager.AskForFloatingText(Scene.Get<SkippableFloatingText>("FloatingTextPrefab"), anchor, "First");
			// The extra argument is the collectible's sprite name.
			NotificationsManager.AskForFloatingText(Scene.Get<CollectibleSkippableFloatingText>("CollectibleFloatingTextPrefab"), anchor, "Second", "Boxer_CollectionBlanc");
			game.Host.Wait(0.1f);
			Assert.Contains("Label_Text: First", game.Host.Screen());
			// The second text waits until the first has gone.
			Assert.DoesNotContain("Second", game.Host.Screen());
			game.Host.Wait(2f);
			// About 2 s later the first text has gone and the second is up with its sprite.
			Assert.Contains("Label_Text: Second", game.Host.Screen());
			Assert.Equal("Boxer_CollectionBlanc", Get<UISprite>("Sprite_Collectible").spriteName);
			game.Host.Wait(2f);
			// After 2 more seconds no floating text is left.
			Assert.DoesNotContain("Label_Text", game.Host.Screen());

			// The arguments are the text and the icon sprite name.
			NotificationsManager.AskForPopup(Scene.Get<SkippableFloatingPopup>("FloatingPopupPrefab"), anchor, new object[] { "Well done", "Y_Icon" });
			game.Host.Wait(2f);
			Assert.Contains("Label_Text: Well done", game.Host.Screen());
			Assert.Equal("Y_Icon", Get<UISprite>("Popup_Floating(Clone)/Sprite_Icon").spriteName);
			game.Host.Wait(1.5f);
			// It closes by itself within 3.5 s and frees the popup queue.
			Assert.False(NotificationsManager.DisplayingPopup);
			Assert.DoesNotContain("Well done", game.Host.Screen());

			// The back key closes it at once and the popups after it are not held up.
			NotificationsManager.AskForPopup(Scene.Get<SkippableFloatingPopup>("FloatingPopupPrefab"), anchor, new object[] { "Again", "Y_Icon" });
			game.Host.Wait(0.1f);
			// The back key closes the popup at once instead of waiting out its time.
			Back(game);
			Assert.False(NotificationsManager.DisplayingPopup);
			Assert.DoesNotContain("Again", game.Host.Screen());
		}
	}
}
