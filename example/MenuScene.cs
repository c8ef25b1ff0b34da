// The scene's part for the main menu and its screens (options, help, credits, profile, achievements, leaderboards,
// Facebook, loading screen), the generic popups and the audio managers (see Scene.Build).
using System.Collections.Generic;
using UnityEngine;
using Valbezo;

public static class MenuScene
{
	/// <summary>
	/// The GlobalMenu child that Build creates under root. Wire adds a GlobalMenuYetiScene to it
	/// only when an InGameYetiScreen has been registered; otherwise it stays an empty object.
	/// </summary>
	static GameObject _globalMenu;
	/// <summary>
	/// Set by BuildMainMenu. BuildOptions, BuildProfil, BuildFacebook and Wire all write fields
	/// into it, so BuildMainMenu has to run before any of them.
	/// </summary>
	static MainMenuYetiScreen _menu;
	/// <summary>
	/// Set by BuildLoading. Wire later hands it to the GlobalMenuYetiScene as its loading screen.
	/// </summary>
	static LoadingScreenYeti _loading;
	/// <summary>
	/// Set by BuildProfil. Wire gives it the collection item prefab, which another part registers
	/// under "CollectionItemPrefab".
	/// </summary>
	static CollectionItemYetiScreen _collections;

	/// <summary>
	/// Order matters here. BuildPopups registers the confirm and rate popups that BuildMainMenu
	/// reads back by key. BuildMainMenu sets _menu, which the later builders fill. The last line
	/// reads the exit popup that BuildPopups registered.
	/// </summary>
	public static void Build(GameObject root, GameObject ui)
	{
		// Transform.Find returns null when ui has no child named Camera, and the .gameObject
		// access then throws.
		GameObject camera = ui.transform.Find("Camera").gameObject;
		Scene.Register("MusicManager", BuildMusic(camera));
		GameObject anchor = Scene.Child(camera, "AnchorCenter");
		anchor.AddComponent<UIAnchor>();
		// The anchor is registered so that other parts can also place objects at the screen centre
		// where the rate and exit popups live.
		Scene.Register("AnchorCenter", anchor.AddComponent<AnchorCenter>());
		Scene.Register("AudioManager", BuildAudio(root));
		// The popups are built first because several screens are given these popups by key while
		// they are being built.
		BuildPopups(ui, anchor);

		UIPanel main = BuildMainMenu(ui);
		// Options, help and credits are all created before any is filled in. The builders link
		// them both ways: options points to help and credits, and each of those points back to
		// options.
		UIPanel options = UiKit.Panel(ui, "Panel_Options", false);
		UIPanel help = UiKit.Panel(ui, "Panel_Help", false);
		UIPanel credits = UiKit.Panel(ui, "Panel_Credits", false);
		BuildOptions(options, main, help, credits);
		BuildHelp(help, options);
		BuildCredits(credits, options);
		// BuildProfil and BuildFacebook both take the main menu panel, so their screens can return
		// to it.
		Scene.Register("Profil", BuildProfil(ui, main));
		Scene.Register("Facebook", BuildFacebook(ui, main));
		BuildLoading(ui);
		_globalMenu = Scene.Child(root, "GlobalMenu");
		GameObject strips = Scene.Child(ui, "BlackStrips");
		BlackStripController stripController = strips.AddComponent<BlackStripController>();
		Scene.Set(stripController, "_stripLeft", UiKit.Sprite(Scene.Child(strips, "AnchorLeft"), "Sprite_Strip", "Y_Black"));
		Scene.Set(stripController, "_stripRight", UiKit.Sprite(Scene.Child(strips, "AnchorRight"), "Sprite_Strip", "Y_Black"));
		// GetComponent expects a NavigationManager already on ui. The exit confirmation popup is
		// the scene popup that BuildPopups registered, not a prefab.
		Scene.Set(ui.GetComponent<NavigationManager>(), "_popupConfirmExitGame", Scene.Get<PopupConfirmExitGame>("PopupConfirmExitGame"));
	}

