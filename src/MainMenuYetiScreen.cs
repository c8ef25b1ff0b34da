/*
 * Runs the main menu screen. The first OnEnable reads a stored first-start flag to turn
 * interstitials on or off, waits for game initialization if needed, and shows a splash
 * interstitial whose callback opens either the Google sign-in popup or the daily gift. Later
 * enables show a pending rating popup, possibly an interstitial, and the daily gift. Awake grants
 * starter items and a one-time 40 Dollars, then sets which buttons are visible from tutorial
 * progress, game-center state, the stored high score and other services. _hasShownDailyGift gates
 * LaunchGame and is cleared on disable. The other methods open panels and popups, tween panels in,
 * or leave the game.
 */
using UnityEngine;
using System.Collections.Generic;
using SocialNetwork;
using Valbezo;
using Valbezo.Game;
using Valbezo.Platform;

public class MainMenuYetiScreen : MonoBehaviour {
    [SerializeField] UIPanel _mainMenu;
    [SerializeField] UIPanel _profilMenu;
    [SerializeField] AbstractValbezoPopup _missions;
    [SerializeField] AbstractValbezoPopup _GoogleRegisterPopup;
	[SerializeField] AbstractValbezoPopup _rateThisApp;
    [SerializeField] UIPanel _offersMenu;
    [SerializeField] UIPanel _options;
    [SerializeField] UIPanel _shop;
    [SerializeField] UIPanel _facebook;
    [SerializeField] AbstractValbezoPopup _stopAds;
    [SerializeField] UIPanel achievementsPanel;
    [SerializeField] UIPanel leaderboardsPanel;
    [SerializeField] UILabel _highScoreLabel;

    // GameCenter buttons
    [SerializeField] GameObject _iOsGameCenterButton;
    [SerializeField] GameObject _signInBtnGoogle;
    [SerializeField] GameObject _loginBoxGoogle;
    [SerializeField] GameObject _achievementsBtnGoogle;
    [SerializeField] GameObject _leaderboardsBtnGoogle;
    [SerializeField] UISprite _backgroundGoogle;

    [SerializeField] GameObject _signInBtnScoreloop;
    [SerializeField] GameObject _loginBoxScoreloop;
    [SerializeField] GameObject _achievementsBtnScoreloop;
    [SerializeField] GameObject _leaderboardsBtnScoreloop;
    [SerializeField] UISprite _backgroundScoreloop;

    //Others
    [SerializeField] UIButton _getMoreGameButton;
    [SerializeField] UIButton _facebookButton;
    [SerializeField] UIButton _stopAdsButton;
    [SerializeField] GameObject _leaveButton;
	[SerializeField] Collider _playButton;

	/// <summary>
	/// True while ShowDailyGift is subscribed to AllPopupAreFinished, so it can remove itself once
	/// and refresh the buttons.
	/// </summary>
	bool _registeredAllPopupFInished = false;
    [SerializeField] AbstractValbezoPopup _dailyGift;

    /// <summary>
    /// False only until the first OnEnable of this instance; it picks the splash path over the
    /// return-to-menu path.
    /// </summary>
    bool _hasAlreadySeenMainScreen = false;
    /// <summary>
    /// Set on a first start, which makes the splash callback open the Google popup instead of the
    /// daily gift.
    /// </summary>
    bool _bShouldLaunchPopupGoogle = false;
    /// <summary>
    /// Records the onInitializationDone subscription, so ShowSplashScreen removes itself only when
    /// it was actually added.
    /// </summary>
    bool _bRegisterdToInitializationDone = false;
	/// <summary>
	/// LaunchGame refuses to run until this is set; OnDisable clears it, so each showing of the
	/// menu must pass through ShowDailyGift again.
	/// </summary>
	bool _hasShownDailyGift = false;

