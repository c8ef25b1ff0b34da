/*
 * Moves the camera between a fixed menu pose and the gameplay pose, and manages the level's
 * lifecycle around that move. A four-value state machine, advanced in each Update, eases the
 * transform through timed transitions, and the CurrentState setter reports every change through
 * switchingStateEvent. GoToMenu starts the move to the menu and hides the running level. GoToGame
 * shows a loading screen; a few frames later the IN_MENU branch builds a new level with InitLevel,
 * then starts the move back to the game once frame times settle. In game, ZoomOnDyingClimber and
 * ProcessZoom pull the camera toward one climber and slow Time.timeScale, then ease back after it
 * dies.
 */
using System;
using UnityEngine;
using Valbezo;
using UnityEngine.Assertions;
using System.Collections.Generic;


public class MenuYeti : MonoBehaviour
{
    
    /// <summary>
    /// Transition progress from 0 to 1, reset only by StartAnimation. At the default
    /// _animationSpeed of 1.5, a transition lasts about 0.67 s of game time.
    /// </summary>
    private float _animationRatio = 0.0f;
    /// <summary>
    /// Set by InitLevel when it picks _easyLevel, and cleared for debug or random levels.
    /// </summary>
    private bool _isInEasyLevel;
    
    [SerializeField]
    private GameObject _levelUtilPrefab = null;
    
	/// <summary>
	/// Menu pose used as the target of GOING_TO_MENU and held every frame while IN_MENU.
	/// </summary>
	[SerializeField]
	Vector3 _menuCameraPosition = new Vector3(9.0f, 71.0f, -9.0f);
	[SerializeField]
	Vector3 _menuCameraRotation = new Vector3(2.6f, -160.0f, 0.0f);
    /// <summary>
    /// Computed once in Awake from _menuCameraRotation, so changing the Euler field at runtime has
    /// no effect.
    /// </summary>
    Quaternion _menuCameraRotationFromEulerAngles = Quaternion.identity;

    /// <summary>
    /// Gameplay pose taken from the transform's own pose in Awake. Zooms and the GOING_TO_GAME move
    /// both return here.
    /// </summary>
    Vector3 _gameCameraPosition = Vector3.zero;
    Quaternion _gameCameraRotationFromEulerAngles = Quaternion.identity;
    
	[SerializeField]
    private float _animationSpeed = 1.5f;
    
    
    /// <summary>
    /// Pose captured by StartAnimation, so each transition starts wherever the camera actually is,
    /// even mid-zoom or mid-transition.
    /// </summary>
    Vector3 _fromPosition = Vector3.zero;
    Quaternion _fromRotation = Quaternion.identity;

    /// <summary>
    /// One playable level: the prefabs to instantiate, plus a scene mountain that InitLevel toggles
    /// active.
    /// </summary>
    [Serializable]
    class YetiLevel
    {
        public GameObject levelPrefab = null;
        public GameObject pathPrefab = null;
        public GameObject mountainInScene = null;
    };
    [SerializeField]
    YetiLevel _easyLevel = new YetiLevel();
    /// <summary>
    /// InitLevel picks one entry uniformly, so this list must not be empty once the easy set is
    /// owned.
    /// </summary>
    [SerializeField]
    private List<YetiLevel> _randomLevelPrefabs = new List<YetiLevel>();
    /// <summary>
    /// Used only when ForcedDebugLevelIndex is set to a valid index into this list.
    /// </summary>
    [SerializeField]
    private List<YetiLevel> _forcedDebugLevelPrefabs = new List<YetiLevel>();
    
    /// <summary>
    /// Level chosen by the last InitLevel. While it is null, InitLevel treats the easy level's
    /// mountain as the one showing, and DestroyLevel does nothing.
    /// </summary>
    YetiLevel _currentLevel = null;
    private GameObject _currentInstantiatedLevel = null;
    private GameObject _currentInstantiatedPath = null;
    private GameObject _currentInstantiatedUtils = null;
    /// <summary>
    /// Set by ZoomOnDyingClimber and cleared when the post-death wait ends. It decides whether
    /// _zoomClimberRatio rises or falls.
    /// </summary>
    private bool _zoomingOnClimber = false;
    /// <summary>
    /// True from the climber's death until unzoomWaitingTime of real time has passed.
    /// </summary>
    private bool _waitingUnZooming = false;
    private Character _zoomedClimber = null;
    private float _zoomClimberRatio = 0.0f;
    /// <summary>
    /// Accumulates slow-motion-scaled time for CanZoomOnClimber.
    /// </summary>
    private float _zoomTimer = 0.0f;
    private float _zoomWaitingTimer = 0.0f;
    