	// The other parts' objects the menu's fields point at (null until those parts register them).
	public static void Wire()
	{
		Scene.Set(_menu, "_shop", Scene.Get<UIPanel>("Shop"));
		Scene.Set(_menu, "_offersMenu", Scene.Get<UIPanel>("Offers"));
		Scene.Set(_menu, "_stopAds", Scene.Get<AbstractValbezoPopup>("StopAdsPopup"));
		Scene.Set(_menu, "_missions", Scene.Get<AbstractValbezoPopup>("MissionsPopup"));
		Scene.Set(_menu, "_dailyGift", Scene.Get<AbstractValbezoPopup>("DailyGiftPopup"));
		Scene.Set(_collections, "_collectionItemItemPrefab", Scene.Get<CollectionItem>("CollectionItemPrefab"));
		InGameYetiScreen inGame = Scene.Get<InGameYetiScreen>("InGameYetiScreen");
		if (inGame != null)
		{
			GlobalMenuYetiScene global = _globalMenu.AddComponent<GlobalMenuYetiScene>();
			Scene.Set(global, "_inGameYetiScreen", inGame);
			Scene.Set(global, "_loadingYetiScreen", _loading);
		}
	}

	/// <summary>
	/// UiKit.Button gets the target component's GameObject, so the handler is looked up by name on
	/// that object. For example, "LaunchGame" is found on the object that holds the
	/// MainMenuYetiScreen.
	/// </summary>
	static UIButton Button(GameObject parent, string name, Component target, string function)
	{
		return UiKit.Button(parent, name, target.gameObject, function);
	}

	/// <summary>
	/// Builds a standalone prefab with its own UIPanel and the popup component, for other code to
	/// take by key. It is not placed in the scene hierarchy, unlike ScenePopup.
	/// </summary>
	static T PopupPrefab<T>(string name) where T : AbstractValbezoPopup
	{
		GameObject prefab = Engine.CreatePrefab(name);
		prefab.AddComponent<UIPanel>();
		return prefab.AddComponent<T>();
	}

	/// <summary>
	/// Builds a popup as a panel placed under parent in the scene, created with the same false flag
	/// as the other hidden panels.
	/// </summary>
	static T ScenePopup<T>(GameObject parent, string name) where T : AbstractValbezoPopup
	{
		return UiKit.Panel(parent, name, false).gameObject.AddComponent<T>();
	}

	/// <summary>
	/// Adds a localised label and returns its UILabel, so callers can store it in a field. An empty
	/// key leaves the text to be filled at runtime.
	/// </summary>
	static UILabel Loc(GameObject parent, string name, string key)
	{
		return UiKit.LocLabel(parent, name, key).GetComponent<UILabel>();
	}

	/// <summary>
	/// Both themes are blank AudioClips that are only given a 60-second length. The cross-fade
	/// lasts one second.
	/// </summary>
	static MusicManager BuildMusic(GameObject camera)
	{
		MusicManager music = camera.AddComponent<MusicManager>();
		music.menuTheme = new AudioClip();
		music.menuTheme.length = 60f;
		music.mainGameTheme = new AudioClip();
		music.mainGameTheme.length = 60f;
		music.fadeDuration = 1f;
		return music;
	}

	/// <summary>
	/// Each AudioSource comes from an auto-disposable pool of "AudioSource" prefabs. Unlike
	/// PlayLevel.Pool, no _size is set. The audio configuration list starts empty.
	/// </summary>
	static AudioManager BuildAudio(GameObject root)
	{
		GameObject sourcePrefab = Engine.CreatePrefab("AudioSource");
		sourcePrefab.AddComponent<AudioSource>();
		Pool pool = new Pool();
		Scene.Set(pool, "_prefab", sourcePrefab);
		Scene.Set(pool, "_autoDisposablePool", true);
		AudioManager audio = Scene.Child(root, "AudioManager").AddComponent<AudioManager>();
		Scene.Set(audio, "audioSourcePool", pool);
		Scene.Set(audio, "_audioConfig", new List<AudioConfiguration>());
		return audio;
	}