	void ShowSplashScreen()
	{
		NGUITools.SetActive(_stopAdsButton.gameObject, Ads.IsEnable);

		// When called through onInitializationDone, the handler unsubscribes so a later
		// initialization event does not show the splash again.
		if(_bRegisterdToInitializationDone)
		{
			ValbezoGame.onInitializationDone -= ShowSplashScreen;
		}
        
	    // The ads back handler is in place only while the interstitial is up; the callback clears
	    // it.
	    NavigationManager.Instance.BackNavigationAndroidHandler = Ads.Instance.BackNavigationAndroidHandler;
		
		ValbezoDebug.Log("[MainMenuYetiScreen] ShowSplashInterstitial.");
		
		Valbezo.Ads.Instance.ShowSplashInterstitial( 
	    delegate(bool res)
	    {		
			ValbezoDebug.Log("[MainMenuYetiScreen] Callback ShowSplashInterstitial.");

		    NavigationManager.Instance.BackNavigationAndroidHandler = null;
			
            if (_bShouldLaunchPopupGoogle)
            {
                LaunchPopupGoogle();
            }
			else
			{
				ShowDailyGift();
			}
	    });
	}

	// Use this for initialization
	void OnEnable()
	{
        if (!_hasAlreadySeenMainScreen)
        {
            _hasAlreadySeenMainScreen = true;

			bool bSplashFirstStart;
            // Only a stored false counts as a later start and turns interstitials on; a missing
            // key or a stored true is a first start, with interstitials off and the Google popup
            // queued.
            if (UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "SplashFirstStart", out bSplashFirstStart) && !bSplashFirstStart)
            {
				InterstitialManager.ActivateInterstitials = true;
            }
            else
            {
				InterstitialManager.ActivateInterstitials = false;
                _bShouldLaunchPopupGoogle = true;
            }
            // Stored as false at once, so the next launch takes the interstitial path.
            UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "SplashFirstStart", false);
			