    public bool IsInEasyLevel
    {
        get {
            return _isInEasyLevel;
        }
    }
    
    /// <summary>
    /// ResetZoomOnClimber starts the timer at 50, so a first zoom is allowed after 10 more seconds.
    /// Each zoom resets it to 0, giving 60 seconds between zooms.
    /// </summary>
    private float _zoomStartTimer = 50.0f;
    private float _zoomMaxFrequency = 60.0f;
    public bool CanZoomOnClimber
    {
        get { return _zoomTimer > _zoomMaxFrequency; }
    }
    // The camera is on its way to, on, or back from a dying climber: this script moves it.
    public bool ZoomingOnClimber
    {
        get { return _zoomClimberRatio > 0.0f; }
    }
    
    /// <summary>
    /// Multiplier applied on top of the slow-motion factor when Update writes Time.timeScale.
    /// </summary>
    private float _timeScale = 1.0f;
    private float _slowMotionTimeScale = 1.0f;
    
    /// <summary>
    /// Set by GoToGame and cleared once the loading wait ends in the IN_MENU branch. It also
    /// rejects a second GoToGame.
    /// </summary>
    private bool _willZoomOutToGame = false;
    private int _nbFrames = 0;
    private float _timeAtStart = 0.0f;
    
    /// <summary>
    /// The two GOING states are timed transitions driven by _animationRatio. IN_MENU and IN_GAME
    /// are only entered when a transition finishes.
    /// </summary>
    public enum EState:int
    {
        GOING_TO_MENU = 0,
        GOING_TO_GAME,
        IN_MENU,
        IN_GAME,
    };


    /// <summary>
    /// Receives the old state, then the new one, before _currentState changes.
    /// </summary>
    public static event System.Action <EState, EState> switchingStateEvent;
    
    static public int ForcedDebugLevelIndex { set { _forcedDebugLevelIndex = value; } }
    /// <summary>
    /// -1 means no forced level. A value beyond the list is logged and ignored.
    /// </summary>
    static private int _forcedDebugLevelIndex = -1;

    /// <summary>
    /// Start immediately switches to GOING_TO_MENU, so the first event reports a move from IN_GAME.
    /// </summary>
    EState _currentState = EState.IN_GAME;

    /// <summary>
    /// Setting the current value again is a no-op, so listeners see only real changes. During the
    /// event, the getter still returns the old state.
    /// </summary>
    EState CurrentState
    {
        get
        {
            return _currentState;
        }
        set
        {
            if (value != _currentState)
            {
                ValbezoDebug.LogWarning("[MenuYeti][YOFD-74] switching state from " + _currentState + " to " + value);
                if (switchingStateEvent != null)
                {
                    ValbezoDebug.LogWarning("[MenuYeti][YOFD-74] sending event!");
                    switchingStateEvent(_currentState, value);
                }
                _currentState = value;
            }

        }
    }
    public bool InGame { get { return CurrentState == EState.IN_GAME; } }
    public bool InMenu { get { return CurrentState == EState.IN_MENU; } }
    public bool InTransition { get { return CurrentState == EState.GOING_TO_GAME || CurrentState == EState.GOING_TO_MENU; } }
    public bool GoingToGame { get { return CurrentState == EState.GOING_TO_GAME; } }
    public bool GoingToMenu { get { return CurrentState == EState.GOING_TO_MENU; } }

    
    /// <summary>
    /// Clearing the static accessor makes Instance return null after this object is gone.
    /// </summary>
    void OnDestroy()
    {
        _accessor.DismissAccessor();
        _accessor = null;
    }
    
