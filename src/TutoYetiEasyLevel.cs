/*
 * Runs a scripted tutorial mission that cannot be lost. It listens to wave, character, weapon and
 * menu events and, after timed delays, shows tutorial popups, limits which weapon inputs work, and
 * closes each lesson once the player does the action it teaches. Each lesson runs only while
 * ShouldLaunchTuto allows its "hasFinishedTuto..." key, and ends with FinishTuto plus an analytics
 * event. ExtraStart subscribes to the events, and IsInGame boosts the weapons and starts the
 * waves. A victory kills the remaining enemies before the win popup and the victory screen. The
 * _registered flags record which static events are attached, so OnStartExitScene can detach them.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Valbezo;
using Valbezo.Extensions;

public class TutoYetiEasyLevel : TutoManager
{
    #region Additional Members

    #region Serialized
    #region Popup Prefab
    /// <summary>
    /// Lesson-specific popups, each shown under tranformHUD with no extra data.
    /// </summary>
    [SerializeField] private AbstractValbezoPopup _snowballPopup = null;
    [SerializeField] private AbstractValbezoPopup _hugeSnowballPopup = null;
    [SerializeField] private AbstractValbezoPopup _freezePopup = null;
    /// <summary>
    /// Generic popup whose sprite, title and description come from StaticGameData.PopupTuto through
    /// DisplayPopupWithInfos.
    /// </summary>
    [SerializeField] private AbstractValbezoPopup _popupTuto = null;

    [SerializeField] private AbstractValbezoPopup _winFirstPopup = null;
    [SerializeField] private AbstractValbezoPopup _yetiRetirePopup = null;
    #endregion

    #region Temporize Attributes
    /// <summary>
    /// A "Before" value is the delay passed to Wait before a lesson's first popup.
    /// </summary>
    [SerializeField] private float _timeBeforePopupSnowball = 5;
    /// <summary>
    /// A "Between" value is the interval at which a lesson's popup shows again while
    /// ShouldLaunchTuto still allows it.
    /// </summary>
    [SerializeField] private float _timeBetweenPopupSnowball = 5;
    [SerializeField] private float _timeBeforePopupHugeSnowball = 5;
    [SerializeField] private float _timeBetweenPopupHugeSnowball = 5;
    [SerializeField] private float _timeBeforePopupPowerUp = 5;

    [SerializeField] private float _timeBeforePopupFreeze = 5;
    [SerializeField] private float _timeBetweenPopupFreeze = 5;

    /// <summary>
    /// Delay between killing the remaining enemies on victory and showing the first-win popup.
    /// </summary>
    [SerializeField] private float _timeBeforePopupWinFirst = 1;
    #endregion

    #region UI
    /// <summary>
    /// Parent transform for every popup this class opens.
    /// </summary>
    [SerializeField] private Transform tranformHUD = null;
    #endregion
    #endregion

    /// <summary>
    /// Each flag is true only while its handler is attached to a static event, so cleanup removes
    /// only what is still attached.
    /// </summary>
    private bool _registeredChangeStateMenu = false;
    private bool _registeredOnExitSceneTuto = false;
    private bool _registeredCharacterDied = false;
    private bool _registeredStateEvent = false;
    private bool _registeredOnHugeSnowball = false;
    private bool _registeredOnFreeze = false;
    private bool _registeredSnowballHit = false;

    /// <summary>
    /// Counts E_TUTO special waves: the first starts the huge snowball lesson, the second the
    /// freeze lesson, and any later ones start nothing.
    /// </summary>
    private int _countTuto = 0;
    /// <summary>
    /// Set before subscribing in ExtraStart and cleared when a victory detaches DisplayPopupWin.
    /// </summary>
    private bool _registeredWin = false;

    /// <summary>
    /// Name of the last generic popup opened by DisplayPopupWithInfos.
    /// </summary>
    private string _currentPopupTutoName = string.Empty;

    #endregion

    #region Properties
    /// <summary>
    /// Win-only mission: it is scripted, but MissionIsATuto reports false.
    /// </summary>
    public override bool MissionIsNotLoosable
    {
        get { return true; }
    }

    public override bool MissionIsATuto
    {
        get { return false; }
    }

    public override bool MissionIsScripted
    {
        get { return true; }
    }
    #endregion

    #region Unity Callbacks
    protected override void OnDestroy()
    {
        // If the scene exit has not already cleaned up, detach now so static events keep no
        // handlers of a destroyed object.
        if (_registeredOnExitSceneTuto)
        {
            OnStartExitScene();
        }
        base.OnDestroy();
    }
    #endregion

    #region Event Handlers
    protected override void ExtraStart()
    {
        // Flag first, so cleanup knows DisplayPopupWin must be removed.
        _registeredWin = true;
        WaveManager.MissionHasFinishedEvent += DisplayPopupWin;

        // If the scene is already ready, input limits apply at once; otherwise they wait for
        // LateSceneIsReadyEvent.
        if (WaveManager.Instance != null && WaveManager.Instance.SceneIsReady)
        {
            EnableInputsAtSceneIsReady();
        }
        else
        {
            WaveManager.LateSceneIsReadyEvent += EnableInputsAtSceneIsReady;
        }

        InGameScene.StartExitInGameSceneEvent += this.OnStartExitScene;
        WaveManager.ANewCharacterAppear += ANewCharacterHasAppeared;
        Wave.SpecialWaveHasStarted += SpecialWaveHasStarted;
        _registeredOnExitSceneTuto = true;

        // Start now if already in game; otherwise wait for the menu to switch to IN_GAME.
        if (InGameScene.IsInGame)
        {
            IsInGame();
        }
        else
        {
            MenuYeti.switchingStateEvent += ChangeStatePause;
            _registeredStateEvent = true;
        }
    }
    #endregion

    #region Listener
    private void SpecialWaveHasStarted(Wave sender, WaveManager.ELargeWaveType largeWaveType)
    {
        if (largeWaveType == WaveManager.ELargeWaveType.E_TUTO)
        {
            // For example, the first E_TUTO wave makes the count 1 and queues the huge snowball
            // popup; the third makes it 3 and matches neither branch.
            ++_countTuto;
            if (_countTuto == 1)
            {
                Wait(_timeBeforePopupHugeSnowball, DisplayPopupHugeSnowball);
            }
            else if (_countTuto == 2)
            {
                Wait(_timeBeforePopupFreeze, DisplayPopupFreeze);
            }
        }
        else if (largeWaveType == WaveManager.ELargeWaveType.E_POWER_UP)
        {
            Wait(_timeBeforePopupPowerUp, DisplayPopupPowerUp);
        }
    }

    private void ChangeStatePause(MenuYeti.EState begin, MenuYeti.EState end)
    {
        if (end == MenuYeti.EState.IN_GAME)
        {
            // Detach before calling IsInGame so it runs only once, even if the menu enters IN_GAME
            // again.
            _registeredStateEvent = false;
            MenuYeti.switchingStateEvent -= ChangeStatePause;
            IsInGame();
        }
    }

    private void IsInGame()
    {
        bool hasFinishedTutoWinFirst;
        // Upgrades apply when the key is missing or false. The same key gates the DownGrade calls
        // in ReallyDisplayPopupWin, so the boost lasts until the first win.
        if (!Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_SETTINGS, "hasFinishedTutoWinFirst", out hasFinishedTutoWinFirst) || !hasFinishedTutoWinFirst)
        {
            AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_SNOWBALL).Upgrade(AbstractWeapon.EUpgradeType.E_UPGRADE2);
            AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_HUGESNOWBALL).Upgrade(AbstractWeapon.EUpgradeType.E_UPGRADE4);
            AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_FREEZE).Upgrade(AbstractWeapon.EUpgradeType.E_UPGRADE5);
        }
        // The waves start in DisplayClimberPopup, whether or not the climber popup shows.
        Wait(1.1f, DisplayClimberPopup);
    }

    private void DisplayClimberPopup()
    {
        if (ShouldLaunchTuto("hasFinishedTutoClimber"))
        {
            DisplayPopupWithInfos("Climber");
            FinishTuto("hasFinishedTutoClimber");
        }
        // Runs on every path, so the mission always starts.
        WaveManager.Instance.LaunchWave();
    }

    private void EnableInputsAtSceneIsReady()
    {
        // Removes itself; if it was called directly instead of through the event, this removal
        // does nothing.
        WaveManager.LateSceneIsReadyEvent -= EnableInputsAtSceneIsReady;
        // Freeze (horizontal slide) and huge snowball (long press) stay locked until their lessons
        // unlock them; nothing in this class re-enables vertical slide.
        if (ShouldLaunchTuto("hasFinishedTutoFreeze"))
        {
            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_SLIDEHORIZONTAL).EnableInput(false);
        }
        if (ShouldLaunchTuto("hasFinishedTutoHugeSnowball"))
        {
            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_LONGPRESS).EnableInput(false);
        }
        AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_SLIDEVERTICAL).EnableInput(false);
    }

    /// <summary>
    /// tutoName must match an entry in StaticGameData.PopupTuto; otherwise FindIndex returns -1 and
    /// the array access throws.
    /// </summary>
    private void DisplayPopupWithInfos(string tutoName)
    {
        // Récupération du nom du tuto
        StaticGameData.PopupTutoInfo popupTutoInfo = StaticGameData.PopupTuto[Array.FindIndex(StaticGameData.PopupTuto, popup => popup.name.Equals(tutoName))];

        // On définie les valeurs que l'on souhaite afficher dans le popup
        string[] informations =
        {
                popupTutoInfo.sprite,
                popupTutoInfo.title,
                popupTutoInfo.desc,
            };

        _currentPopupTutoName = tutoName;

        // On appelle le popup
        DisplayPopup(_popupTuto, tranformHUD, informations, null);
    }

    private void DisplayPopupWin(bool bVictory, WaveManager.MissionDescription missionDescription)
    {
        // On victory, listening moves from the mission end to the menu change, which leads to the
        // retire popup. On defeat, the tutorial victory screen shows with false.
        if (bVictory)
        {
            _registeredChangeStateMenu = true;
            MenuYeti.switchingStateEvent += ChangeStateMenu;
            _registeredWin = false;
            WaveManager.MissionHasFinishedEvent -= DisplayPopupWin;
            // Enemies are killed first, and the win popup comes after _timeBeforePopupWinFirst.
            KilledAllActiveEnnemies();
        }
        else
        {
            InGameYetiScreen.Instance.DisplayVictoryTuto(false);
        }
    }

    private void ReallyDisplayPopupWin()
    {
        // First win only: HandleEndMission is the popup's callback, so the victory screen shows
        // once the popup closes. Later wins show it directly.
        if (ShouldLaunchTuto("hasFinishedTutoWinFirst"))
        {
            DisplayPopup(_winFirstPopup, tranformHUD, null, HandleEndMission);
            FinishTuto("hasFinishedTutoWinFirst");
            Dictionary<string, string> infos = new Dictionary<string, string>();
            AnalitycsObserver.AddGameplayInfos(ref infos);
            Valbezo.Analytics.instance.LogEvent("progressTutorialFinished06_WinFirst", infos);

            // Undoes the upgrades from IsInGame, which were applied under the same key.
            AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_SNOWBALL).DownGrade();
            AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_HUGESNOWBALL).DownGrade();
            AbstractWeapon.GetInstance(AbstractWeapon.EWeapon.E_FREEZE).DownGrade();
        }
        else
        {
            HandleEndMission();
        }
    }

    private void KilledAllActiveEnnemies()
    {
        foreach (GameObject enemy in WaveManager.Instance.ActiveEnnemies)
        {
            // Each active enemy is switched to the yeti death controller rather than destroyed.
            enemy.GetComponent<Character>().controller.SetNextController<CharacterControllerYetiDeath>();
        }
        Wait(_timeBeforePopupWinFirst, ReallyDisplayPopupWin);
    }

    private void HandleEndMission()
    {
        InGameYetiScreen.Instance.DisplayVictoryTuto(true);
    }

    private void ChangeStateMenu(MenuYeti.EState begin, MenuYeti.EState end)
    {
        // Reached only after a victory; detaches once, so the retire popup is requested a single
        // time.
        if (end == MenuYeti.EState.IN_MENU)
        {
            _registeredChangeStateMenu = false;
            MenuYeti.switchingStateEvent -= ChangeStateMenu;
            DisplayPopupYetiRetire();
        }
    }

    private void DisplayPopupYetiRetire()
    {
        if (ShouldLaunchTuto("hasFinishedTutoYetiRetire"))
        {
            DisplayPopup(_yetiRetirePopup, tranformHUD, null, null);
            FinishTuto("hasFinishedTutoYetiRetire");
        }
    }

    private void DisplayPopupSnowball()
    {
        // Re-queues itself every _timeBetweenPopupSnowball until the lesson is finished. The flags
        // keep the repeats from attaching the listeners twice.
        if (ShouldLaunchTuto("hasFinishedTutoSnowball"))
        {
            if (!_registeredCharacterDied)
            {
                _registeredCharacterDied = true;
                Hittable.onHittableDiedGlobalEvent += ValidatedTutoSnowball;
            }
            if (!_registeredSnowballHit)
            {
                _registeredSnowballHit = true;
                Snowball.HittableHasBeenHitBySnowball += SnowballHasHit;
            }
            DisplayPopup(_snowballPopup, tranformHUD, null, null);
            Wait(_timeBetweenPopupSnowball, DisplayPopupSnowball);
        }
    }

    private void SnowballHasHit(Hittable hit)
    {
        // Only climber characters count; other targets are ignored.
        if (hit.GetType().IsDerivedFromType<Character>())
        {
            if (((Character)hit).characterType == Character.ECharacterType.E_CHAR_TYPE_CLIMBER)
            {
                DisplayYetiLike();
            }
        }
    }

    /// <summary>
    /// The snowball lesson ends only when a climber dies, not when one is merely hit.
    /// </summary>
    private void ValidatedTutoSnowball(Hittable hit)
    {
        if (hit.GetType().IsDerivedFromType<Character>())
        {
            if (((Character)hit).characterType == Character.ECharacterType.E_CHAR_TYPE_CLIMBER)
            {
                _registeredCharacterDied = false;
                _registeredSnowballHit = false;
                Hittable.onHittableDiedGlobalEvent -= ValidatedTutoSnowball;
                Snowball.HittableHasBeenHitBySnowball -= SnowballHasHit;

                // Called directly because SnowballHasHit was just detached, so the kill still gets
                // the DisplayYetiLike reaction.
                SnowballHasHit(hit);
                FinishTuto("hasFinishedTutoSnowball");
                Dictionary<string, string> infos = new Dictionary<string, string>();
                AnalitycsObserver.AddGameplayInfos(ref infos);
                Valbezo.Analytics.instance.LogEvent("progressTutorialFinished01_Snowball", infos);
            }
        }
    }

    private void HugeSnowballHasBeenlaunched(AbstractWeapon.EWeapon weapon)
    {
        // weaponUsedAmmo fires for any weapon; only a huge snowball shot finishes the lesson and
        // unlocks the tap input that was locked while it ran.
        if (weapon == AbstractWeapon.EWeapon.E_HUGESNOWBALL)
        {
            _registeredOnHugeSnowball = false;
            AbstractWeapon.weaponUsedAmmo -= HugeSnowballHasBeenlaunched;
            DisplayYetiLike();
            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_TAP).EnableInput(true);
            FinishTuto("hasFinishedTutoHugeSnowball");
            Dictionary<string, string> infos = new Dictionary<string, string>();
            AnalitycsObserver.AddGameplayInfos(ref infos);
            Valbezo.Analytics.instance.LogEvent("progressTutorialFinished02_HugeSnowball", infos);
        }
    }

    private void DisplayPopupHugeSnowball()
    {
        if (ShouldLaunchTuto("hasFinishedTutoHugeSnowball"))
        {
            if (!_registeredOnHugeSnowball)
            {
                AbstractWeapon.weaponUsedAmmo += HugeSnowballHasBeenlaunched;
                _registeredOnHugeSnowball = true;
            }
            DisplayPopup(_hugeSnowballPopup, tranformHUD, null, null);
            // Long press on, tap off, so the huge snowball is the only attack available during
            // this lesson.
            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_LONGPRESS).EnableInput(true);
            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_TAP).EnableInput(false);

            Wait(_timeBetweenPopupHugeSnowball, DisplayPopupHugeSnowball);
        }
    }

    private void DisplayPopupFreeze()
    {
        if (ShouldLaunchTuto("hasFinishedTutoFreeze"))
        {
            if (!_registeredOnFreeze)
            {
                FreezingWind.ACharacterHasBeenFreezed += ACharacterHasBeenFreezed;
                _registeredOnFreeze = true;
            }
            DisplayPopup(_freezePopup, tranformHUD, null, null);
            // Only horizontal slide is left active, so the player has to use the freeze wind.
            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_SLIDEHORIZONTAL).EnableInput(true);
            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_LONGPRESS).EnableInput(false);
            AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_TAP).EnableInput(false);
            Wait(_timeBetweenPopupFreeze, DisplayPopupFreeze);
        }
    }

    private void ACharacterHasBeenFreezed()
    {
        // Any freeze completes the lesson and unlocks long press and tap again.
        _registeredOnFreeze = false;
        FreezingWind.ACharacterHasBeenFreezed -= ACharacterHasBeenFreezed;
        DisplayYetiLike();
        AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_LONGPRESS).EnableInput(true);
        AbstractWeapon.GetInstanceByType(AbstractWeapon.EWeaponType.E_TAP).EnableInput(true);
        FinishTuto("hasFinishedTutoFreeze");
        Dictionary<string, string> infos = new Dictionary<string, string>();
        AnalitycsObserver.AddGameplayInfos(ref infos);
        Valbezo.Analytics.instance.LogEvent("progressTutorialFinished05_Wind", infos);
    }

    private void ANewCharacterHasAppeared(Character.ECharacterType eCharacterType)
    {
        string tutoName = string.Empty;
        if (eCharacterType == Character.ECharacterType.E_CHAR_TYPE_CLIMBER)
        {
            // WaveManager reports each character type once per mission, so only the first classic
            // character queues the snowball popup chain. The ShouldLaunchTuto check inside stops it
            // once the tuto is done.
            Wait(_timeBeforePopupSnowball, DisplayPopupSnowball);
        }
        // The tuto name is used both for the stored key ("hasFinishedTutoLootClimber") and for the
        // lookup in StaticGameData.PopupTuto.
        if (eCharacterType == Character.ECharacterType.E_CHAR_TYPE_LOOT_CLIMBER)
        {
            tutoName = "LootClimber";
        }
        // For a climber, tutoName stays empty, so no generic popup is shown here.
        if (tutoName != string.Empty)
        {
            if (ShouldLaunchTuto("hasFinishedTuto" + tutoName))
            {
                DisplayPopupWithInfos(tutoName);
            }
        }
    }

    private void DisplayPopupPowerUp()
    {
        // Queued by each E_POWER_UP special wave; the popup shows only until FinishTuto records
        // the key.
        if (ShouldLaunchTuto("hasFinishedTutoPowerUp"))
        {
            DisplayPopupWithInfos("PowerUp");
            FinishTuto("hasFinishedTutoPowerUp");
            Dictionary<string, string> infos = new Dictionary<string, string>();
            AnalitycsObserver.AddGameplayInfos(ref infos);
            Valbezo.Analytics.instance.LogEvent("progressTutorialFinished04_StatIncrement", infos);
        }
    }

    private void OnStartExitScene()
    {
        // ANewCharacterAppear and SpecialWaveHasStarted share the _registeredOnExitSceneTuto flag
        // and are detached here without a check. Clearing that flag stops OnDestroy from running
        // this again.
        InGameScene.StartExitInGameSceneEvent -= this.OnStartExitScene;
        if (_registeredCharacterDied) { Hittable.onHittableDiedGlobalEvent -= ValidatedTutoSnowball; }
        if (_registeredOnHugeSnowball) { AbstractWeapon.weaponUsedAmmo -= HugeSnowballHasBeenlaunched; }
        if (_registeredOnFreeze) { FreezingWind.ACharacterHasBeenFreezed -= ACharacterHasBeenFreezed; }
        WaveManager.ANewCharacterAppear -= ANewCharacterHasAppeared;
        Wave.SpecialWaveHasStarted -= SpecialWaveHasStarted;
        _registeredOnExitSceneTuto = false;
        if (_registeredStateEvent) { MenuYeti.switchingStateEvent -= ChangeStatePause; }
        if(_registeredChangeStateMenu) { MenuYeti.switchingStateEvent -= ChangeStateMenu; }
        if(_registeredWin) { WaveManager.MissionHasFinishedEvent -= DisplayPopupWin; }
        if (_registeredSnowballHit) { Snowball.HittableHasBeenHitBySnowball -= SnowballHasHit; }
    }
    #endregion
}