			if(ValbezoGame.IsInitialized)
			{
            	ShowSplashScreen();
			}
			else
			{
				_bRegisterdToInitializationDone = true;
            	ValbezoGame.onInitializationDone += ShowSplashScreen;
			}
        }
		else
		{
            string popupToLaunch = string.Empty;

            // The stored value names another preference key: it is cleared and that key set true
            // before asking for the rating popup, so this runs once, e.g. a stored "RatedV1"
            // leaves the entry empty and RatedV1 true.
            if (UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "ShouldLaunchRaterInMenu", out popupToLaunch) && popupToLaunch != string.Empty)
            {
                UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "ShouldLaunchRaterInMenu", string.Empty);
                UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, popupToLaunch, true);

                NotificationsManager.AskForPopup(_rateThisApp); 
            }
			
			// ShowInterstitial's callback clears this flag, so one request gives at most one
			// interstitial.
			if(InterstitialManager.Instance.ShouldTryToLaunchInMenu)
			{
				ShowInterstitial();
			}

			ShowDailyGift();
		}
	}
	
	void OnDisable()
	{
		_hasShownDailyGift = false;
	}

    void HandleDisplayButtonBeforeTuto()
    {
        // Ownership of "Mission1Set1" is used as tutorial completion; until then the four named
        // buttons are hidden, inactive ones included since the search passes true.
        bool bTutoFinished = Shop.Instance.GetGameItem("Mission1Set1").IsOwned;

        foreach (UIButton btn in GetComponentsInChildren<UIButton>(true))
        {
            if (btn.name == "Button_Shop")
            {
                NGUITools.SetActive(btn.gameObject, bTutoFinished);
            }
            else if (btn.name == "Button_Promo")
            {
                NGUITools.SetActive(btn.gameObject, bTutoFinished);
            }
            else if (btn.name == "Button_Missions")
            {
                NGUITools.SetActive(btn.gameObject, bTutoFinished);
            }
            else if (btn.name == "Button_Profil")
            {
                NGUITools.SetActive(btn.gameObject, bTutoFinished);
            }
        }
    }

    void LaunchPopupGoogle()
    {
        // Without the plugin, or without a popup assigned, the flow goes straight to the daily
        // gift.
        if (PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice"))
        {
            if (_GoogleRegisterPopup != null)
            {
                // The args hold the title and description keys, then this GameObject's name and
                // "OnGoogleLoginClick".
                string[] args = new string[] {"GoogleGameServices_PopupTitle", "GoogleGameServices_PopupDesc", name, "OnGoogleLoginClick"};
				_registeredAllPopupFInished = true;
				// The daily gift waits until every popup is closed; ShowDailyGift removes this
				// subscription itself.
				NotificationsManager.AllPopupAreFinished += ShowDailyGift;

                NotificationsManager.AskForPopup(_GoogleRegisterPopup, transform, args);
            }
            else
            {
                ValbezoDebug.LogWarning("[MainMenu] Needed to display google register popup but it was null!");
                ShowDailyGift();
            }
        }
		else
		{
			ShowDailyGift();
		}
    }

    void Awake()
    {
        // Everything is hidden first; HandleGameCenterButtons then shows what applies, now or once
        // initialization completes.
        HideAllGameCenterButtons();
 
        if (ValbezoGame.UserGameCenterIsInitialized)
        {
            ValbezoDebug.Log("[MainMenuYetiScreen][GameCenterButtons] UserGameCenterIsInitialized, calling HandleGameCenterButtons right away.");
            HandleGameCenterButtons();
        }
        else
        {
            ValbezoDebug.Log("[MainMenuYetiScreen][GameCenterButtons] UserGameCenter is not yet initialized, registering on event.");
            ValbezoGame.onInitializationDone += HandleGameCenterButtons;
        }
 
        // SetOwnedCount(1) on every Awake keeps these starter items owned.
        Shop.Instance.GetGameItem("FrenzyLevel1").SetOwnedCount(1);
        Shop.Instance.GetGameItem("MultiplierLevel1").SetOwnedCount(1);
        Shop.Instance.GetGameItem("TreasureLevel1").SetOwnedCount(1);
        Shop.Instance.GetGameItem("TreasureLevel2").SetOwnedCount(1);

		// The first time, we give 40 DOLLARS
		bool alreadyStarted;
		// A missing key counts as a first start, so the 40 Dollars are given only then.
		if(!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "alreadyStarted", out alreadyStarted) || !alreadyStarted)
        {
            Shop.Instance.GetGameItem("Dollars").Give(40);
		}
		
		// Written after the check, so the 40 Dollars branch is skipped on every later Awake.
		UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "alreadyStarted", true);
		
        // A premium build also owns TreasureLevel3; the null check skips this when no config is
        // loaded.
        if(BuildConfigVariables.Instance != null &&
           BuildConfigVariables.Instance.GetVariable("valbezo.application.type") == "premium")
        {
            Shop.Instance.GetGameItem("TreasureLevel3").SetOwnedCount(1);
        }

        HandleDisplayButtonBeforeTuto();
        // A missing high score key shows as 0.
        HandleHighScoreDisplay();
        HandleOtherButtons();
    }
	
	void ShowInterstitial()
	{
		// Back navigation goes to the ads handler only while the interstitial is shown, as in the
		// splash flow.
		NavigationManager.Instance.BackNavigationAndroidHandler = Valbezo.Ads.Instance.BackNavigationAndroidHandler;
		InterstitialManager.Instance.ShowInterstitial(
		delegate(bool res)
		{
		    NavigationManager.Instance.BackNavigationAndroidHandler = null;
			InterstitialManager.Instance.ShouldTryToLaunchInMenu = false;
		});
	}

    void ShowDailyGift()
    {
		// Set even when no gift popup follows, which is what unlocks LaunchGame.
		_hasShownDailyGift = true;
		ValbezoDebug.Log("[MainMenuYetiScreen] Show daily gift.");
		// When reached through AllPopupAreFinished after the Google popup, the sign-in state may
		// have changed, so the buttons are refreshed before unsubscribing.
		if(_registeredAllPopupFInished)
		{
			_registeredAllPopupFInished = false;
			HandleGameCenterButtons();
			HandleOtherButtons ();  
			NotificationsManager.AllPopupAreFinished -= ShowDailyGift;
		}
		
        // The gift needs both tutorial completion and an available gift for today.
        if (Shop.Instance.GetGameItem("Mission1Set1").IsOwned && DailyGiftManager.Instance.TodayGiftAvailable)
        {
			ValbezoDebug.Log("[MainMenuYetiScreen] Actually displaying daily gift popup.");
            NotificationsManager.AskForPopup(_dailyGift, null);
        } 
    }

    public void OnGoogleLoginClick()
    {
        ValbezoDebug.Log("[SocialBar] OnGooglePlusClick - Logging in");
		
        UserGameCenter.Instance.SignIn( 
        delegate(EUserGameCenterResult result)
        {
            // Buttons are refreshed only on success, while the Scoreloop login below refreshes
            // after any result.
            if (result == EUserGameCenterResult.E_USER_GAME_CENTER_RESULT_OK)
            {
                HandleGameCenterButtons();
            }
        });
    }

    // Scoreloop
    public void OnScoreloopLoginClick()
    {
        ValbezoDebug.Log("[SocialBar] OnScoreloopLoginClick - Logging in");

        UserGameCenter.Instance.SignIn(delegate(EUserGameCenterResult result)
        {
            if (result == EUserGameCenterResult.E_USER_GAME_CENTER_RESULT_OK)
            {
                ValbezoDebug.Log("[SocialBar] Logging in Success");
            }
            else
            {
                ValbezoDebug.Log("[SocialBar] Logging in Failed");
            }
            
            HandleGameCenterButtons();
        });
    }

    // Success Boxes
    private void OnGoToAchievements()
    {
        if (UserGameCenter.Instance.HasExternalSystemUI(EUserGameCenterSytemUI.E_USER_GAME_CENTER_SYSTEM_UI_ACHIEVEMENTS))
        {
            UserGameCenter.Instance.ShowAchievementsUI();
        }
    }

    // Leaderbord Boxes
    private void OnGoToLeaderboards()
    {
        if (UserGameCenter.Instance.HasExternalSystemUI(EUserGameCenterSytemUI.E_USER_GAME_CENTER_SYSTEM_UI_LEADERBOARDS))
        {
            UserGameCenter.Instance.ShowLeaderboardsUI();
        }
    }

    // iOs buttons	
	private void OnOpenGameCenter()
	{
        if (UserGameCenter.Instance.HasExternalSystemUI(EUserGameCenterSytemUI.E_USER_GAME_CENTER_SYSTEM_UI_SWITCHOVER))
        {
            UserGameCenter.Instance.ShowGameCenterUI();
        }
	}
	
    /// <summary>
    /// Reruns every visibility step, starting from the all-hidden state as Awake does.
    /// </summary>
    void onSwitchMiddle()
    {
        HideAllGameCenterButtons();
        HandleDisplayButtonBeforeTuto();
        HandleGameCenterButtons();
        HandleHighScoreDisplay();
        HandleOtherButtons();
    }

    void HandleHighScoreDisplay()
    {
        if(_highScoreLabel == null) return;

        int _iHighScoreEasy = 0;
                
        // The key is the enum name plus "HighScore", i.e. "E_MISSION_EASYHighScore".
        string Key = WaveManager.EMission.E_MISSION_EASY.ToString()+"HighScore";
        if(!UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, Key, out _iHighScoreEasy))
        {
            _iHighScoreEasy = 0;
        }
        _highScoreLabel.text = _iHighScoreEasy.ToString();
    }

    void HideAllGameCenterButtons()
    {
        // Google +
        if (_achievementsBtnGoogle != null)
        {
            _achievementsBtnGoogle.SetActive(false);
        }

        if (_leaderboardsBtnGoogle != null)
        {
            _leaderboardsBtnGoogle.SetActive(false);
        }

        if (_backgroundGoogle != null)
        {
            _backgroundGoogle.gameObject.SetActive(false);
        }

        if (_signInBtnGoogle != null)
        {
            _signInBtnGoogle.SetActive(false);
        }

        // Scoreloop
        if (_achievementsBtnScoreloop != null)
        {
            _achievementsBtnScoreloop.SetActive(false);
        }

        if (_leaderboardsBtnScoreloop != null)
        {
            _leaderboardsBtnScoreloop.SetActive(false);
        }

        if (_backgroundScoreloop != null)
        {
            _backgroundScoreloop.gameObject.SetActive(false);
        }

        if (_signInBtnScoreloop != null)
        {
            _signInBtnScoreloop.SetActive(false);
        }
		
		if ( _iOsGameCenterButton != null )
		{
			_iOsGameCenterButton.SetActive(false);
		}
    }

    void HandleGameCenterButtons()
    {
        // Runs only while all four references are set; Unity makes destroyed objects compare equal
        // to null, so later calls skip this branch.
        if (_iOsGameCenterButton != null && _achievementsBtnScoreloop != null && _leaderboardsBtnScoreloop != null && _loginBoxScoreloop != null)
        {
            ValbezoDebug.Log("[MainMenuYetiScreen][GameCenterButtons] On android, destroying iOS buttons and Scoreloop buttons.");
            Destroy(_iOsGameCenterButton);
            Destroy(_achievementsBtnScoreloop);
            Destroy(_leaderboardsBtnScoreloop);
            Destroy(_loginBoxScoreloop);
        }
	
        // Missing either the achievements or the leaderboards feature removes the Google buttons;
        // otherwise their visibility follows the sign-in state.
        if (!UserGameCenter.Instance.HasFeature(EUserGameCenterSytemUI.E_USER_GAME_CENTER_SYSTEM_UI_ACHIEVEMENTS) ||
            !UserGameCenter.Instance.HasFeature(EUserGameCenterSytemUI.E_USER_GAME_CENTER_SYSTEM_UI_LEADERBOARDS))
        {
            ValbezoDebug.Log("[MainMenuYetiScreen][GameCenterButtons] User game center has no features, destroying buttons.");
            Destroy(_achievementsBtnGoogle);
            Destroy(_leaderboardsBtnGoogle);
            Destroy(_loginBoxGoogle);
        }
        else
        {
            bool bIsGooglePlus = PlatformBridge.Instance.IsPluginEnabled("com.valbezo.googleplaygameservice");
            bool bUserLoggedIn = UserGameCenter.Instance != null ? UserGameCenter.Instance.IsSignedIn() : false;
	
            ValbezoDebug.Log("[MainMenuYetiScreen][GameCenterButtons] User game center is googlePlus? " + bIsGooglePlus + ". is logged-in? " + bUserLoggedIn + ".");
			
            if (_achievementsBtnGoogle != null)
            {
                _achievementsBtnGoogle.SetActive(bUserLoggedIn);
            }

            if (_leaderboardsBtnGoogle != null)
            {
                _leaderboardsBtnGoogle.SetActive(bUserLoggedIn);
            }

            if (_backgroundGoogle != null)
            {
                _backgroundGoogle.gameObject.SetActive(bUserLoggedIn);
            }

            if (_signInBtnGoogle != null)
            {
                // Achievements, leaderboards and background show only when signed in, and the
                // sign-in button only when the plugin is on and the user is signed out.
                _signInBtnGoogle.SetActive(bIsGooglePlus && !bUserLoggedIn);
            }
        }
    }

    void HandleOtherButtons()
    {
        if(_getMoreGameButton != null)
        {
            NGUITools.SetActive(_getMoreGameButton.gameObject, GetMoreGames.instance != null && GetMoreGames.instance.IsEnabled());
        }

        if(_facebookButton != null)
        {
            NGUITools.SetActive(_facebookButton.gameObject, Facebook.Instance != null && Facebook.Instance.IsEnabled());
        }

        if (_stopAdsButton != null)
        {
            NGUITools.SetActive(_stopAdsButton.gameObject, Ads.IsEnable);
        }
    }

    void LaunchGame()
    {
		// Launching is blocked before the daily gift step has run or while any popup is on screen.
		if(!_hasShownDailyGift || NotificationsManager.DisplayingPopup)
		{
			ValbezoDebug.LogError("[MainMenuYetiScreen] Has not yet shown daily gift or a popup is being displayed! _hasShownDailyGift = " + _hasShownDailyGift + " and DisplayingPopup = " + NotificationsManager.DisplayingPopup + ".");
			return;
		}
		
        MenuYeti.Instance.GoToGame();
        // GetComponents reads only sprites on _mainMenu's own object, not on its children.
        foreach (UISprite sprite in _mainMenu.GetComponents<UISprite>())
        {
            sprite.enabled = false;
        }
        NavigationManager.SetActiveState(_mainMenu.transform, false);
    }

    void ShowMissions()
    {
        NotificationsManager.AskForPopup(_missions);
    }

    void OnProfil()
    {
        MovePanelFromRight( _profilMenu );
        NavigationManager.SetActiveState(_profilMenu.transform, true);
    }

    void MovePanelFromRight(UIPanel dest)
    {
        // The target panel slides from x = height * aspect to 0 while the main menu slides from 0
        // to -height * aspect, both over 0.5 s with ease-out; e.g. activeHeight 640 and aspect 1.5
        // give 960 and -960.
        UIRoot uiRoot = (UIRoot)UIRoot.FindObjectOfType(typeof(UIRoot));

        int height = uiRoot.activeHeight;
        Vector3 arrivalPosition = new Vector3(0f, 0f, 0f);
        Vector3 initPosition = new Vector3(0f, 0f, 0f);
        Vector3 mainMenuInitPosition = new Vector3(0f, 0f, 0f);
        Vector3 mainMenuArrivalPosition = new Vector3(0f, 0f, 0f);

        // The aspect of the first camera in Camera.allCameras sets the slide distance.
        Camera mainCamera = Camera.allCameras[0];
        float aspect = mainCamera.aspect;

        initPosition.Set(height * aspect, 0, 0);
        mainMenuArrivalPosition.Set(-height * aspect, 0, 0);

        float localDuration = 0.5f;
        UITweener.Method methodTween = UITweener.Method.EaseOut;

        dest.transform.localPosition.Set(0, -height, 0);

        // to

        UITweener destTween = dest.gameObject.AddComponent<TweenPosition>();
        destTween.duration = localDuration;
        (destTween as TweenPosition).from = initPosition;
        (destTween as TweenPosition).to = arrivalPosition;
        destTween.eventReceiver = base.gameObject;
        // When the target tween ends, FinishTransition on this object deactivates the main menu.
        destTween.callWhenFinished = "FinishTransition";
        destTween.Play(true);
        destTween.method = methodTween;

        // from

        UITweener mainMenuTween = _mainMenu.gameObject.AddComponent<TweenPosition>();
        mainMenuTween.duration = localDuration;
        (mainMenuTween as TweenPosition).from = mainMenuInitPosition;
        (mainMenuTween as TweenPosition).to = mainMenuArrivalPosition;
        mainMenuTween.Play(true);

        mainMenuTween.method = methodTween;
    }
    
    void OnShop()
    {
        MovePanelFromRight( _shop );
        NavigationManager.SetActiveState(_shop.transform, true);
    }

    void OnOffers()
    {
        // This panel is stored as the offers screen's SourcePanel before the switch.
        _offersMenu.GetComponent<OffersYetiScreen>().SourcePanel = GetComponent<UIPanel>();
        NavigationManager.LaunchSwitchStatic(GetComponent<UIPanel>(), _offersMenu, ETransitionType.ETT_ANIM_PANEL_PREVIOUS_MIDDLE);
    }

	private void FinishTransition()
	{
		NavigationManager.SetActiveState(_mainMenu.transform, false);
	}
	
	// Options Menu
    void ShowOptions()
    {
		NavigationManager.LaunchSwitchStatic(_mainMenu, _options, ETransitionType.ETT_ANIM_PANEL_NEXT_MIDDLE);
    }
	
	// StopAds Menu
	void StopAds()
	{
		NotificationsManager.AskForPopup(_stopAds, new string[]{"NoAdvertisement", "Y_Icon_NoAds"});
		// Subscribed after the request; OnStopAdsPopupDone removes itself and resets the stop-ads
		// button from Ads.IsEnable.
		NotificationsManager.AllPopupAreFinished += OnStopAdsPopupDone;
	}
	
	void OnStopAdsPopupDone()
	{
		NotificationsManager.AllPopupAreFinished -= OnStopAdsPopupDone;
		NGUITools.SetActive(_stopAdsButton.gameObject, Ads.IsEnable);
	}

    void OnFacebookClick()
    {
        NavigationManager.LaunchSwitchStatic(_mainMenu, _facebook, ETransitionType.ETT_ANIM_PANEL_NEXT_MIDDLE);
    }

    void OnMoreGame()
    {
        GetMoreGames.instance.DisplayGMG();
        Dictionary<string, string> analyticsDict = new Dictionary<string, string>();
        // The event carries the gameplay infos that AddGameplayInfos puts into the dictionary.
        AnalitycsObserver.AddGameplayInfos(ref analyticsDict);
        Valbezo.Analytics.instance.LogEvent("socialMoreGamesClicked", analyticsDict);
    }

    void Start()
    {
        HandleButtonLeave();
    }

    void HandleButtonLeave()
    {
        // The leave button is destroyed unless the build variable asks for a quit button.
        if (!BuildConfigVariables.Instance.GetVariableAsBool("valbezo.displayQuitButton"))
        {
            Destroy(_leaveButton);
        }
    }

    void OnLeave()
    {
        NavigationManager.Instance.OnExitGame();
    }
}
