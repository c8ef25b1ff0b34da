/*
 * Runs one-time in-game tutorial steps for a mountain level: stalactite, loot crate, big waves,
 * new character types and the go-to-triangle super power. ExtraStart subscribes to static wave,
 * crate, scene and menu events. Each handler checks its step with ShouldLaunchTuto, schedules a
 * delay with Wait, shows a popup, locks or unlocks weapon inputs, then calls FinishTuto and logs
 * an analytics event. The _registered flags record which conditional handlers are attached, so
 * OnStartExitScene (or OnDestroy, if exit never came) can detach them. The triangle step is a
 * chain: tutorial waves schedule the hint, a resume shows the triangle step, a Triangle count
 * change ends it, and a finished triangle shows the praise.
 */
using System;
using System.Collections.Generic;
using Valbezo;
using UnityEngine;

public class TutoYetiMontain2 : TutoManager {
    #region Editor Fields

    [SerializeField] private AbstractValbezoPopup _bigWavesPopup;
    [SerializeField] private AbstractValbezoPopup _popupTuto;
    [SerializeField] private AbstractValbezoPopup _stalactitePopup;
    
    /// <summary>
    /// Parent transform passed to every DisplayPopup call in this class.
    /// </summary>
    [SerializeField] private Transform tranformHUD;
    #endregion

    
    #region private Fields

    /// <summary>
    /// Set once ExtraStart has subscribed, cleared by OnStartExitScene; OnDestroy reads it so
    /// cleanup runs exactly once.
    /// </summary>
    private bool _registeredOnExitSceneTuto;
    private bool _registeredCrateDroped;
    private bool _registeredStateEvent;
    private bool _registeredOnStalactite;
    private bool _registeredCrateEarned;
    private bool _registeredTriangleKilled;
    private bool _registeredTriangleBuy;
    private bool _registeredTriangleResume;
    /// <summary>
    /// Written by ANewCharacterHasAppeared and read after a delay by DisplayPopupNewCharacter; it
    /// is never reset, so a character type outside the three handled ones leaves the previous name
    /// in place.
    /// </summary>
    private string _tutoName = string.Empty;
    private string _currentPopupTutoName = string.Empty;
    
    /// <summary>
    /// Number of E_TUTO special waves seen in this scene.
    /// </summary>
    private int _countTuto;

    [SerializeField] private float _timeBeforePopupStalactite = 5;
    /// <summary>
    /// Interval after which DisplayPopupStalactite reschedules itself while the stalactite step is
    /// still unfinished.
    /// </summary>
    [SerializeField] private float _timeBetweenPopupStalactite = 5;
    [SerializeField] private float _timeBeforePopupLoot = 5;
        
    [SerializeField] private float _timeBeforePopupBigWaves = 5;
    [SerializeField] private float _timeBeforeNewCharater = 5;
    /// <summary>
    /// The go-to-triangle hint is scheduled once _countTuto reaches this value.
    /// </summary>
    [SerializeField] private int _nbWaveTutoForGotToTriangle = 2;
    [SerializeField] private float _timeBeforePopupGoToTriangle = 5;
    
    /// <summary>
    /// HUD buttons hidden during the triangle step, kept so EnablePreviouslyDeactivatedButtons can
    /// show exactly those again.
    /// </summary>
    private List<GameObject> _deactivatedButtons = new List<GameObject>();
    #endregion

    #region override property
    public override bool MissionIsNotLoosable {
        get { return false; }
    }

    public override bool MissionIsATuto {
        get { return false; }
    }
    #endregion

    #region Local & OverrideInherited Methods
    /// <summary>
    /// If the scene is destroyed before the exit event fired, run the same unsubscription here,
    /// because static events would otherwise keep references to this destroyed instance.
    /// </summary>
    protected override void OnDestroy()
    {
        if (_registeredOnExitSceneTuto)
            OnStartExitScene();
        base.OnDestroy();
    }
    
