/*
 * Runs the treasure-loot and shop tutorials on top of a TutoManager, reacting to static game
 * events instead of polling. Start subscribes to those events, and a bool flag records each
 * subscription so OnStartExitScene (at scene exit, or from OnDestroy) can detach whatever is still
 * attached. In the treasure flow, a big-dollar crate drop starts a timed wait, then a popup
 * appears, and earning that reward finishes the tutorial. In the shop flow, the mission result is
 * recorded first. The score screen then limits its buttons to the shop, the shop limits its
 * buttons to buying, and owning the stalactite item finishes both shop tutorials.
 */
using UnityEngine;
using System;
using Valbezo;
using Valbezo.Game;
using System.Collections.Generic;

public class TutoYetiBoth : MonoBehaviour
{
    [SerializeField]
    private AbstractValbezoPopup _popupTuto;

    [SerializeField]
    private Transform tranformHUD;

    bool _registeredOnExitSceneTuto;
    bool _registeredCrateEarned;
    bool _registeredCrateDroped;
    bool _registeredOnShouldTutoShop;
    bool _registeredStateEvent;
    bool _registeredOnStalactite;

    [SerializeField]
    private TutoManager _tutoManager;

    bool _victory;

    /// <summary>
    /// Blocks a second delayed popup from being queued while one is already counting down.
    /// </summary>
    bool _isWaitingTreasure;
    [SerializeField]
    private float _timeBeforePopupTreasure = 5;

    string _currentPopupTutoName = string.Empty;

    void OnDestroy()
    {
        if (_registeredOnExitSceneTuto)
        {
            this.OnStartExitScene();
        }
    }

    public void Start()
    {
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;

        // Set even when the shop tutorial is already finished and nothing was subscribed, so exit
        // cleanup always tries the shop removals.
        _registeredOnShouldTutoShop = true;
        if (_tutoManager.ShouldLaunchTuto("hasFinishedTutoGoToShop"))
        {
            ScoreYetiScreen.ShouldDisplayTutoShop += DisplayTutoGoToShop;
            WaveManager.MissionHasReallyFinishedEvent += BeforeDisplayTutoGoToShop;
        }

        _registeredCrateDroped = true;
        CrateManager.ACrateHasBeenDroped += LaunchPopupTreasure;
        _registeredOnExitSceneTuto = true;

        // The menu-state handler is only attached when the scene is not already in game.
        if (!InGameScene.IsInGame)
        {
            MenuYeti.switchingStateEvent += ChangeStatePause;
            _registeredStateEvent = true;
        }
    }

    private void DisplayPopupWithInfos(string tutoName)
    {
        // picks orrect PopupTutoInfo given a name (it has to be perfectly named)
        StaticGameData.PopupTutoInfo popupInfo = StaticGameData.PopupTuto[Array.FindIndex<StaticGameData.PopupTutoInfo>(StaticGameData.PopupTuto, delegate(StaticGameData.PopupTutoInfo popup) { return popup.name.Equals(tutoName); })];

        //DISPLAY POPUP 
        string[] parameters = new string[] { popupInfo.sprite, popupInfo.title, popupInfo.desc};
        _currentPopupTutoName = tutoName;
        // PopupDisplayed is passed as the dismissal callback, so it runs when the popup goes away,
        // not when it first appears.
        _tutoManager.DisplayPopup(_popupTuto, tranformHUD, parameters, PopupDisplayed);
    }