	/// <summary>
	/// The first five popups are prefabs registered with a "Prefab" suffix for later instantiation.
	/// The last two are single popups placed under the centre anchor.
	/// </summary>
	static void BuildPopups(GameObject ui, GameObject anchor)
	{
		PopupConfirm confirm = PopupPrefab<PopupConfirm>("Popup_Confirm");
		confirm.titleLabel = Loc(confirm.gameObject, "Label_Title", "");
		confirm.descLabel = Loc(confirm.gameObject, "Label_Desc", "");
		// Only the yes button is stored, as its UIButtonMessage. The no button is wired to
		// OnClickNo and not kept.
		confirm.yesButton = Button(confirm.gameObject, "Button_Yes", confirm, "OnClickYes").GetComponent<UIButtonMessage>();
		Button(confirm.gameObject, "Button_No", confirm, "OnClickNo");
		Scene.Register("PopupConfirmPrefab", confirm);

		SimpleTextPopup text = PopupPrefab<SimpleTextPopup>("Popup_SimpleText");
		text.titleLabel = Loc(text.gameObject, "Label_Title", "");
		text.descLabel = Loc(text.gameObject, "Label_Desc", "");
		Button(text.gameObject, "Button_OK", text, "OnClickOK");
		Scene.Register("SimpleTextPopupPrefab", text);

		SkippableFloatingPopup floating = PopupPrefab<SkippableFloatingPopup>("Popup_Floating");
		Scene.Set(floating, "_text", Loc(floating.gameObject, "Label_Text", ""));
		Scene.Set(floating, "_background", UiKit.Sprite(floating.gameObject, "Sprite_Background", "Y_Popup_Background"));
		Scene.Set(floating, "_sprite", UiKit.Sprite(floating.gameObject, "Sprite_Icon", ""));
		Scene.Register("FloatingPopupPrefab", floating);

		GameObject textPrefab = Engine.CreatePrefab("FloatingText");
		textPrefab.AddComponent<UIPanel>();
		UILabel textLabel = UiKit.Label(textPrefab, "Label_Text", "");
		// The component is added and given its label in one step. It is then fetched again with
		// GetComponent so that the component, not the GameObject, is what gets registered.
		Scene.Set(textPrefab.AddComponent<SkippableFloatingText>(), "_text", textLabel);
		Scene.Register("FloatingTextPrefab", textPrefab.GetComponent<SkippableFloatingText>());

		GameObject collectible = Engine.CreatePrefab("FloatingText_Collectible");
		collectible.AddComponent<UIPanel>();
		UILabel collectibleLabel = Loc(collectible, "Label_Text", "");
		UISprite collectibleSprite = UiKit.Sprite(collectible, "Sprite_Collectible", "");
		CollectibleSkippableFloatingText collectibleText = collectible.AddComponent<CollectibleSkippableFloatingText>();
		Scene.Set(collectibleText, "_text", collectibleLabel);
		Scene.Set(collectibleText, "_sprite", collectibleSprite);
		Scene.Register("CollectibleFloatingTextPrefab", collectibleText);

		// The rate popup's labels carry fixed keys, unlike the confirm popups, whose title and
		// description labels get empty keys.
		RateThisAppPopup rate = ScenePopup<RateThisAppPopup>(anchor, "Popup_RateThisApp");
		Loc(rate.gameObject, "Label_Title", "RateMenu_Title");
		Loc(rate.gameObject, "Label_Desc", "RateMenu_Desc");
		Button(rate.gameObject, "Button_Yes", rate, "OnClickYes");
		Button(rate.gameObject, "Button_No", rate, "OnClickNo");
		Scene.Register("RateThisAppPopup", rate);

		PopupConfirmExitGame exit = ScenePopup<PopupConfirmExitGame>(anchor, "Popup_ConfirmExitGame");
		exit.titleLabel = Loc(exit.gameObject, "Label_Title", "");
		exit.descLabel = Loc(exit.gameObject, "Label_Desc", "");
		Button(exit.gameObject, "Button_Yes", exit, "OnClickYes");
		Button(exit.gameObject, "Button_No", exit, "OnClickNo");
		Scene.Register("PopupConfirmExitGame", exit);
	}