    /// <summary>
    /// The loot handler is attached only while that step is pending. The stalactite check runs at
    /// once if the game is already in play; otherwise it waits for the menu to switch to IN_GAME.
    /// </summary>
    protected override void ExtraStart() {
        WaveManager.LateSceneIsReadyEvent += EnableInputsAtSceneIsReady;
        
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        
        Wave.SpecialWaveHasStarted += SpecialWaveHasStarted;
        WaveManager.ANewCharacterAppear += ANewCharacterHasAppeared;
        

        if (ShouldLaunchTuto("hasFinishedTutoLootOthers")) {
            CrateManager.ACrateHasBeenDroped += LaunchPopupLoot;
            _registeredCrateDroped = true;
        }

        // From here on, OnDestroy and OnStartExitScene treat the subscriptions above as live.
        _registeredOnExitSceneTuto = true;
          
        if (InGameScene.IsInGame)
            IsInGame();
        else {
            MenuYeti.switchingStateEvent += ChangeStatePause;
            _registeredStateEvent = true;
        }
    }

    /// <summary>
    /// tutoName must match an entry in StaticGameData.PopupTuto, because the FindIndex result is
    /// used directly as the array index. The popup receives sprite, title and desc in that order.
    /// </summary>
    private void DisplayPopupWithInfos(string tutoName) {
        StaticGameData.PopupTutoInfo tutoInfos =
            StaticGameData.PopupTuto[
                Array.FindIndex(StaticGameData.PopupTuto, popup => popup.name.Equals(tutoName))];

        string[] param = {tutoInfos.sprite, tutoInfos.title, tutoInfos.desc};

        _currentPopupTutoName = tutoName;
        DisplayPopup(_popupTuto, tranformHUD, param, PopupDisplayed);
    }
    
    
    /// <summary>
    /// Climber, gunner, fast climber, teleporter and multicolored large waves all schedule the same
    /// big-waves popup; DisplayPopupBigWaves checks its own flag, so it shows only while that step
    /// is unfinished.
    /// </summary>
    private void SpecialWaveHasStarted(Wave sender, WaveManager.ELargeWaveType largeWaveType) {
        if (largeWaveType == WaveManager.ELargeWaveType.E_CLIMBER || (largeWaveType == WaveManager.ELargeWaveType.E_GUNNER ||
             largeWaveType == WaveManager.ELargeWaveType.E_FAST_CLIMBER ||
             largeWaveType == WaveManager.ELargeWaveType.E_TELEPORTER ||
             largeWaveType == WaveManager.ELargeWaveType.E_MULTICOLORED))
            Wait(_timeBeforePopupBigWaves, DisplayPopupBigWaves);
        else if (largeWaveType == WaveManager.ELargeWaveType.E_TUTO) {
            // Counts every tutorial wave, so with _nbWaveTutoForGotToTriangle = 2 the
            // go-to-triangle hint is scheduled on the second and on each later one; that method's
            // own flag checks stop repeats while one is pending and once it is finished.
            _countTuto++;

            if (_countTuto >= _nbWaveTutoForGotToTriangle) {
                Wait(_timeBeforePopupGoToTriangle, DisplayPopupGoToTriangle);
            }
        }
    }

    #endregion
    #region state ingame

    /// <summary>
    /// Only a transition that ends in IN_GAME counts; the handler then detaches itself, so IsInGame
    /// runs once from here.
    /// </summary>
    private void ChangeStatePause(MenuYeti.EState begin, MenuYeti.EState end)
    {
        if (end == MenuYeti.EState.IN_GAME)
        {
            _registeredStateEvent = false;

            MenuYeti.switchingStateEvent -= ChangeStatePause;
            IsInGame();
        }
    }
    
    /// <summary>
    /// The stalactite step starts only when it is unfinished and the shop item StalactiteLevel1 is
    /// owned.
    /// </summary>
    private void IsInGame() {
        if (ShouldLaunchTuto("hasFinishedTutoStalactite") &&
            Shop.Instance.GetGameItem("StalactiteLevel1").IsOwned) {
            Wait(_timeBeforePopupStalactite, DisplayPopupStalactite);
        }
    }

    #endregion

