/*
 * Drives the in-game HUD while its scene runs. Awake registers this component on the scene so
 * Instance can find it. OnEnable shows the current score, hit points and power counts and
 * subscribes to their change events, and OnDisable removes those handlers. OnTriangle and OnSneeze
 * spend one owned power and launch it; when none is owned they show a popup and attach a one-shot
 * handler that launches the power once a purchase changes the count. Menu state changes received
 * after Init switch panels. Launching a power slides the anchored HUD away with position tweens,
 * and the power's end event slides it back.
 */
using UnityEngine;

public class InGameYetiScreen : MonoBehaviour
{
	/// <summary>
	/// Static, so it is shared by every instance; Instance returns null until some Awake has stored
	/// it.
	/// </summary>
	private static InGameScene.InGameSceneAccessor _accessor = null;
	
	public static InGameYetiScreen Instance
	{
		get
		{
			// Returns whatever HUD the last Awake stored on the scene, not necessarily this
			// object.
			return (_accessor == null ? null : _accessor.InGameSceneInstance.InGameHUDInstance);
		}
	}
	
	// Use this for initialization
	void Awake ()
	{
		// Storing this on the scene in Awake makes Instance resolvable before OnEnable and Start
		// of other objects run.
		_accessor = InGameScene.GetInGameSceneAccessor();
		_accessor.InGameSceneInstance.InGameHUDInstance = this;
	}
	
	public void	Init()
	{
		// Only after Init does OnDestroy remove the state-switch handler; without Init, panel
		// switching never follows the menu state.
		_registeredOnExitScene = true;
		MenuYeti.switchingStateEvent += ChangeStatePause;
		_arrowSprite.enabled = false;
	}
	
	void OnEnable()
	{
		Crate.RewardHasBeenEarnedEvent				+= CrateEarned;
		CollectionManager.ACollectionHasBeenEarnedEvent	+= CollectionEarned;
		
		WaveManager.MissionHasFinishedEvent			+= DisplayDefeatScreen;
		
		// Must run before ChangeLifePoint is subscribed, because that handler compares against the
		// _currentLife set here.
		InitSpriteLifes();
		Yeti.Instance.HitPointHasChanged				+= ChangeLifePoint;
		
		ScoreManager.Instance.PointsHaveBeenEarnedEvent	+= ChangeNbPoints;
		_pointsLabel.text				= ScoreManager.Instance.NbPoints.ToString();
		
		// Labels are filled from the current counts here because the change events only report
		// later changes.
		DisplayNbPower(_triangleLabel, Valbezo.Shop.Instance.GetGameItem("Triangle").OwnedCount);
		DisplayNbPower(_sneezeLabel, Valbezo.Shop.Instance.GetGameItem("Sneeze").OwnedCount);
		
		Valbezo.Shop.Instance.GetGameItem("Sneeze").OwnedCountHasChanged += SneezeOwnedCountHasChanged;
		Valbezo.Shop.Instance.GetGameItem("Triangle").OwnedCountHasChanged += TriangleOwnedCountHasChanged;
	}
	
	void TriangleOwnedCountHasChanged (Valbezo.GameItem item, int oldCount, int newCount)
	{
		DisplayNbPower(_triangleLabel, newCount);
	}
	
	void SneezeOwnedCountHasChanged (Valbezo.GameItem item, int oldCount, int newCount)
	{
		DisplayNbPower(_sneezeLabel, newCount);
	}
	
	public void EnableArrowSprite(bool state)
	{
		_arrowSprite.enabled = state;
	}
	
	void CollectionEarned(CollectionManager.CollectionInfo info)
	{
		if (_floatingTextCollectiblePrefab != null)
		{
			Transform parent = UICamera.mainCamera.GetComponentInChildren<AnchorCenter>().transform;
			string name = ValbezoLocManager.GetLocalisation("Title_" + info.Name);
			NotificationsManager.AskForFloatingText(_floatingTextCollectiblePrefab, parent, new object[] { name, "Boxer_" + info.Name });
		}
	}
	