	/// <summary>
	/// The main menu is the only top-level panel created with true. It carries the NavigationGraph.
	/// Each button calls a method on the MainMenuYetiScreen by name.
	/// </summary>
	static UIPanel BuildMainMenu(GameObject ui)
	{
		UIPanel main = UiKit.Panel(ui, "Panel_MainMenu", true);
		GameObject go = main.gameObject;
		_menu = go.AddComponent<MainMenuYetiScreen>();
		go.AddComponent<NavigationGraph>();
		Button(go, "Button_Play", _menu, "LaunchGame");
		Button(go, "Button_Shop", _menu, "OnShop");
		Button(go, "Button_Promo", _menu, "OnOffers");
		Button(go, "Button_Missions", _menu, "ShowMissions");
		Button(go, "Button_Profil", _menu, "OnProfil");
		Button(go, "Button_Options", _menu, "ShowOptions");
		Loc(go, "Label_HighScoreTitle", "MainMenu_HighScore");
		Scene.Set(_menu, "_highScoreLabel", UiKit.Label(go, "Label_HighScore", ""));
		Scene.Set(_menu, "_stopAdsButton", Button(go, "Button_StopAds", _menu, "StopAds"));
		Scene.Set(_menu, "_facebookButton", Button(go, "Button_Facebook", _menu, "OnFacebookClick"));
		Scene.Set(_menu, "_getMoreGameButton", Button(go, "Button_MoreGames", _menu, "OnMoreGame"));
		// The leave button and the three Google buttons are stored as GameObjects, not UIButtons,
		// whereas the stop-ads, Facebook and more-games buttons are stored as UIButtons.
		Scene.Set(_menu, "_leaveButton", Button(go, "Button_Leave", _menu, "OnLeave").gameObject);
		GameObject google = Scene.Child(go, "LoginBox_Google");
		Scene.Set(_menu, "_loginBoxGoogle", google);
		Scene.Set(_menu, "_backgroundGoogle", UiKit.Sprite(google, "Sprite_Background", "Y_Google_Background"));
		Scene.Set(_menu, "_signInBtnGoogle", Button(google, "Button_GoogleSignIn", _menu, "OnGoogleLoginClick").gameObject);
		Scene.Set(_menu, "_achievementsBtnGoogle", Button(google, "Button_GoogleAchievements", _menu, "OnGoToAchievements").gameObject);
		Scene.Set(_menu, "_leaderboardsBtnGoogle", Button(google, "Button_GoogleLeaderboards", _menu, "OnGoToLeaderboards").gameObject);
		Scene.Set(_menu, "_mainMenu", main);
		// The Google register popup is the shared PopupConfirm prefab, the same object that
		// BuildFacebook gives to the Facebook screen.
		Scene.Set(_menu, "_GoogleRegisterPopup", Scene.Get<PopupConfirm>("PopupConfirmPrefab"));
		Scene.Set(_menu, "_rateThisApp", Scene.Get<RateThisAppPopup>("RateThisAppPopup"));
		Scene.Register("MainMenu", main);
		Scene.Register("MainMenuScreen", _menu);
		return main;
	}