    #region PopUp tuto stalactite
    /// <summary>
    /// One-shot handler that detaches itself first. While the stalactite step is pending, it
    /// disables vertical slide input, so only DisplayPopupStalactite turns that input back on.
    /// </summary>
    private void EnableInputsAtSceneIsReady() {
        WaveManager.LateSceneIsReadyEvent -= EnableInputsAtSceneIsReady;
        
        if (ShouldLaunchTuto("hasFinishedTutoStalactite")) {
            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_SLIDEVERTICAL).EnableInput(false);
        }
    }

    private void PopupDisplayed() {

    }

    #endregion
    
    #region PopUp tuto Triangle
    private void DisplayPopupGoToTriangle() {
        // The flag stops several tutorial waves from subscribing twice while a hint is already
        // waiting for ResumeEvent.
        if (ShouldLaunchTuto("hasFinishedTutoGoToTriangle") && !_registeredTriangleResume) {
            DisplayPopupWithInfos("GoToTriangle");
            
            _registeredTriangleResume = true;
            InGameScene.ResumeEvent += DisplayPopupTriangle;
        }
    }
    
    
        
    // popup triangle
    private void DisplayPopupTriangle() {
        // Detaches itself first, so each scheduled hint leads to at most one triangle step.
        _registeredTriangleResume = false;
        InGameScene.ResumeEvent -= DisplayPopupTriangle;

        
        // The gift of two Sneeze and two Triangle items has its own flag, so it is given once even
        // if the triangle step itself restarts later.
        if (ShouldLaunchTuto("hasFinishedTutoGiveTrianglesAndSneezes")) {
            Shop.Instance.GetGameItem("Sneeze").Give(2);
            Shop.Instance.GetGameItem("Triangle").Give(2);
            
            FinishTuto("hasFinishedTutoGiveTrianglesAndSneezes");
        }
        
        
        if (ShouldLaunchTuto("hasFinishedTutoTriangle")) {
            
            // Inputs are locked and the scene is paused before the buttons are hidden. Any later
            // change to the Triangle owned count ends the step.
            EnableForTutoTriangle(true);
            
            DisableAllButtonsExceptTriangle();

            _registeredTriangleBuy = true;
            Shop.Instance.GetGameItem("Triangle").OwnedCountHasChanged +=
                TriangleHasBeenPlayed;
        }
    }

    // désactive et bloque tous les inputs a activer a la fin du tuto
    private void EnableForTutoTriangle(bool state) {
        // true turns every weapon input off, pauses the scene and shows the arrow; false restores
        // all three.
        EnableAllInputs(!state);
        InGameScene.Paused = state;
        InGameYetiScreen.Instance.EnableArrowSprite(state);
    }

    /// <summary>
    /// Fires on any change to the Triangle owned count. It ends both triangle flags, so the
    /// go-to-triangle hint is not scheduled again, then waits for the triangle to finish before the
    /// praise.
    /// </summary>
    private void TriangleHasBeenPlayed(GameItem item, int oldCount, int newCount) {
        
        _registeredTriangleBuy = false;
        Shop.Instance.GetGameItem("Triangle").OwnedCountHasChanged -=
            TriangleHasBeenPlayed;
        
        EnableForTutoTriangle(false);

        FinishTuto("hasFinishedTutoTriangle");
        FinishTuto("hasFinishedTutoGoToTriangle");

        Dictionary<string, string> dic = new Dictionary<string, string>();
        AnalitycsObserver.AddGameplayInfos(ref dic);
        Analytics.instance.LogEvent("progressTutorialFinished11_SuperPower", dic);

        _registeredTriangleKilled = true;
        Triangle.TrianglehasFinishedEvent += TriangleHasKilled;
        
        EnablePreviouslyDeactivatedButtons();
    }

    /// <summary>
    /// If the in-game HUD is not active, it retries via Wait(1, ...) until it is; only a successful
    /// praise detaches the handler.
    /// </summary>
    private void TriangleHasKilled() {
        if (InGameYetiScreen.Instance.gameObject.activeInHierarchy) {
            DisplayYetiLike();
            _registeredTriangleKilled = false;
            Triangle.TrianglehasFinishedEvent -= TriangleHasKilled;
        } else
            Wait(1, TriangleHasKilled);
    }
    #endregion


    #region HUD disabled while Triangle

    //désactive les boutons du hud
    private void DisableAllButtonsExceptTriangle() {
        // Each child UIButton of the in-game screen is hidden unless its GameObject is named
        // Button_Triangle.
        UIButton[] buttons = InGameYetiScreen.Instance.GetComponentsInChildren<UIButton>();

        foreach (UIButton button in buttons) {
            if (button.name != "Button_Triangle") {
                _deactivatedButtons.Add(button.gameObject);
                NGUITools.SetActive(button.gameObject, false);
            }
        }
    }

    private void EnablePreviouslyDeactivatedButtons() {
        foreach (GameObject button in _deactivatedButtons)
        {
            NGUITools.SetActive(button, true);   
        }
        // Clearing the list lets the next triangle step start from an empty list.
        _deactivatedButtons.Clear();
    }
    #endregion

    #region Global Input botlock
    // bloque et débloque tous les inputs
    private void EnableAllInputs(bool state) {
        AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_TAP)
            .EnableInput(state);
        AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_SLIDEHORIZONTAL)
            .EnableInput(state);
        AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_LONGPRESS)
            .EnableInput(state);
        AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_SLIDEVERTICAL)
            .EnableInput(state);
    }

    #endregion

    #region PopUp tuto Climb vertical

    /// <summary>
    /// weaponUsedAmmo reports every weapon, so only a stalactite use ends the step. Vertical slide
    /// stays enabled from DisplayPopupStalactite; the other three inputs come back here.
    /// </summary>
    private void StalactiteHasBeenlaunched(AbstractWeapon.EWeapon weapon) {
        if (weapon == AbstractWeapon.EWeapon.E_STALACTITE) {
            _registeredOnStalactite = false;
            
            AbstractWeapon.weaponUsedAmmo -= StalactiteHasBeenlaunched;
            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_TAP)
                .EnableInput(true);
            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_SLIDEHORIZONTAL)
                .EnableInput(true);
            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_LONGPRESS)
                .EnableInput(true);

            DisplayYetiLike();
            FinishTuto("hasFinishedTutoStalactite");
            Dictionary<string, string> dic = new Dictionary<string, string>();
            AnalitycsObserver.AddGameplayInfos(ref dic);

            //Send to analytics progression tutorial
            Analytics.instance.LogEvent("progressTutorialFinished08_Stalactite", dic);
        }
    }

    /// <summary>
    /// Repeats every _timeBetweenPopupStalactite while the step is unfinished, showing the popup
    /// again and re-locking inputs each round. Once StalactiteHasBeenlaunched finishes the step,
    /// the next scheduled call does nothing.
    /// </summary>
    private void DisplayPopupStalactite() {
        if (ShouldLaunchTuto("hasFinishedTutoStalactite")) {
            
            // The guard stops each repeat from adding another ammo handler.
            if (!_registeredOnStalactite) {
                AbstractWeapon.weaponUsedAmmo += StalactiteHasBeenlaunched;
                _registeredOnStalactite = true;
            }
                

            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_SLIDEVERTICAL)
                .EnableInput(true);
            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_TAP).EnableInput(false);
            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_SLIDEHORIZONTAL)
                .EnableInput(false);
            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_LONGPRESS).EnableInput(false);

            DisplayPopup(_stalactitePopup, tranformHUD, null, null);
            Wait(_timeBetweenPopupStalactite, DisplayPopupStalactite);
        }
    }

    #endregion

    #region Popup tuto Loot

    /// <summary>
    /// Plain or big dollar crates are ignored. The first other reward type detaches this handler,
    /// schedules the loot popup and attaches the earned-reward handler once.
    /// </summary>
    private void LaunchPopupLoot(CratePattern.ERewardType eRewardType) {
        if (eRewardType != CratePattern.ERewardType.REWARD_TYPE_BIG_DOLLARS && eRewardType != CratePattern.ERewardType.REWARD_TYPE_DOLLARS &&
            ShouldLaunchTuto("hasFinishedTutoLootOthers")) {
            CrateManager.ACrateHasBeenDroped -= LaunchPopupLoot;
            _registeredCrateDroped = false;
            Wait(_timeBeforePopupLoot, DisplayPopupLootOthers);

            if (!_registeredCrateEarned) {
                _registeredCrateEarned = true;
                Crate.RewardHasBeenEarnedEvent += CrateHasBeenEarned;
            }
        }
    }

    private void DisplayPopupLootOthers()
    {
        // FinishTuto runs when the popup is shown, and CrateHasBeenEarned tests this same flag.
        if (ShouldLaunchTuto("hasFinishedTutoLootOthers"))
        {
            DisplayPopupWithInfos("LootOthers");
        
            FinishTuto("hasFinishedTutoLootOthers");

            Dictionary<string, string> dic = new Dictionary<string, string>();
            AnalitycsObserver.AddGameplayInfos(ref dic);

            //Send to analytics progression tutorial
            Analytics.instance.LogEvent("progressTutorialFinished09_Loot", dic);
        }
    }

    /// <summary>
    /// Stays attached until a non-dollar reward is earned while the loot step is still pending;
    /// then it praises and detaches.
    /// </summary>
    private void CrateHasBeenEarned(Crate sender, CratePattern.ERewardType eRewardType, int amount)
    {
        if (eRewardType != CratePattern.ERewardType.REWARD_TYPE_BIG_DOLLARS && eRewardType != CratePattern.ERewardType.REWARD_TYPE_DOLLARS &&
            ShouldLaunchTuto("hasFinishedTutoLootOthers")) {
            DisplayYetiLike();
            
            if (_registeredCrateEarned) {
                _registeredCrateEarned = false;
                Crate.RewardHasBeenEarnedEvent -= CrateHasBeenEarned;
            }
        }
    }

    #endregion

    #region PopUp tuto new character

    /// <summary>
    /// Fast climber, gunner and teleporter each map to a popup name and an analytics step. For
    /// example, Gunner gives the flag hasFinishedTutoGunner and the event
    /// progressTutorialFinished13_RedClimbers.
    /// </summary>
    private void ANewCharacterHasAppeared(Character.ECharacterType eCharacterType) {
        string analyticsStep = String.Empty;
        if (eCharacterType == Character.ECharacterType.E_CHAR_TYPE_FAST_CLIMBER) {
            _tutoName = "FastClimber";
            analyticsStep = "12_YellowClimbers";
        }
        if (eCharacterType == Character.ECharacterType.E_CHAR_TYPE_GUNNER) {
            _tutoName = "Gunner";
            analyticsStep = "13_RedClimbers";
        }
        if (eCharacterType == Character.ECharacterType.E_CHAR_TYPE_TELEPORTER) {
            _tutoName = "Teleporter";
            analyticsStep = "14_BlueClimbers";
        }

        // The flag is finished when the popup is scheduled, not when it shows, so the same type
        // appearing again during the delay schedules nothing more.
        if (_tutoName != string.Empty && ShouldLaunchTuto("hasFinishedTuto" + _tutoName)) {
            
            Wait(_timeBeforeNewCharater, DisplayPopupNewCharacter);
            FinishTuto("hasFinishedTuto" + _tutoName);
            Dictionary<string, string> dic = new Dictionary<string, string>();
            AnalitycsObserver.AddGameplayInfos(ref dic);

            //Send to analytics progression tutorial
            Analytics.instance.LogEvent("progressTutorialFinished" + analyticsStep, dic);
        }
    }

    private void DisplayPopupNewCharacter() {
        // _tutoName is read when the delay ends, so another matching type appearing during the
        // wait changes which popup is shown.
        if (_tutoName != string.Empty) {
            DisplayPopupWithInfos(_tutoName);
        }
    }

    #endregion

    #region PopUp tuto big waves

    private void DisplayPopupBigWaves() {
        if (ShouldLaunchTuto("hasFinishedTutoBigWaves")) {

            DisplayPopup(_bigWavesPopup, tranformHUD, null, null);
            FinishTuto("hasFinishedTutoBigWaves");

            Dictionary<string, string> dic = new Dictionary<string, string>();
            AnalitycsObserver.AddGameplayInfos(ref dic);

            //Send to analytics progression tutorial
            Analytics.instance.LogEvent("progressTutorialFinished10_BigWave", dic);
        }
    }

    #endregion
    
    #region event Exit Scene

    /// <summary>
    /// Detaches the handlers that are always added in ExtraStart, plus each conditional one whose
    /// flag is set. LateSceneIsReadyEvent is not handled here; its handler detaches itself.
    /// </summary>
    private void OnStartExitScene() {
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        if(_registeredOnStalactite)
            AbstractWeapon.weaponUsedAmmo -= StalactiteHasBeenlaunched;
        if (_registeredCrateDroped)
            CrateManager.ACrateHasBeenDroped -= LaunchPopupLoot;
        WaveManager.ANewCharacterAppear -= ANewCharacterHasAppeared;
        Wave.SpecialWaveHasStarted -= SpecialWaveHasStarted;
        
        _registeredOnExitSceneTuto = false;
        
        if(_registeredStateEvent)
            MenuYeti.switchingStateEvent -= ChangeStatePause;
        
        if(_registeredCrateEarned)
            Crate.RewardHasBeenEarnedEvent -= CrateHasBeenEarned;
        if(_registeredTriangleKilled)
            Triangle.TrianglehasFinishedEvent -= TriangleHasKilled;
        if(_registeredTriangleBuy)
            Shop.Instance.GetGameItem("Triangle").OwnedCountHasChanged -=
                TriangleHasBeenPlayed;
        if(_registeredTriangleResume)
            InGameScene.ResumeEvent -= DisplayPopupTriangle;
    }
    #endregion
}