	void CrateEarned(Crate sender, CratePattern.ERewardType eRewardType, int amount)
	{
		// The flag is saved before CheckAchievement2 runs, so the reward just earned already
		// counts toward that check.
		SaveCollectibleEarned(eRewardType);
		CheckAchievement2();
		if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_HEALTH)
		{
			++_lifesEarned;
			// _lifesEarned is cleared only by InitForAchievement, so this counts health rewards
			// since the menu was last entered.
			if (_lifesEarned >= StaticGameData.achievement10heart)
			{
				Valbezo.UserGameCenterYeti.Instance.UnlockAchievements(Valbezo.EAchievementsYeti.E_ACHIEVEMENT_10);
			}
		}
	}

	/// <summary>
	/// Counts reward types whose "earned" key is present in user preferences. The achievement
	/// unlocks only when every enum value has one: with four values and three stored keys, nb is 3
	/// and nothing unlocks.
	/// </summary>
	private void CheckAchievement2()
	{
		int nb = 0;
		foreach (CratePattern.ERewardType type in System.Enum.GetValues(typeof(CratePattern.ERewardType)))
		{
			int earnedFlag = 0;
			if (Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_ENV_USER_PREFERENCES, type.ToString() + "earned", out earnedFlag))
			{
				++nb;
			}
		}
		if (nb == System.Enum.GetValues(typeof(CratePattern.ERewardType)).Length)
		{
			Valbezo.UserGameCenterYeti.Instance.UnlockAchievements(Valbezo.EAchievementsYeti.E_ACHIEVEMENT_02);
		}
	}

	void SaveCollectibleEarned(CratePattern.ERewardType type)
	{
		int value = 0;
		string key = type.ToString() + "earned";
		// The key is written as 1 only while it is absent, so the flag is set once and never
		// rewritten by later rewards of the same type.
		if (!Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_ENV_USER_PREFERENCES, key, out value))
		{
			Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_ENV_USER_PREFERENCES, key, 1);
		}
	}
	
	void OnDestroy()
	{
		// Skipped when Init never ran, because then the state-switch handler was never added.
		if (_registeredOnExitScene)
		{
			OnStartExitScene();
		}
	}

	void OnStartExitScene()
	{
		MenuYeti.switchingStateEvent -= ChangeStatePause;
		_registeredOnExitScene = false;
	}

	void OnDisable()
	{
		Crate.RewardHasBeenEarnedEvent					-= CrateEarned;
		CollectionManager.ACollectionHasBeenEarnedEvent	-= CollectionEarned;
		
		WaveManager.MissionHasFinishedEvent				-= DisplayDefeatScreen;
		
		// Null checks let the remaining removals still run when the Yeti or score singleton no
		// longer exists.
		if (Yeti.Instance != null)
		{
			Yeti.Instance.HitPointHasChanged				-= ChangeLifePoint;
		}
		
		if (ScoreManager.Instance != null)
		{
			ScoreManager.Instance.PointsHaveBeenEarnedEvent	-= ChangeNbPoints;
		}

		
		
		Valbezo.Shop.Instance.GetGameItem("Sneeze").OwnedCountHasChanged -= SneezeOwnedCountHasChanged;
		Valbezo.Shop.Instance.GetGameItem("Triangle").OwnedCountHasChanged -= TriangleOwnedCountHasChanged;
	}
	
		// Update is called once per frame
	void Update ()
	{
		// Unlocks at most once per component lifetime, and only when the multiplier equals the
		// threshold exactly.
		if (!_savedAchievementOnce && PowerUpManager.Instance.Multiplier == StaticGameData.achievement11multiplier)
		{
			_savedAchievementOnce = true;
			Valbezo.UserGameCenterYeti.Instance.UnlockAchievements(Valbezo.EAchievementsYeti.E_ACHIEVEMENT_11);
		}
		// Rewritten every frame: for a multiplier of 3 the label reads "x3", red while the
		// multiplier is active and black otherwise.
		_multiplierLabel.text = "x" + PowerUpManager.Instance.Multiplier.ToString();

		if (PowerUpManager.Instance.IsInMultiplier)
			_multiplierLabel.color = Color.red;
		else
			_multiplierLabel.color = Color.black;

		
	}

	void onSwitchStartExit()
	{
		FinishDismiss();
	}
	
	void ChangeNbPoints(int pointsEarned, int currentMultiplicator, Hittable deadHittable)
	{
		_pointsLabel.text = ScoreManager.Instance.NbPoints.ToString();
	}
	
	void ChangeLifePoint(Hittable hit)
	{
		// Changes only the sprite at the old boundary. With _currentLife 3, a drop to 2 hides
		// _lifesSprite[2] and a rise to 4 shows _lifesSprite[3].
		int life = Yeti.Instance.hitPointProperties.hitPoint;

		if (_currentLife > life)
		{
			_lifesSprite[_currentLife-1].enabled = false;
		}
		else if (_currentLife < life)
		{
			_lifesSprite[_currentLife].enabled = true;
		}
		_currentLife = life;
	}
	
	void InitSpriteLifes()
	{
		_currentLife = Yeti.Instance.hitPointProperties.hitPoint;
		// Sprite i-1 is shown when i is within the current hit points. With six sprites and 4 hit
		// points, indices 0 to 3 show and 4 and 5 hide. The empty frames follow maxHitPoint the
		// same way.
		for (int i = 1; i <= _lifesSprite.Length; ++i)
		{
			if (i <= _currentLife)
			{
				_lifesSprite[i-1].enabled = true;
			}
			else
			{
				_lifesSprite[i-1].enabled = false;
			}
		}
		for (int i = 1; i <= _lifesSpriteEmpty.Length; ++i)
		{
			if (i <= Yeti.Instance.hitPointProperties.maxHitPoint)
			{
				_lifesSpriteEmpty[i-1].enabled = true;
			}
			else
			{
				_lifesSpriteEmpty[i-1].enabled = false;
			}
		}
	}	
	
	public void DisplayVictoryTuto(bool bVictory)
	{
		// Set even outside easy levels, so OnPause refuses afterwards until a continue or a return
		// to the game clears it.
		_hasLost = true;
		if (MenuYeti.Instance.IsInEasyLevel)
		{
			MenuYeti.Instance.GoToMenu();
			NavigationManager.LaunchSwitchStatic(_panelInGame, _menuScorePanel, ETransitionType.ETT_ANIM_PANEL_NEXT_MIDDLE);
			if (!bVictory)
			{
				// On a loss, the mission is surrendered only after the switch to the score panel
				// has been launched.
				WaveManager.Instance.SurrenderMission();
			}
		}
	}

	void DisplayDefeatScreen(bool bVictory, WaveManager.MissionDescription missionDescription)
	{
		if (!MenuYeti.Instance.IsInEasyLevel)
		{
			_hasLost = true;
			// Both handlers are added together, and whichever of the two events fires first
			// removes both.
			WaveManager.ContinueHasBeenUsedEvent		+= HasUsedContinue;
			WaveManager.MissionHasReallyFinishedEvent	+= MissionHasFinished;
			ValbezoDebug.Log("[InGameYetiScreen] displaying defeat screen.");
			NavigationManager.LaunchSwitchStatic(_panelInGame, _panelContinue, ETransitionType.E_TYPE_CENTER_DOWN);
			
		}
	}

	void MissionHasFinished(bool victory, WaveManager.MissionDescription missionDescription)
	{
		WaveManager.ContinueHasBeenUsedEvent -= HasUsedContinue;
		WaveManager.MissionHasReallyFinishedEvent -= MissionHasFinished;
	}
	
	void HasUsedContinue()
	{
		WaveManager.ContinueHasBeenUsedEvent -= HasUsedContinue;
		WaveManager.MissionHasReallyFinishedEvent -= MissionHasFinished;
		// Using a continue clears the loss, so pause and the leave-game transition work again.
		_hasLost = false;
	}
	
	void ChangeStatePause(MenuYeti.EState begin, MenuYeti.EState end)
	{
		// Checked in order: arriving in game, then entering the menu, then leaving the game. The
		// last case is skipped while paused or lost, because OnPause and DisplayDefeatScreen
		// already switch away from the in-game panel themselves.
		if (end == MenuYeti.EState.IN_GAME)
		{
			ValbezoDebug.LogWarning("[InGameYetiSreen][YOFD-74] receiving event : arriving in-game! NavigationManager.IsSwitching? " + NavigationManager.IsSwitching);
			_hasLost = false;
			NavigationManager.LaunchSwitchStatic(null, _panelInGame, ETransitionType.ETT_ANIM_PANEL_PREVIOUS_MIDDLE);
		}
		else if (end == MenuYeti.EState.IN_MENU)
		{
			InitForAchievement();
		}
		else if (begin == MenuYeti.EState.IN_GAME && !InGameScene.Paused && !_hasLost)
		{
			ValbezoDebug.LogWarning("[InGameYetiSreen][YOFD-74] receiving event : leaving in-game! NavigationManager.IsSwitching? " + NavigationManager.IsSwitching);
			NavigationManager.LaunchSwitchStatic(_panelInGame, null, ETransitionType.E_TYPE_CENTER_DOWN);
		}
		else
		{
			ValbezoDebug.LogWarning("[InGameYetiSreen][YOFD-74] receiving event BUT NO CASE apply!");
		}
	}
	
	/// <summary>
	/// Resets the per-game counters and the stored achievement-4 value whenever the menu is
	/// entered.
	/// </summary>
	void InitForAchievement()
	{
		_lifesEarned = 0;
		_useSneezeThisGame = false;
		_useTriangleThisGame = false;
		Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_ENV_USER_PREFERENCES, "ClimbersFreezeAchievement4", 0);
	}

	private void DisplayNbPower(UILabel label, int nb)
	{
		label.text = nb.ToString();
	}
	
	private void AnimationTriangleEnd()
	{
		Triangle.AnimationTriangleEndEvent -= AnimationTriangleEnd;
		DismissHUDInGame(false);
	}
	
	private void AnimationSneezeEnd()
	{
		Sneeze.AnimationSneezeEndEvent -= AnimationSneezeEnd;
		DismissHUDInGame(false);
	}
	
	public void OnTriangle()
	{
		// Only one power may run at a time: a launched sneeze blocks the triangle.
		if (Sneeze.Instance.Launched)
		{
			ValbezoDebug.LogError("[InGameYetiScreen] Attempting to launch triangle while sneeze is launched!");
			return;
		}
		Valbezo.GameItem item = Valbezo.Shop.Instance.GetGameItem("Triangle");
		if (item.IsOwned)
		{
			// The label is updated from the computed count before the item itself is changed.
			int nb = item.OwnedCount - 1;
			DisplayNbPower(_triangleLabel, nb);
			item.SetOwnedCount(nb);
			UseSuperPowerTriangle();
		}
		else
		{
			// Toggles the pause state around the no-power popup.
			InGameScene.Paused = !InGameScene.Paused;

			string[] args = { "Triangle" };
			
			NotificationsManager.AskForPopup(_noSuperPower, this.transform, args);
			// The flag stops repeated taps from attaching the purchase handler twice;
			// UnSubscribePowerPurchase removes it once every popup has finished.
			if (!_hasSubscribedTriangle)
			{
				_hasSubscribedTriangle = true;
				item.OwnedCountHasChanged += LaunchSuperPowerAfterPurchase;
				NotificationsManager.AllPopupAreFinished += UnSubscribePowerPurchase;
			}
		}
	}

	/// <summary>
	/// Removes whichever purchase handlers are still pending and clears their flags, so a later
	/// purchase outside the popup launches nothing.
	/// </summary>
	void UnSubscribePowerPurchase()
	{
		NotificationsManager.AllPopupAreFinished -= UnSubscribePowerPurchase;

		if (_hasSubscribedSneeze)
		{
			_hasSubscribedSneeze = false;
			Valbezo.Shop.Instance.GetGameItem("Sneeze").OwnedCountHasChanged -= LaunchSuperPowerAfterPurchase;
		}
		if (_hasSubscribedTriangle)
		{
			_hasSubscribedTriangle = false;
			Valbezo.Shop.Instance.GetGameItem("Triangle").OwnedCountHasChanged -= LaunchSuperPowerAfterPurchase;
		}
	}

	public void OnSneeze()
	{
		if (Triangle.Instance.Launched)
		{
			ValbezoDebug.LogError("[InGameYetiScreen] Attempting to launch sneeze while triangle is launched!");
			return;
		}
		Valbezo.GameItem item = Valbezo.Shop.Instance.GetGameItem("Sneeze");
		if (item.IsOwned)
		{
			int nb = item.OwnedCount - 1;
			DisplayNbPower(_sneezeLabel, nb);
			item.SetOwnedCount(nb);
			UseSuperPowerSneeze();
		}
		else
		{
			InGameScene.Paused = !InGameScene.Paused;
			string[] args = { "Sneeze" };
			NotificationsManager.AskForPopup(_noSuperPower, this.transform, args);
			if (!_hasSubscribedSneeze)
			{
				_hasSubscribedSneeze = true;
				item.OwnedCountHasChanged += LaunchSuperPowerAfterPurchase;
				NotificationsManager.AllPopupAreFinished += UnSubscribePowerPurchase;
			}
		}
	}

	/// <summary>
	/// Runs on any owned-count change of the item it was attached to. It detaches itself first,
	/// launches the power matching the item name (any name other than "Sneeze" launches the
	/// triangle), then spends one. Buying 3 leaves the count at 2 after the launch.
	/// </summary>
	void LaunchSuperPowerAfterPurchase(Valbezo.GameItem item, int oldCount, int newCount)
	{
		if (_hasSubscribedSneeze || _hasSubscribedTriangle)
			item.OwnedCountHasChanged -= LaunchSuperPowerAfterPurchase;

		if (item.Name == "Sneeze")
		{
			_hasSubscribedSneeze = false;
			UseSuperPowerSneeze();
		}
		else
		{
			_hasSubscribedTriangle = false;
			UseSuperPowerTriangle();
		}

		item.SetOwnedCount(item.OwnedCount - 1);
	}
	
	/// <summary>
	/// Both flags are set during one game and cleared by InitForAchievement, so the achievement
	/// needs both powers between two menu visits.
	/// </summary>
	void CheckAchievement3()
	{
		if (_useSneezeThisGame && _useTriangleThisGame)
		{
			Valbezo.UserGameCenterYeti.Instance.UnlockAchievements(Valbezo.EAchievementsYeti.E_ACHIEVEMENT_03);
		}
	}
	
	void UseSuperPowerTriangle()
	{
		// The flag is set before the check, so this use already counts toward achievement 3.
		_useTriangleThisGame = true;
		CheckAchievement3();
		Triangle.Instance.LaunchPowerTriangle();
		// The end handler removes itself when it runs, so each launch adds exactly one handler.
		Triangle.AnimationTriangleEndEvent += AnimationTriangleEnd;
		DismissHUDInGame(true);
	}
	
	void UseSuperPowerSneeze()
	{
		_useSneezeThisGame = true;
		CheckAchievement3();
		Sneeze.Instance.LaunchPowerSneeze();
		Sneeze.AnimationSneezeEndEvent += AnimationSneezeEnd;
		DismissHUDInGame(true);
	}
	
	private void InitAnchorTweeners()
	{
		// Runs only once, because a second pass would add the offset again.
		if (_dismisserInit)
			return;
		
		foreach(UIAnchor anchor in GetComponentsInChildren<UIAnchor>())
		{
			TweenPosition tween = anchor.GetComponent<TweenPosition>();
			tween.from = anchor.transform.localPosition;
			// Turns each tween's offset into absolute positions: an anchor at (0,300) with to
			// (0,200) gets from (0,300) and to (0,500).
			tween.to = anchor.transform.localPosition + tween.to;
		}
		_dismisserInit = true;
	}
	
	private void DismissHUDInGame(bool dismiss)
	{
		InitAnchorTweeners();
		foreach(UIAnchor anchor in GetComponentsInChildren<UIAnchor>())
		{
			// Anchors are disabled so they do not reposition the widgets while the tweens move
			// them.
			anchor.enabled = false;
			TweenPosition tween = anchor.GetComponent<TweenPosition>();
			tween.enabled = true;
			// Plays forward to slide the HUD away and in reverse to bring it back; each started
			// tween adds one to _dismissedCount.
			tween.Play(dismiss);
			tween.Reset();
			_dismissedCount++;
		}
		_dismissed = dismiss;
	}
	
	private void FinishDismiss()
	{
		// One call is expected per finished tween: with three anchors the count goes 3, 2, 1, 0,
		// and only at zero are the tweens stopped.
		_dismissedCount--;
		if (_dismissedCount == 0)
		{
			foreach(UIAnchor anchor in GetComponentsInChildren<UIAnchor>())
			{
				// Anchors are re-enabled only after a restore; after a dismiss they stay off so
				// the HUD remains out of view.
				if (!_dismissed)
					anchor.enabled = true;
				TweenPosition tween = anchor.GetComponent<TweenPosition>();
				tween.enabled = false;
			}
		}
	}
	
	void DisableAWeaponHud(UIFilledSprite weaponLoadingBar)
	{
		if (weaponLoadingBar)
			weaponLoadingBar.enabled = false;
	}
	
	public void OnPause()
	{
		// Pause is refused while a popup is shown or after a loss, since those states already own
		// the panel switch.
		if (NotificationsManager.DisplayingPopup)
		{
			ValbezoDebug.LogWarning("[InGameYetiScreen] Attempting pause while a popup is displayed.");
			return;
		}
		if (_hasLost)
		{
			ValbezoDebug.LogWarning("[InGameYetiScreen] Attempting pause while has lost.");
			return;
		}
		InGameScene.Paused = true;
		NavigationManager.LaunchSwitchStatic(_panelInGame, _panelPause, ETransitionType.E_TYPE_CENTER_DOWN);
	}
	
	void OnApplicationPause(bool pause)
	{
		// Unity calls this with true when the application loses focus; the game pauses unless it
		// is already paused.
		if (pause && !InGameScene.Paused)
		{
			OnPause();
		}
	}
	
	[SerializeField]
	private UIPanel							_menuScorePanel;
	
	[SerializeField]
	private UIPanel							_panelInGame;
	[SerializeField]
	
	private UIPanel							_panelPause;
	[SerializeField]
	
	private NoSuperPowerLeftYetiPopup		_noSuperPower;
	[SerializeField]
	
	private UIPanel							_panelContinue;
	[SerializeField]
	
	private UILabel							_pointsLabel;
	[SerializeField]
	
	private UILabel							_multiplierLabel;
	[SerializeField]
	
	private UILabel							_sneezeLabel;
	[SerializeField]
	
	private UILabel							_triangleLabel;
	[SerializeField]
	
	private UISprite[]						_lifesSprite = new UISprite[6];
	[SerializeField]
	
	private UISprite[]						_lifesSpriteEmpty = new UISprite[6];
	
	[SerializeField]
	private UISprite						_arrowSprite;
	
	private int								_currentLife;
	private int								_lifesEarned;
	private bool							_registeredOnExitScene;
	
	/// <summary>
	/// Set on defeat or tutorial end; blocks OnPause and the leave-game transition.
	/// </summary>
	private bool							_hasLost;
	private bool							_hasSubscribedSneeze;
	private bool							_hasSubscribedTriangle;
	private bool							_savedAchievementOnce = false;
	private bool							_useSneezeThisGame;
	private bool							_useTriangleThisGame;
	
	[SerializeField]
	private SkippableFloatingText			_floatingTextCollectiblePrefab;
	
	private	bool							_dismissed;
	/// <summary>
	/// Number of tweens started by DismissHUDInGame that have not yet reached FinishDismiss.
	/// </summary>
	private int								_dismissedCount;
	private bool							_dismisserInit;
}