	static void BuildOptions(UIPanel options, UIPanel main, UIPanel help, UIPanel credits)
	{
		GameObject go = options.gameObject;
		OptionsScreenEvents events = go.AddComponent<OptionsScreenEvents>();
		Loc(go, "Label_Title", "OptionsMenu_Title");
		Scene.Set(events, "MusicSlide", Slider(go, "Slider_Music", events, "OnSliderMusicChange"));
		Scene.Set(events, "SoundSlide", Slider(go, "Slider_Sound", events, "OnSliderSoundChange"));
		Scene.Set(events, "_musicOffSprite", UiKit.Sprite(go, "Sprite_MusicOff", "Y_Mute"));
		Scene.Set(events, "_soundOffSprite", UiKit.Sprite(go, "Sprite_SoundOff", "Y_Mute"));
		// Pairs of button name then handler name, read two at a time below. The length must stay
		// even, or handlers[i + 1] runs past the end. The 18 entries make 9 buttons.
		string[] handlers = { "Button_MusicOff", "OnMusicOffClick", "Button_MusicMinus", "OnMusicMinusClick",
			"Button_MusicPlus", "OnMusicPlusClick", "Button_SoundOff", "OnSoundOffClick", "Button_SoundMinus",
			"OnSoundMinusClick", "Button_SoundPlus", "OnSoundPlusClick", "Button_Help", "OnHelp", "Button_Support", "OnSupportGARTAROClick", "Button_Back", "OnExit" };
		for (int i = 0; i < handlers.Length; i += 2)
		{
			Button(go, handlers[i], events, handlers[i + 1]);
		}
		Button(go, "Button_Credits", events, "OnCreditsClick");
		// The HUD control's label is made a child of its button. Its starting key is the left
		// position.
		GameObject hud = Button(go, "Button_HudControl", events, "onClickHudControl").gameObject;
		Scene.Set(events, "HUDOrientControlText", Loc(hud, "Label_HudControl", "OptionsMenu_InterfacePosition_Left"));
		GameObject notifications = Scene.Child(go, "Notifications");
		Scene.Set(events, "_notifications", notifications);
		// Each notification button calls the handler for the opposite state: pressing
		// NotificationsOn calls OnNotificationOffClick. Each button also gets a UISprite, which is
		// the object stored.
		Scene.Set(events, "_ButtonNotificationOnSprite", Button(notifications, "Button_NotificationsOn", events, "OnNotificationOffClick").gameObject.AddComponent<UISprite>());
		Scene.Set(events, "_ButtonNotificationOffSprite", Button(notifications, "Button_NotificationsOff", events, "OnNotificationOnClick").gameObject.AddComponent<UISprite>());
		Scene.Set(events, "_restoreButton", Button(go, "Button_Restore", events, "OnRestoreClick").gameObject);
		Scene.Set(events, "_panelHelp", help);
		Scene.Set(events, "_panelCredits", credits);
		Scene.Set(events, "_mainMenu", main);
		Scene.Set(events, "_optionsMenu", options);
		// The main menu screen also receives the options panel, so it can open it.
		Scene.Set(_menu, "_options", options);
		Scene.Register("Options", options);
	}

	/// <summary>
	/// The BoxCollider is what lets the NGUI slider receive touches. When its value changes, the
	/// slider sends functionName to eventReceiver's object.
	/// </summary>
	static UISlider Slider(GameObject parent, string name, Component receiver, string function)
	{
		UISlider slider = Scene.Child(parent, name).AddComponent<UISlider>();
		slider.gameObject.AddComponent<BoxCollider>();
		slider.eventReceiver = receiver.gameObject;
		slider.functionName = function;
		return slider;
	}

	/// <summary>
	/// There is one hint child per input type, named from the enum. For example, TOUCH gives the
	/// object "Help_TOUCH" with the key "HelpMenu_TOUCH", and an InputDependantElement shows it
	/// only for that input type.
	/// </summary>
	static void BuildHelp(UIPanel help, UIPanel options)
	{
		GameObject go = help.gameObject;
		HelpYetiScreen screen = go.AddComponent<HelpYetiScreen>();
		Scene.Set(screen, "_optionsPanel", options);
		Scene.Set(screen, "_panelHelp", help);
		Loc(go, "Label_Title", "HelpMenu_Title");
		foreach (InputStateMachine.EInputType type in new[] { InputStateMachine.EInputType.TOUCH, InputStateMachine.EInputType.MOUSE })
		{
			GameObject hint = Scene.Child(go, "Help_" + type);
			Loc(hint, "Label_Help", "HelpMenu_" + type);
			Scene.Set(hint.AddComponent<InputDependantElement>(), "_inputType", type);
		}
		Button(go, "Button_Back", screen, "Back");
		Scene.Register("Help", help);
	}

