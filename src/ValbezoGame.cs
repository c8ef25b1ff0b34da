/*
 * Bootstraps the game as a singleton that survives scene loads. Awake stores the first instance
 * and runs Init, which sets settings defaults, notifications, ads, video coin rewards, texture
 * quality and music volume, and marks the object DontDestroyOnLoad. OnEnable, which Unity runs
 * after Awake, grants debug start money and starts the game-center login. The onInitializationDone
 * event and the Loader are told only when both that login and this object's setup are flagged
 * done. Quitting saves user settings.
 */
using System;
using UnityEngine;
using Valbezo;
using Valbezo.Game;

public class ValbezoGame : MonoBehaviour {
	public static event System.Action onInitializationDone;
	private static ValbezoGame _instance = null;
	private static bool _isFirstLaunch = true;
	/// <summary>
	/// Set by the game-center callback; together with isInitializedValbezoGame it gates
	/// shouldTriggerEvent.
	/// </summary>
	private bool isInitializedUserGameCenter = false;
	private bool isInitializedValbezoGame = false;

	public static ValbezoGame Instance {
		get {
			if (_instance == null) {
				ValbezoDebug.LogError("[Game] ValbezoGame has not been created yet!");
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// True as soon as an instance has run Awake, not when initialisation has finished;
	/// UserGameCenterIsInitialized checks that.
	/// </summary>
	public static bool IsInitialized {
		get {
			return _instance != null;
		}
	}

	public void Awake() {
		if (_instance == null) {
			_instance = this;
		}
		else {
			ValbezoDebug.LogError("[HUD] ValbezoGame must be unique and activated!");
		}

		ValbezoDebug.Log("[ValbezoGame] Awake ");
		Init();
	}

	public bool Init() {
		
		ValbezoDebug.Log("[ValbezoGame] start init ");
		
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// A first launch is one with no initialised save yet.
		_isFirstLaunch = UserSettings.Instance.ResLoadInfo == ESaveValbezoError.E_SAVE_NOTINITIALIZED;

		bool bNotifAndroid;
		// A missing notification setting defaults to enabled and is stored, so later launches read
		// it back.
		bool bHasNotificationAndroid = UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, "AndroidNotification", out bNotifAndroid);
		if (!bHasNotificationAndroid) {
			bNotifAndroid = true;
			UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS, "AndroidNotification", bNotifAndroid);
		}
		
		// on check si on a eu des notifications google ou pas
		GoogleCloudMessaging.Instance.Register(bNotifAndroid);

		CheckCOPPACriteria();
		CheckAds();

		DontDestroyOnLoad(gameObject);
		ValbezoDebug.Log("[UserGameCenter] Login");
		
		Ads.Instance.CheckRewardedCoinsOnAds(ERewardedAdsType.E_TYPE_WEBVIDEO_FREECOINS, WatchVideo.CallbackToSaveCoins);

		CheckResolution();

		CheckMusicVolume();

		//Init other
		WinRTLiveTilesManagerYeti.Instance.Init();
	    return true;
	}
	public static void CheckMusicVolume()
	{
		float fMusicVolume;
		bool bHasMusicVolume = UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, "MusicVolume", out fMusicVolume);
		// A missing music volume defaults to 0.5 and is stored; the value then goes to the
		// AudioSource on the UICamera under the navigation manager, if both exist.
		if (!bHasMusicVolume) {
			fMusicVolume = 0.5f;
			UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS, "MusicVolume", fMusicVolume);
		}