    private void LaunchPopupTreasure(CratePattern.ERewardType eRewardType)
    {
        if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_BIG_DOLLARS)
        {
            DisplayPopupTreasure();
        }
    }

    private void ChangeStatePause(MenuYeti.EState begin, MenuYeti.EState end)
    {
        // Its only job is to detach itself once the menu reaches the in-game state.
        if (end == MenuYeti.EState.IN_GAME)
        {
            _registeredStateEvent = false;
            MenuYeti.switchingStateEvent -= ChangeStatePause;
        }
    }

    #region TutoCallBacks

    private void PopupDisplayed()
    {
        // Only these four names are marked finished on dismissal, for example "Climber" stores
        // "hasFinishedTutoClimber". "Shop" and "LootTreasure" are finished by their own completion
        // handlers.
        if (_currentPopupTutoName == "Climber" || _currentPopupTutoName == "PowerUp" || _currentPopupTutoName == "Mission" || _currentPopupTutoName == "WinFirst")
        {
            _tutoManager.FinishTuto("hasFinishedTuto" + _currentPopupTutoName);
        }
    }

    private void BeforeDisplayTutoGoToShop(bool bVictory, WaveManager.MissionDescription missionDescription)
    {
        // Detaches after the first mission end, so only that result is kept in _victory.
        WaveManager.MissionHasReallyFinishedEvent -= BeforeDisplayTutoGoToShop;
        _victory = bVictory;
    }

    private void DisplayTutoGoToShop()
    {
        ScoreYetiScreen.ShouldDisplayTutoShop -= DisplayTutoGoToShop;
        // The shop tutorial is offered only after a win, with the flag unset, at least 40 money
        // and the stalactite item not owned. Otherwise only the play-again button stays enabled.
        if (_victory && _tutoManager.ShouldLaunchTuto("hasFinishedTutoGoToShop") && Valbezo.Shop.Instance.CurrentMoney >= 40 && !Valbezo.Shop.Instance.GetGameItem("StalactiteLevel1").IsOwned)
        {
            ScoreYetiScreen.Instance.EnableAllButtons(false);
            ScoreYetiScreen.Instance.EnableSpecificButton(true, "Button_Shop");
            ScoreYetiScreen.Instance.EnableArrowSprite(true);
            ScoreYetiScreen.Instance.ActivateTutoShop();
            ScoreYetiScreen.GoToShopDuringTuto += DisplayTutoShop;
        }
        else
        {
            ScoreYetiScreen.Instance.EnableAllButtons(false);
            ScoreYetiScreen.Instance.EnableSpecificButton(true, "Button_PlayAgain");
            ScoreYetiScreen.Instance.EnableArrowSprite(false);
        }
    }

    private void DisplayTutoShop()
    {
        DisplayPopupWithInfos("Shop");
        ShopYetiScreen.Instance.ItemToOpenFirst = "StalactiteLevel1";
        ShopYetiScreen.Instance.EnableAllButtonsExceptParam(false, "Button_Buy");
        _registeredOnStalactite = true;
        // Completion waits for a change in the stalactite's owned count, not for the popup to
        // close.
        Shop.Instance.GetGameItem("StalactiteLevel1").OwnedCountHasChanged += StalactiteHasBeenOwned;
    }

    private void StalactiteHasBeenOwned(GameItem item, int oldCount, int newCount)
    {
        _registeredOnStalactite = false;
        Shop.Instance.GetGameItem("StalactiteLevel1").OwnedCountHasChanged -= StalactiteHasBeenOwned;
        // Brings back the shop buttons that DisplayTutoShop turned off.
        ShopYetiScreen.Instance.EnableAllButtonsExceptParam(true, "Button_Buy");
        this._tutoManager.FinishTuto("hasFinishedTutoGoToShop");
        this._tutoManager.FinishTuto("hasFinishedTutoShop");
        var recordParams = new Dictionary<string, string>();
        AnalitycsObserver.AddGameplayInfos(ref recordParams);
        Analytics.instance.LogEvent("progressTutorialFinished07_Shop", recordParams);
    }

    private void DisplayPopupTreasure()
    {
        if (_tutoManager.ShouldLaunchTuto("hasFinishedTutoLootTreasure") && !_isWaitingTreasure)
        {
            _isWaitingTreasure = true;
            _tutoManager.Wait(_timeBeforePopupTreasure, DisplayFirstPopupTreasure);
            // Guards against adding the earned handler twice when several treasures drop before
            // one is looted.
            if (!_registeredCrateEarned)
            {
                _registeredCrateEarned = true;
                Crate.RewardHasBeenEarnedEvent += TreasureHasBeenEarned;
            }
        }
    }

    private void DisplayFirstPopupTreasure()
    {
        _isWaitingTreasure = false;
        DisplayPopupWithInfos("LootTreasure");
    }

    private void TreasureHasBeenEarned(Crate sender, CratePattern.ERewardType eRewardType, int amount)
    {
        if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_BIG_DOLLARS)
        {
            _tutoManager.FinishTuto("hasFinishedTutoLootTreasure");
            var recordParams = new Dictionary<string, string>();
            AnalitycsObserver.AddGameplayInfos(ref recordParams);
            Analytics.instance.LogEvent("progressTutorialFinished03_Treasure", recordParams);
            _tutoManager.DisplayYetiLike();
            // Detaches both crate handlers so the treasure tutorial does not start again in this
            // scene.
            if (_registeredCrateDroped)
            {
                _registeredCrateDroped = false;
                CrateManager.ACrateHasBeenDroped -= LaunchPopupTreasure;
            }
            if (_registeredCrateEarned)
            {
                _registeredCrateEarned = false;
                Crate.RewardHasBeenEarnedEvent -= TreasureHasBeenEarned;
            }
        }
    }

    #endregion

    #region Delegates

    private void OnStartExitScene()
    {
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;

        if (_registeredCrateDroped)
        {
            CrateManager.ACrateHasBeenDroped -= LaunchPopupTreasure;
        }
        if (_registeredCrateEarned)
        {
            Crate.RewardHasBeenEarnedEvent -= TreasureHasBeenEarned;
        }

        _registeredOnExitSceneTuto = false;
        if (_registeredStateEvent)
        {
            MenuYeti.switchingStateEvent -= ChangeStatePause;
        }
        if (_registeredOnStalactite)
        {
            Shop.Instance.GetGameItem("StalactiteLevel1").OwnedCountHasChanged -= StalactiteHasBeenOwned;
        }
        // Also removes the go-to-shop handler, which is only attached when the score screen
        // activated the shop tutorial.
        if (_registeredOnShouldTutoShop)
        {
            ScoreYetiScreen.ShouldDisplayTutoShop -= DisplayTutoGoToShop;
            WaveManager.MissionHasReallyFinishedEvent -= BeforeDisplayTutoGoToShop;
            ScoreYetiScreen.GoToShopDuringTuto -= DisplayTutoShop;
        }
    }
    #endregion
}