	/// <summary>
	/// The scrolled text goes in the Credits_Content child panel. The font is a bare UIFont
	/// component added to the credits object itself.
	/// </summary>
	static void BuildCredits(UIPanel credits, UIPanel options)
	{
		GameObject go = credits.gameObject;
		UIPanel content = UiKit.Panel(go, "Credits_Content", true);
		CreditsMenu menu = go.AddComponent<CreditsMenu>();
		Scene.Set(menu, "_creditsPanel", content);
		Scene.Set(menu, "_font", go.AddComponent<UIFont>());
		Scene.Set(menu, "_optionsPanel", options);
		Button(go, "Button_Back", menu, "Back");
		Scene.Register("Credits", credits);
	}

	// A tab panel with a scrolled grid (a clipped child panel dragged by the player).
	static UIGrid ScrollGrid(GameObject panel, string name, out UIDraggablePanel drag)
	{
		UIPanel scroll = UiKit.Panel(panel, name, true);
		scroll.clipRange = new Vector4(0f, -300f, 1000f, 600f);
		drag = scroll.gameObject.AddComponent<UIDraggablePanel>();
		UIGrid grid = Scene.Child(scroll.gameObject, "Grid").AddComponent<UIGrid>();
		grid.arrangement = UIGrid.Arrangement.Vertical;
		grid.cellHeight = 100f;
		return grid;
	}

	// A list row prefab: the named localised labels and sprites, draggable with its list.
	static GameObject RowPrefab(string name, string[] labels, string[] sprites)
	{
		GameObject prefab = Engine.CreatePrefab(name);
		foreach (string label in labels)
		{
			UiKit.LocLabel(prefab, label, "");
		}
		foreach (string sprite in sprites)
		{
			UiKit.Sprite(prefab, sprite, "");
		}
		prefab.AddComponent<BoxCollider>();
		prefab.AddComponent<UIDragPanelContents>();
		return prefab;
	}