		// find background music
		var uiCamera = NavigationManager.Instance.gameObject.GetComponentInChildren<UICamera>();
		if (uiCamera) {
			var audio = uiCamera.GetComponent<AudioSource>();
			if (audio) {
				audio.volume = fMusicVolume;
			}
		}
	}

	void CheckResolution()
	{
		// A limit of 0 makes Unity use full-resolution textures.
		QualitySettings.masterTextureLimit = 0;
	}

	private void CheckCOPPACriteria() {
		var termsCOPPA = TermsCOPPA.Instance; 
		// Ads are initialised only when the age criteria are met.
		if(termsCOPPA.IsAgeCriteriaMet()) {
            Debug.Log("[COPPA] User does meet age criteria to play the game.");
			Ads.Instance.InitAllAds();
		} else {
			Debug.Log("[COPPA] User does not meet age criteria.");
		}
	}

	private void CheckAds() { 
		ValbezoDebug.Log("[Ads] " + " checkAds");
		GameItem gi = Shop.Instance.GetGameItem("NoAdvertisementItem");

		// If the ad-removal item is not owned yet, a handler is attached so a later purchase
		// disables ads at once; a missing item changes nothing.
		if (gi != null) {
			if (gi.IsOwned) {
				Ads.DisableAds();
			} else {
				gi.OwnedCountHasChanged += OnDisableAdsBought;
			}
		}
	}

	void OnDisableAdsBought(GameItem item, int oldCount, int n) {
		Ads.DisableAds();
	}

	public static bool CanDisplayBubble {
		get {
			// Bubbles are allowed on any launch after the first, and on the first only after 1800
			// seconds, that is 30 minutes, of real time.
			return !_isFirstLaunch || Time.realtimeSinceStartup > 1800.0f;
		}
	}

	public static bool UserGameCenterIsInitialized {
		get {
			return (_instance != null) && _instance.isInitializedUserGameCenter && _instance.isInitializedValbezoGame;
		}
	}

	void shouldTriggerEvent() {
		// Both flags are needed in either order: if the game-center callback runs at once inside
		// Initialize, its call only logs a wait and the call that follows in OnEnable fires the
		// event. The event is cleared after firing so its subscribers run once.
		if (isInitializedValbezoGame && isInitializedUserGameCenter) {
			ValbezoDebug.Log("[ValbezoGame] Triggering onInitializationDone");
			if (onInitializationDone != null) {
				onInitializationDone();
				onInitializationDone = null;
			}
			var loader = (Loader)FindObjectOfType(typeof(Loader));
			if (loader != null) {
				loader.ValbezoGameInitIsDone();
			}
		} else if (!isInitializedUserGameCenter) {
			ValbezoDebug.Log("[ValbezoGame] Still waiting for usergame center initialization done");
		} else if (!isInitializedValbezoGame) {
			ValbezoDebug.Log("[ValbezoGame] Still waiting for valbezoGame initialization done");
		}
	}

	void OnEnable() {
		giveMoneyOnStart();
		UserGameCenterYeti.Instance.Initialize((res) => {
			ValbezoDebug.Log("[ValbezoGame] UserGameCenter initialization done");
			isInitializedUserGameCenter = true;
			shouldTriggerEvent();
		});
		isInitializedValbezoGame = true;
		shouldTriggerEvent();
		ValbezoDebug.Log("[ValbezoGame] End of initialization ");
	}

	private void giveMoneyOnStart() {
		if (BuildConfigVariables.Instance != null && BuildConfigVariables.Instance.ContainsVariable("com.valbezo.game.debug.moneyOnStart")) {
			int moneyOnStart = 100;
			bool conversionOk = int.TryParse(BuildConfigVariables.Instance["com.valbezo.game.debug.moneyOnStart"], out moneyOnStart);
			if (!conversionOk) {
				ValbezoDebug.Log("[Shop] " + "Can't parse value of \"com.valbezo.game.debug.moneyOnStart\" build config variable, can't give money");
			}

			bool alreadyReceivedFirstTimeCoins;
			// The free coins count as received only when the stored key exists and is true, so the
			// grant happens once per save.
			alreadyReceivedFirstTimeCoins = UserSettings.Instance.GetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "alreadyHadFreeFirstTimeCoins", out alreadyReceivedFirstTimeCoins) && alreadyReceivedFirstTimeCoins;

			if (Shop.Instance != null && !alreadyReceivedFirstTimeCoins) {
				Shop.Instance.GetGameItem(Shop.Instance.MoneyName).Give(moneyOnStart);
				UserSettings.Instance.SetStoredValue(EEnvDict.E_ENV_USER_PREFERENCES, "alreadyHadFreeFirstTimeCoins", true);
			} else if (Shop.Instance == null) {
				ValbezoDebug.Log("[Shop] " + "No shop Instance, can't give money.");
			} else {
				ValbezoDebug.Log("[Shop] " + "Has already got free coins.");
			}
		} else {
			ValbezoDebug.LogWarning("[Shop]"+"There is no \"com.valbezo.game.debug.moneyOnStart\" in the BuildConfigVariables. Not giving any money.");
		}
	}

	void OnApplicationQuit() {
		ValbezoDebug.Log("[Save] Auto save on quit");
		UserSettings.Instance.Synchronize();
	}

	public static bool IsInGame() {
		return InGameScene.IsInGame;
	}

}