    private static InGameScene.InGameSceneAccessor _accessor;
    /// <summary>
    /// Returns null before any Awake or after OnDestroy. Otherwise it returns whatever instance the
    /// scene accessor holds.
    /// </summary>
    public static MenuYeti Instance
    {
        get
        {
            if (_accessor == null)
                return null;
            return _accessor.InGameSceneInstance.MenuYetiInstance;
            
        }
        
    }

    /// <summary>
    /// Must run before Start: Start's GoToMenu moves the transform, and the game pose has to be
    /// read from the scene first.
    /// </summary>
    void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.MenuYetiInstance = this;
        _menuCameraRotationFromEulerAngles = Quaternion.Euler(_menuCameraRotation);
        _gameCameraRotationFromEulerAngles = transform.rotation;
        _gameCameraPosition = transform.position;
    }


	// Use this for initialization
	void Start () {
		GoToMenu();
	}

    private Vector3 _lastClimberPosition = Vector3.zero;
	// Update is called once per frame
	void Update ()
    {
        _animationRatio = Mathf.Min(_animationRatio + Time.deltaTime * _animationSpeed, 1.0f);
        // The ratio advances every frame in every state, held at 1 so that a long last frame still
        // ends the move on the destination pose, but only StartAnimation resets it, so it drives
        // only the two transition states. The transition ends on the first frame it reaches 1.
        bool sequenceFinished = _animationRatio >= 1.0f;
        
        // Each branch places the camera and then sets the slow-motion factor. Time.timeScale is
        // written once, after the switch.
        switch (CurrentState)
        {
            case EState.GOING_TO_MENU:
                if (sequenceFinished)
                    CurrentState = EState.IN_MENU;
                float gotoMenuRatio;
                {
                    // Smoothstep 3t²−2t³ squared, so the menu move starts slowly. At t = 0.5 the
                    // smoothstep is 0.5 and the final ratio 0.25.
                    float f = _animationRatio * _animationRatio;
                    gotoMenuRatio = -2.0f * f * _animationRatio + 3.0f * f;
                    gotoMenuRatio *= gotoMenuRatio;
                }
                transform.position = Vector3.Lerp(_fromPosition, _menuCameraPosition, gotoMenuRatio);
                transform.rotation = Quaternion.Lerp(_fromRotation, _menuCameraRotationFromEulerAngles, gotoMenuRatio);
                _slowMotionTimeScale = 1.0f;
                break;
            
            case EState.GOING_TO_GAME:
                if (sequenceFinished)
                {
                    CurrentState = EState.IN_GAME;
                    // Loading is over, so the back-button handler added by GoToGame is removed
                    // here, as the level starts.
                    NavigationManager.Instance.BackNavigationAndroidHandler -= BackingWhileLoading;
                    MissionsManager.Instance.LevelHasStarted();
                }
                float gotoGameRatio;
                {
                    // Plain smoothstep. At t = 0.5 it gives 0.5, which is midway between the
                    // poses.
                    gotoGameRatio = -2.0f * _animationRatio * _animationRatio * _animationRatio + 3.0f * _animationRatio * _animationRatio;
                }
                transform.position = Vector3.Lerp(_fromPosition, _gameCameraPosition, gotoGameRatio);
                transform.rotation = Quaternion.Lerp(_fromRotation, _gameCameraRotationFromEulerAngles, gotoGameRatio);
                _slowMotionTimeScale = 1.0f;
                break;

            case EState.IN_GAME:
                ProcessZoom();
                break;

            case EState.IN_MENU:
                {
                    // The frame count restarts at 0 in GoToGame, so the numbers below count frames
                    // since the loading screen was requested.
                    _nbFrames++;
                    float deltaTime = Time.realtimeSinceStartup - _timeAtStart;
                    if (_willZoomOutToGame)
                    {
                        // createLevel: on third frame
                        if (_nbFrames == 3)
                        {
                            InitLevel();
                            // From here on, deltaTime measures real time since the level was
                            // built, not since GoToGame.
                            _timeAtStart = Time.realtimeSinceStartup;
                        }
                       
                        // Example: the level is built on frame 3. Zoom-out can happen no earlier
                        // than frame 8 and more than 2 s later, as soon as one frame takes 1/30 s
                        // or less, or unconditionally after 5 s.
                        if (_willZoomOutToGame && _nbFrames >= 8 && deltaTime > 2.0f)
                        {
                            // zoomout: when deltaTime is below human detection, or if waiting for more than 5s
                            if (Time.deltaTime <= 1.0f / 30.0f || deltaTime > 5.0f)
                            {
                                _willZoomOutToGame = false;
                                // Undoes the increment made in GoToGame.
                                WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted--;
                                LoadingScreenYeti.Instance.DisableLoadingScreen();
                                ZoomOut();
                            }
                        }
                    }
                }
                transform.position = _menuCameraPosition;
                transform.rotation = _menuCameraRotationFromEulerAngles;
                _slowMotionTimeScale = 1.0f;
                break;
        }
        // Runs after every branch, so the zoom's slow motion takes effect on the frame it is
        // computed.
        Time.timeScale = _slowMotionTimeScale * _timeScale;
	}

    /// <summary>
    /// Hides the level objects rather than destroying them; the next InitLevel destroys them.
    /// InGameScene is left paused for the menu.
    /// </summary>
    public void GoToMenu()
    {
        ResetZoomOnClimber();
        AudioManager.Instance.RetrieveAllSources();
        ZoomIn();
        // Non-null only after an InitLevel, which creates the path and utilities objects too, so
        // all three are hidden together.
        if (_currentInstantiatedLevel != null)
        {
            // cleanup
            _currentInstantiatedLevel.SetActive(false);
            _currentInstantiatedPath.SetActive(false);
            _currentInstantiatedUtils.SetActive(false);
            InterstitialManager.Instance.BackFromInGame();
        }
        MissionsManager.Instance.LevelHasEnded();
        InGameScene.Resume();
        InGameScene.Pause();
    }


    /// <summary>
    /// Only requests the switch. The level is built and the camera moved by Update while in
    /// IN_MENU, so calling this in another state delays that work until IN_MENU is reached.
    /// </summary>
    public void GoToGame()
    {
        if (!_willZoomOutToGame)
        {
            WaveManager.NbDestinationZoneAndSpawnPointAwakenButNotStarted++; // block w/ loading screen creation
            AudioManager.Instance.RetrieveAllSources();
            _willZoomOutToGame = true;
            _timeAtStart = Time.realtimeSinceStartup;
            _nbFrames = 0;
            LoadingScreenYeti.Instance.DisplayLoadingScreen();
            // Removed when GOING_TO_GAME finishes in Update.
            NavigationManager.Instance.BackNavigationAndroidHandler += BackingWhileLoading;
        }
        else
        {
            ValbezoDebug.LogError("[MenuYeti] Attempting to \"GoToGame\" while already going to game... Ignoring.");
        }
    }
    
    void BackingWhileLoading()
    {
        ValbezoDebug.Log("[MenuYeti] BackingWhileLoading... ignoring.");
    }

    /// <summary>
    /// Called from Update on the third loading frame. The order matters: hide the previous
    /// mountain, destroy the old instances, restore the yeti, choose a level, then instantiate it
    /// and show its mountain.
    /// </summary>
    void InitLevel()
    {
        ResetZoomOnClimber();
        // save and close current level
        if (_currentLevel != null)
            _currentLevel.mountainInScene.SetActive(false);
        else
        {
            _easyLevel.mountainInScene.SetActive(false);
        }
        DestroyLevel();
        
        // prepare and unlock yeti
        Yeti yeti = Yeti.Instance;
        // A dead yeti is revived at full ratio, and a living one is healed by its maximum hit
        // points.
        if (!yeti.IsAlive)
            yeti.ResurectWithRatio(1.0f);
        else
            yeti.Heal(yeti.hitPointProperties.maxHitPoint);

        // select a level as current level
        int missionSetIndex = MissionsManager.CurrentMissionSetIndex;
        // Reports an index beyond the debug list; selection then falls through to the normal rules
        // below.
        if (_forcedDebugLevelIndex >= 0 && _forcedDebugLevelIndex >= _forcedDebugLevelPrefabs.Count)
        {
            ValbezoDebug.LogError("[MenuYeti] _forcedDebugLevelIndex = " + _forcedDebugLevelIndex +
                " _forcedDebugLevelPrefabs.Count = " + _forcedDebugLevelPrefabs.Count);
        }
        
        // Priority: valid debug index, then the easy level until the "Mission1Set1" item is owned,
        // then a random level.
        if (_forcedDebugLevelIndex >= 0 && _forcedDebugLevelIndex < _forcedDebugLevelPrefabs.Count)
        {
            // debug
            _currentLevel = _forcedDebugLevelPrefabs[_forcedDebugLevelIndex];
            _isInEasyLevel = false;
        }
        else if (!Valbezo.Shop.Instance.GetGameItem("Mission1Set1").IsOwned)
        {
            // first set of mission
            _currentLevel = _easyLevel;
            _isInEasyLevel = true;
        }
        else
        {
            // select random level prefab
            UserGameCenterYeti.Instance.UnlockAchievements(EAchievementsYeti.E_ACHIEVEMENT_01);
            // The int overload of Random.Range excludes its upper bound, so any index from 0 to
            // Count−1 can be chosen.
            _currentLevel = _randomLevelPrefabs[UnityEngine.Random.Range(0, _randomLevelPrefabs.Count)];
            _isInEasyLevel = false;
        }

        _currentInstantiatedLevel = Instantiate(_currentLevel.levelPrefab) as GameObject;
        _currentInstantiatedPath = Instantiate(_currentLevel.pathPrefab) as GameObject;
        _currentInstantiatedUtils = Instantiate(_levelUtilPrefab) as GameObject;
        _currentLevel.mountainInScene.SetActive(true);
    }

    /// <summary>
    /// Sets Time.timeScale directly as well, because Update writes it only at the end of a frame,
    /// which may be too late for callers.
    /// </summary>
    void ResetZoomOnClimber()
    {
        _zoomTimer = _zoomStartTimer;
        _zoomingOnClimber = false;
        _waitingUnZooming = false;
        _zoomedClimber = null;
        _zoomClimberRatio = 0.0f;
        _lastClimberPosition = Vector3.zero;
        _slowMotionTimeScale = 1.0f;
        Time.timeScale = 1.0f;
    }

    /// <summary>
    /// Cancels any zoom at once and snaps the camera to the gameplay pose with no easing.
    /// </summary>
    public void ForceUnZooming()
    {
        ResetZoomOnClimber();
        transform.position = _gameCameraPosition;
        transform.rotation = _gameCameraRotationFromEulerAngles;

    }

    /// <summary>
    /// Only honoured in game. It subscribes to the climber's death, zeroes _zoomTimer, and lets
    /// ProcessZoom start raising the zoom ratio.
    /// </summary>
    public void ZoomOnDyingClimber(Character ch)
    {
        switch(_currentState)
        {
            case EState.GOING_TO_MENU:
            case EState.GOING_TO_GAME:
            case EState.IN_MENU:
                ValbezoDebug.LogError("[MenuYeti] Attempting to zoom on a climber while not in game.");
                break;
            case EState.IN_GAME:
                ch.onHittableDiedEvent += ZoomedCharacterDied;
                _zoomedClimber = ch;
                _zoomingOnClimber = true;
                _zoomTimer = 0.0f;
                break;
        }
    }

    /// <summary>
    /// Keeps the climber's last position so the unzoom can ease away from where it died, and
    /// unsubscribes so the handler runs once.
    /// </summary>
    private void ZoomedCharacterDied(Hittable climber)
    {
        climber.onHittableDiedEvent -= ZoomedCharacterDied;
        _waitingUnZooming = true;
        _zoomWaitingTimer = 0.0f;
        _zoomedClimber = null;
        _lastClimberPosition = climber.transform.position;
    }

    /// <summary>
    /// The ratio moves by 2 per real second, so a full zoom takes 0.5 s. It is shaped like the menu
    /// curve, and time slows from 1 toward 0.3 as the ratio rises. Only the camera position follows
    /// the climber; rotation is untouched.
    /// </summary>
    void ProcessZoom()
    {
        const float nominalTimeScale = 1.0f; // used to compute the time scale ratio
        const float slowMotionTimeScale = 0.3f; // after time scale ratio, timescale value during zoom
        const float zoomRatioSpeed = 2.0f; // zooming value in camera ratio per second
        const float unzoomWaitingTime = 1.0f; // time to resume after climber died
        const float cameraZoomOffset = 20.0f; // camera follow offset from climber when zoomed

        // Dividing by the current timeScale recovers real frame time, so the zoom speed does not
        // change as slow motion kicks in.
        float unscaledDeltaTime = Time.deltaTime / Time.timeScale;;
        float deltaTime = unscaledDeltaTime * _slowMotionTimeScale;

        _zoomTimer += deltaTime;
        
        // Read before the ratio update so the frame that brings the ratio back to 0 still places
        // the camera, ending exactly on the gameplay pose.
        bool wasZooming = _zoomClimberRatio > 0.0f;
        // Example: at ratio 0.5 the eased zoom is 0.25 and the time scale is lerped to 0.65.
        _zoomClimberRatio = Mathf.Clamp01(_zoomClimberRatio + (_zoomingOnClimber ? 1.0f : -1.0f) * zoomRatioSpeed * unscaledDeltaTime);
        float zoomRatio;
        {
            float f = _zoomClimberRatio * _zoomClimberRatio;
            zoomRatio = -2.0f * f * _zoomClimberRatio + 3.0f * f;
            zoomRatio *= zoomRatio;
        }

        // check if must resume time due to death
        if (_waitingUnZooming)
        {
            // During this wait _zoomingOnClimber is still true, so the ratio keeps rising and the
            // camera aims at _lastClimberPosition. Once the wait ends, the ratio falls and the
            // camera eases back.
            _zoomWaitingTimer += unscaledDeltaTime;
            if (_zoomWaitingTimer >= unzoomWaitingTime)
            {
                _waitingUnZooming = false;
                _zoomingOnClimber = false;
                _zoomWaitingTimer = 0.0f;
            }
        }

        // timescale process
        _slowMotionTimeScale = Mathf.Lerp(nominalTimeScale, slowMotionTimeScale, _zoomClimberRatio);
        
        // camera position update
        if (!_waitingUnZooming && _zoomingOnClimber && (_zoomedClimber != null))
        {
            // normal zoom
            transform.position = Vector3.Lerp(_gameCameraPosition, _zoomedClimber.transform.position - transform.forward * cameraZoomOffset, zoomRatio);
        }
        else if (wasZooming)
        {
            // unzoom
            transform.position = Vector3.Lerp(_gameCameraPosition, _lastClimberPosition - transform.forward * cameraZoomOffset, zoomRatio);
        }
    }

    /// <summary>
    /// Resumes InGameScene, which GoToMenu left paused, as the move to the gameplay pose begins.
    /// </summary>
    void ZoomOut()
    {
        StartAnimation(EState.GOING_TO_GAME);
        InGameScene.Resume();
    }

    void ZoomIn()
    {
        StartAnimation(EState.GOING_TO_MENU);
    }

    /// <summary>
    /// Does nothing before the first level is chosen. Otherwise it destroys the three instances
    /// immediately and clears pathing and scene references tied to that level.
    /// </summary>
    void DestroyLevel()
    {
        if (_currentLevel != null)
        {
            AudioManager.Instance.RetrieveAllSources();
            DestroyImmediate(_currentInstantiatedLevel);
            DestroyImmediate(_currentInstantiatedPath);
            DestroyImmediate(_currentInstantiatedUtils);
            _currentInstantiatedLevel = null;
            _currentInstantiatedPath = null;
            _currentInstantiatedUtils = null;

            ValbezoPath.ResetDijkstra();

            // Replaced with a fresh empty list rather than cleared, so any holder of the old list
            // keeps its contents.
            _accessor.InGameSceneInstance.DetourShootZoneList = new List<DetourShootZone>();
            _accessor.InGameSceneInstance.ScoreManagerInstance = null;
            _accessor.InGameSceneInstance.WaveManagerInstance = null;
        }
    }
    
    /// <summary>
    /// Accepts only the two transition states. IN_GAME and IN_MENU are left for Update to enter
    /// when the ratio reaches 1.
    /// </summary>
    void StartAnimation(EState eState)
    {
        if (eState != EState.IN_GAME && eState != EState.IN_MENU)
        {
            CurrentState = eState;
            _animationRatio = 0.0f;
            _fromPosition = transform.position;
            _fromRotation = transform.rotation;
        }
    }

}