	/// <summary>
	/// The stats panel is built first because the achievements and leaderboards screens point back
	/// to it as their _profilPanel. The stats screen's links to those two panels are set only at
	/// the end, once both exist.
	/// </summary>
	static UIPanel BuildProfil(GameObject ui, UIPanel main)
	{
		UIPanel profil = UiKit.Panel(ui, "Panel_Profil", false);
		GameObject go = profil.gameObject;
		ProfilYetiScreen screen = go.AddComponent<ProfilYetiScreen>();
		Loc(go, "Label_Title", "ProfileMenu_Title");
		Button(go, "Button_Back", screen, "OnBack");
		// Each tab's Selected sprite is a child of its button. The profile screen keeps both
		// sprites so it can mark the current tab.
		UISprite statsTab = UiKit.Sprite(Button(go, "Button_Stats", screen, "OnStats").gameObject, "Sprite_Selected", "Y_Tab");
		UISprite collectionsTab = UiKit.Sprite(Button(go, "Button_Collection", screen, "OnCollection").gameObject, "Sprite_Selected", "Y_Tab");

		// ScrollGrid fills these through out parameters. Only the stats and collections drags go
		// to the profile screen. The leaderboards drag's object becomes that screen's sliding
		// panel.
		UIDraggablePanel statsDrag, collectionsDrag, achievementsDrag, leaderboardsDrag;
		UIPanel stats = UiKit.Panel(go, "Panel_Stats", false);
		stats.gameObject.AddComponent<StaticClippingDuringTransitions>();
		StatistiqueItemYetiScreen statsScreen = stats.gameObject.AddComponent<StatistiqueItemYetiScreen>();
		GameObject statPrefab = RowPrefab("StatistiqueItem", new[] { "Label_Name", "Label_Stat" }, new string[0]);
		StatistiqueItem statItem = statPrefab.AddComponent<StatistiqueItem>();
		Scene.Set(statItem, "labelName", statPrefab.transform.Find("Label_Name").GetComponent<UILabel>());
		Scene.Set(statItem, "labelStat", statPrefab.transform.Find("Label_Stat").GetComponent<UILabel>());
		Scene.Set(statsScreen, "_gridPannel", ScrollGrid(stats.gameObject, "Scroll_Stats", out statsDrag));
		Scene.Set(statsScreen, "_statsItemPrefab", statPrefab);
		Scene.Set(statsScreen, "_profilPanel", stats);
		Scene.Set(statsScreen, "_hasAchievementsAndLeaderboard", true);
		Button(stats.gameObject, "Button_Achievements", statsScreen, "OnAchievements");
		Button(stats.gameObject, "Button_Leaderboards", statsScreen, "OnLeaderboard");

		UIPanel collections = UiKit.Panel(go, "Panel_Collections", false);
		collections.gameObject.AddComponent<StaticClippingDuringTransitions>();
		CollectionItemYetiScreen collectionsScreen = collections.gameObject.AddComponent<CollectionItemYetiScreen>();
		UIGrid collectionsGrid = ScrollGrid(collections.gameObject, "Scroll_Collections", out collectionsDrag);
		Scene.Set(collectionsScreen, "_gridPannel", collectionsGrid);
		_collections = collectionsScreen;
		// The pager sits on the collections' draggable panel. It draws 20-by-20 "Y_Dot" sprites in
		// the Panel_Dots child.
		SlidingPanelPagedButtons pager = collectionsDrag.gameObject.AddComponent<SlidingPanelPagedButtons>();
		Scene.Set(pager, "_refPanelForDots", UiKit.Panel(collections.gameObject, "Panel_Dots", true));
		Scene.Set(pager, "_spriteName", "Y_Dot");
		Scene.Set(pager, "_initialSize", new Vector3(20f, 20f, 1f));
		// This overrides ScrollGrid's vertical layout: collections scroll sideways in 600-wide
		// cells.
		collectionsGrid.arrangement = UIGrid.Arrangement.Horizontal;
		collectionsGrid.cellWidth = 600f;

		UIPanel achievements = UiKit.Panel(go, "Panel_Achievements", false);
		AchievementsScreenYeti achievementsScreen = achievements.gameObject.AddComponent<AchievementsScreenYeti>();
		GameObject achievementPrefab = RowPrefab("AchievementItem", new[] { "Label_Title", "Label_Desc" }, new[] { "Sprite_Image", "Sprite_Check" });
		Scene.Set(achievementsScreen, "_gridPannel", ScrollGrid(achievements.gameObject, "Scroll_Achievements", out achievementsDrag));
		Scene.Set(achievementsScreen, "_profilPanel", stats);
		Scene.Set(achievementsScreen, "_achievementItemPrefab", achievementPrefab.AddComponent<AchievementItem>());
		Button(achievements.gameObject, "Button_Back", achievementsScreen, "OnBack");

		UIPanel leaderboards = UiKit.Panel(go, "Panel_Leaderboards", false);
		LeaderboardsScreenYeti leaderboardsScreen = leaderboards.gameObject.AddComponent<LeaderboardsScreenYeti>();
		Scene.Set(leaderboardsScreen, "_Title", Loc(leaderboards.gameObject, "Label_Title", ""));
		Scene.Set(leaderboardsScreen, "_UIGrid", ScrollGrid(leaderboards.gameObject, "Scroll_Leaderboards", out leaderboardsDrag));
		Scene.Set(leaderboardsScreen, "_SlidingPanel", leaderboardsDrag.gameObject);
		Scene.Set(leaderboardsScreen, "_LeaderboardsMenuPrefab", RowPrefab("LeaderboardItem", new[] { "Label_Rank", "Label_Gamer", "Label_Score" }, new string[0]));
		Scene.Set(leaderboardsScreen, "_profilPanel", stats);
		Button(leaderboards.gameObject, "Button_Back", leaderboardsScreen, "OnBack");

		Scene.Set(statsScreen, "_achievementsPanel", achievements);
		Scene.Set(statsScreen, "_leaderboardsPanel", leaderboards);
		Scene.Set(screen, "_profilPanel", profil);
		Scene.Set(screen, "_mainMenu", main);
		Scene.Set(screen, "_statsPanel", stats);
		Scene.Set(screen, "_collectionsPanel", collections);
		// Only the two tab panels' drags are listed here, not those of the achievements and
		// leaderboards screens.
		Scene.Set(screen, "_dragPanels", new UIDraggablePanel[] { statsDrag, collectionsDrag });
		Scene.Set(screen, "_statsSprite", statsTab);
		Scene.Set(screen, "_collectionsSprite", collectionsTab);
		// The main menu screen keeps the profile, achievements and leaderboards panels so it can
		// open them directly.
		Scene.Set(_menu, "_profilMenu", profil);
		Scene.Set(_menu, "achievementsPanel", achievements);
		Scene.Set(_menu, "leaderboardsPanel", leaderboards);
		Scene.Register("Stats", stats);
		Scene.Register("Achievements", achievements);
		Scene.Register("Leaderboards", leaderboards);
		return profil;
	}

	/// <summary>
	/// Both like boxes share the label child name "Label_Like" and differ only in key and handler.
	/// The screen keeps both boxes as _likeSubBoxes.
	/// </summary>
	static UIPanel BuildFacebook(GameObject ui, UIPanel main)
	{
		UIPanel facebook = UiKit.Panel(ui, "Panel_Facebook", false);
		GameObject go = facebook.gameObject;
		FacebookPanelYetiScreen screen = go.AddComponent<FacebookPanelYetiScreen>();
		Loc(Button(go, "Button_Connect", screen, "OnConnectClick").gameObject, "Label_Connect", "FacebookMenu_Connect");
		GameObject ama = Scene.Child(go, "FreeCoins_AMA");
		Loc(ama, "Label_Like", "FacebookMenu_LikePartner");
		Button(ama, "Button_Like", screen, "OnAMALikeClick");
		GameObject valbezo = Scene.Child(go, "FreeCoins_Valbezo");
		Loc(valbezo, "Label_Like", "FacebookMenu_LikeMaker");
		Button(valbezo, "Button_Like", screen, "OnValbezoLikeClick");
		Button(go, "Button_Back", screen, "OnExit");
		Scene.Set(screen, "_popupConfirmPrefab", Scene.Get<PopupConfirm>("PopupConfirmPrefab"));
		Scene.Set(screen, "_facebookPanel", facebook);
		Scene.Set(screen, "_mainMenuPanel", main);
		Scene.Set(screen, "_likeSubBoxes", new GameObject[] { ama, valbezo });
		Scene.Set(_menu, "_facebook", facebook);
		return facebook;
	}

	/// <summary>
	/// The array length drives both names and keys, which are numbered from 1. For example, i = 0
	/// gives "Background1" with the key "LoadingMenu_Hint1", and five screens run up to Hint5.
	/// </summary>
	static void BuildLoading(GameObject ui)
	{
		UIPanel panel = UiKit.Panel(ui, "Panel_Loading", false);
		UIPanel[] screens = new UIPanel[5];
		for (int i = 0; i < screens.Length; i++)
		{
			screens[i] = UiKit.Panel(panel.gameObject, "Background" + (i + 1), false);
			Loc(screens[i].gameObject, "Label_Loading", "LoadingMenu_Hint" + (i + 1));
		}
		_loading = panel.gameObject.AddComponent<LoadingScreenYeti>();
		Scene.Set(_loading, "_screens", screens);
		Scene.Register("LoadingScreen", _loading);
	}
}
