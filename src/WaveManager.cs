/*
 * Runs the enemy waves of one in-game mission. It picks the mission description, loads that
 * mission's wave patterns from Resources and queues copies of their waves. It launches each queued
 * wave when the previous one fires its trigger, and either gives it a spawn point or parks it
 * until a spawn point frees up. Enemies are taken from per-type pools and tracked until they die
 * or finish climbing, and the empty-board event fires when none are left. A counter shared through
 * the InGameScene accessor holds back the first wave until every registered object has started and
 * frame times settle. Each frame checks the Yeti's death and the victory condition, and the end of
 * a mission runs through the rescue-timer and continue flow.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Config;
using Valbezo;

/// <summary>
/// Start fetches the pool manager with GetComponent, so the attribute keeps that lookup from
/// failing.
/// </summary>
[RequireComponent (typeof(CharacterPoolManager))]
public class WaveManager : MonoBehaviour
{

	[Serializable]
	public enum EMission
	{
		E_MISSION_EASY = 0,
		E_MISSION_HARD,
		E_MISSION_TUTO
	}

	[Serializable]
	public enum EVictoryCondition
	{
		E_VICTORY_CONDITION_TIME,
		E_VICTORY_CONDITION_END_START_WAVE,
		E_VICTORY_CONDITION_COLLECTED_MONEY,
		E_VICTORY_CONDITION_ENDLESS
	}

	[Serializable]
	public enum ELargeWaveType
	{
		E_CLIMBER,
		E_FAST_CLIMBER,
		E_GUNNER,
		E_TELEPORTER,
		E_CLEARED,
		E_POWER_UP,
		E_LOOP,
		E_MULTICOLORED,
		E_TUTO
	}

	[Serializable]
	public class WavePatternCategory
	{
		public string category;
		public bool bonusPattern;
		public bool largeWave;
		public ELargeWaveType largeWaveType;
		public bool increment;
		public WaveStatIncrement incrementer;
		public Character.ECharacterType characterType;
		public SpawnAndDestinationTemplate spawnAndDestinationTemplate;

		/// <summary>
		/// characterType and spawnAndDestinationTemplate are not set here and keep their default
		/// values.
		/// </summary>
		public WavePatternCategory (string category, bool bonusPattern)
		{
			this.category = category;
			this.bonusPattern = bonusPattern;
			largeWave = false;
			largeWaveType = ELargeWaveType.E_CLIMBER;
			increment = false;
			incrementer = null;
		}
	}

	[Serializable]
	public class MissionDescription
    {
		[HideInInspector]
		public EMission 		missionType = new EMission();
		[HideInInspector]
		public List<WavePatternCategory> 	startWavePatternCategories = new List<WavePatternCategory>();
		[HideInInspector]
		public List<WavePatternCategory> 	loopWavePatternCategories = new List<WavePatternCategory>();
		[HideInInspector]
		public EVictoryCondition			victoryCondition = EVictoryCondition.E_VICTORY_CONDITION_ENDLESS;
		[HideInInspector]
		public int 							victoryConditionAmount = 100;
	}

	/// <summary>
	/// Raised once the scene is judged ready, just before LateSceneIsReadyEvent in the same frame,
	/// so late listeners can rely on what the first listeners set up.
	/// </summary>
	public static event Action SceneIsReadyEvent;
	public static event Action LateSceneIsReadyEvent;

	public delegate void MissionHasFinished(bool bVictory, MissionDescription missionDescription);
	/// <summary>
	/// Raised as soon as the outcome is decided. MissionHasReallyFinishedEvent follows at once on
	/// victory, and after the rescue timer on defeat.
	/// </summary>
	public static event MissionHasFinished MissionHasFinishedEvent;
	public static event MissionHasFinished RescueTeamHasStartedEvent;
	public static event MissionHasFinished RescueTeamHasFinishedEvent;
	public static event MissionHasFinished MissionHasReallyFinishedEvent;
	public delegate void ContinueHasBeenUsed();
	public static event ContinueHasBeenUsed MissionHasBeenSurrendered;
	public static event ContinueHasBeenUsed ContinueHasBeenUsedEvent;
	public static event ContinueHasBeenUsed ContinueHasBeenUsedAndFreezeDelayHavePassedEvent;

	public delegate void ANewCharacterAppearEvent(Character.ECharacterType eCharacterType);
	/// <summary>
	/// Fires once per character type, the first time GetACharacter hands out that type while
	/// someone is listening.
	/// </summary>
	public static event ANewCharacterAppearEvent ANewCharacterAppear;

	/// <summary>
	/// LaunchNextWave subscribes here through WaitForNoOneLeft, and ACharacterHasDied raises it
	/// when the last tracked enemy leaves.
	/// </summary>
	public event Wave.TriggerNextWaveCallback notAnyoneLeft;

	/// <summary>
	/// Dictionary key collection, so it reflects enemies added or removed after it was read.
	/// </summary>
	public ICollection<GameObject> ActiveEnnemies {
		get { return activeEnemies.Keys; }
	}

	/// <summary>
	/// Maps each live enemy to the pool it came from, so it can be returned to that same pool.
	/// </summary>
	private Dictionary<GameObject, Pool>	activeEnemies = new Dictionary<GameObject, Pool>();
	private CharacterPoolManager 			_poolManager = null;

	/// <summary>
	/// Awake fills this with an empty set for every spawn point type, so later lookups by type can
	/// index it directly.
	/// </summary>
	private Dictionary<SpawnPoint.ESpawnPointType, HashSet<SpawnPoint>> spawnPoints = new Dictionary<SpawnPoint.ESpawnPointType, HashSet<SpawnPoint>>();
	private List<DestinationZone> _destinationZones = new List<DestinationZone>();

	[SerializeField]
	private bool showDebugLogForNoSpawnReason = false;

	private int _totalNumberOfShootSpots = 0;

	/// <summary>
	/// A negative value means not counting. It is set to 0 when the startup counter reaches zero,
	/// and Update then accumulates frame time in it until the scene is ready.
	/// </summary>
	private float _timeAccuBeforeSceneIsReady = -1f;

	private bool _sceneIsReady = false;

	/// <summary>
	/// Example: 6 active enemies over 12 shoot spots gives 0.5. The value can exceed 1, and with no
	/// shoot spots it returns 0 rather than dividing by zero.
	/// </summary>
	public float RatioOfEnemies {
		get {
			if(_totalNumberOfShootSpots > 0) {
				return (float)activeEnemies.Count / _totalNumberOfShootSpots;
			} else {
				return 0f;
			}
		}
	}

	/// <summary>
	/// Starts at 1 and is incremented by each Continue, so the first continue brings it to 2.
	/// </summary>
	private int _nbContinueshasNeeded = 1;
	/// <summary>
	/// Stored on the InGameScene instance. Awake calls raise it and Start calls lower it, and when
	/// it reaches zero the setter counts the shoot spots and starts the readiness timer. The setter
	/// uses WaveManager.Instance, so a WaveManager must already be registered by its Awake at that
	/// point.
	/// </summary>
	public static int NbDestinationZoneAndSpawnPointAwakenButNotStarted {

		get {
			if(_accessor == null) {
				_accessor = InGameScene.GetInGameSceneAccessor();
			}
			return _accessor.InGameSceneInstance.NbDestinationZoneAndSpawnPointAwakenButNotStarted;
		}
		
		set {
			if(_accessor == null) {
				_accessor = InGameScene.GetInGameSceneAccessor();
			}

			_accessor.InGameSceneInstance.NbDestinationZoneAndSpawnPointAwakenButNotStarted = value;
			
			if(value  == 0) {
				WaveManager.Instance._totalNumberOfShootSpots = 0;
				foreach(DestinationZone zone in WaveManager.Instance._destinationZones) {
					// Exact type comparison, so only zones whose runtime type is ShootZone itself
					// add positions; subclasses of ShootZone do not.
					if(zone.GetType() == typeof(ShootZone)) {
						WaveManager.Instance._totalNumberOfShootSpots += zone.AvailablePositionCount;
					}
				}

				WaveManager.Instance._timeAccuBeforeSceneIsReady = 0f;
			}
		}
	}
	
	public bool SceneIsReady
	{
		get { return _sceneIsReady; }
	}

	public int NbContinueshasNeeded {
		get { return _nbContinueshasNeeded; }
	}

	[HideInInspector]
	public List<MissionDescription> missions = new List<MissionDescription>(missionEnumToMissionDescriptions());
	private static List<MissionDescription> missionEnumToMissionDescriptions() {
		List<MissionDescription> Missions = new List<MissionDescription>();
		foreach(EMission missionType in Enum.GetValues(typeof(EMission))) {
			MissionDescription missionDescription = new MissionDescription();
			missionDescription.missionType = missionType;
			Missions.Add(missionDescription);
		}
		return Missions;
	}

	public EMission CurrentMissionType {
		get { return _currentMission.missionType; }
	}

	/// <summary>
	/// Set in Start from the build configuration; while false, categories flagged bonusPattern are
	/// skipped.
	/// </summary>
	private bool _useSponsoredWaves = false;

	public bool FirstWaveHasBeenLaunched {
		get { return _firstWaveHasBeenLaunched; }
	}

	public float TimerDuration {
		get { return _continueTimer.TimerDuration; }
	}

	public float RescueTeamTimerRatio {
		get	{ return _continueTimer.timerRatio; }
	}
	
	/// <summary>
	/// Cached from the Yeti's hit point event and reset by Continue.
	/// </summary>
	private bool _YetiIsAlive = true;
	private bool _firstWaveHasBeenLaunched = false;
	private bool _lastWaveHasBeenLaunched = false;
	/// <summary>
	/// Set when the outcome is decided. While it is set, CheckVictoryConditions returns true and
	/// Update stops updating waves; Continue clears it.
	/// </summary>
	private bool _hasAlreadyHandleVictoryOrGameOver = false;
	private bool _victory = false;
	public bool WaitingForRescueTeam {
		get { return _continueTimer.inTimer; }
	}
	/// <summary>
	/// Updated every frame. While _frozenAfterContinue is true, CheckVictoryConditions returns true
	/// and waves are not updated.
	/// </summary>
	[SerializeField]
	private GameplayTimer _freezeAfterContinue = new GameplayTimer();
	private bool _frozenAfterContinue = false;
	public bool MissionIsFinished {
		get { return _hasAlreadyHandleVictoryOrGameOver; }
	}
	/// <summary>
	/// Set by a scripted tutorial or by a wave with a manual next-wave condition, and cleared by
	/// the next LaunchNextWave(null).
	/// </summary>
	private bool _isWaitingForManualNexWave = false;
	[SerializeField]
	private GameplayTimer _continueTimer = new GameplayTimer();
	private MissionDescription _currentMission;
	private bool _continueHasBeenUsedDuringThisMission = false;
	private Wave currentWave = null;
	private bool _registeredOnExitScene = false;
	private bool _continueTimerEnd = false;

	private static Color gizmoSpawnPointRayColor = new Color(0.5f, 1.5f, 0f, 1f);
	private static Color gizmoDestinationZoneRayColor = new Color(1.5f, 0.5f, 0f, 1f);
	private static float gizmoSphereSize = 1f;

	/// <summary>
	/// Static and shared by the static properties and the instance. It is fetched lazily and
	/// dismissed in OnDestroy, so the next Awake fetches a fresh one.
	/// </summary>
	private static InGameScene.InGameSceneAccessor _accessor = null;

	/// <summary>
	/// Unsubscribes the exit-scene handlers if OnStartExitScene has not already run, then releases
	/// the shared accessor.
	/// </summary>
	void OnDestroy()
	{
		if(_registeredOnExitScene)
			OnStartExitScene();

		_accessor.DismissAccessor();
		_accessor = null;
		
		SpawnPoint.spawnPointIsAvailableEvent -= SpawnPointIsAvailable;
	}

	/// <summary>
	/// Returns null before any accessor has been obtained and after OnDestroy has cleared it.
	/// </summary>
	public static WaveManager Instance {
		get {
			return _accessor == null ? null : _accessor.InGameSceneInstance.WaveManagerInstance;
		}
	}

	/// <summary>
	/// Registers this manager on the scene before anything else, because the counter setter and the
	/// static Instance read it.
	/// </summary>
	void Awake()
	{
		if(_accessor == null) {
			_accessor = InGameScene.GetInGameSceneAccessor();
		}

		_accessor.InGameSceneInstance.WaveManagerInstance = this;
		
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitScene = true;
		
		Character.SomethingHappenToAnyCharacter += ACharacterHasDied;

		// Raised here and lowered at the end of Start, so the scene cannot be judged ready before
		// this manager has built its wave list.
		NbDestinationZoneAndSpawnPointAwakenButNotStarted++;

		foreach(SpawnPoint.ESpawnPointType espawnpointType in Enum.GetValues(typeof(SpawnPoint.ESpawnPointType))) {
			spawnPoints [espawnpointType] = new HashSet<SpawnPoint> ();
		}

		SpawnPoint.spawnPointIsAvailableEvent += SpawnPointIsAvailable;
	}

	/// <summary>
	/// Resets pathfinding and unsubscribes from events; the flag tells OnDestroy not to repeat
	/// this.
	/// </summary>
	void OnStartExitScene()
	{
		ValbezoPath.ResetDijkstra();

		Character.SomethingHappenToAnyCharacter -= ACharacterHasDied;
		Yeti.Instance.HitPointHasChanged -= YetiHitPointsChanged;
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitScene = false;
	}

	/// <summary>
	/// Mission choice order: a tutorial if TutoManager says so, otherwise
	/// MissionVariables.nextMission, otherwise easy.
	/// </summary>
	void Start() 
	{
		// Set the sponsored waves accoeding to the build configuration
		if(BuildConfigVariables.Instance != null && 
		   BuildConfigVariables.Instance.ContainsVariable("valbezo.application.type")) {
			string appType = BuildConfigVariables.Instance["valbezo.application.type"];
			// Only the values "sponsored" and "premium" turn sponsored waves on; any other value
			// leaves them off.
			_useSponsoredWaves = (appType.Equals ("sponsored")
			                      || appType.Equals ("premium")) 
				? true : false;

		} else {
			ValbezoDebug.LogWarning("There is no \"valbezo.application.type\" in the BuildConfigVariables. Defaulting to false.");
			_useSponsoredWaves = false;
		}

		EMission nextMission = EMission.E_MISSION_EASY;

		if ((TutoManager.Instance != null) && (TutoManager.Instance.MissionIsATuto)) {
			nextMission = EMission.E_MISSION_TUTO;
		} else if (MissionVariables.Instance != null) {
			nextMission = MissionVariables.Instance.nextMission;
		}

		if (missions.Count <= 0) {
			ValbezoDebug.LogError("[WaveManager] no mission defined at all!!!");
			return;
		}

		// Example: with 2 missions defined and nextMission E_MISSION_TUTO (index 2), 2 < 3 holds,
		// so it falls back to easy.
		if (missions.Count > 0 && missions.Count < (int)nextMission + 1) {
			ValbezoDebug.LogError("[WaveManager] no mission defined for " + nextMission + " defaulting to " + EMission.E_MISSION_EASY);
			nextMission = EMission.E_MISSION_EASY;
		}

		_currentMission = missions[(int)nextMission];
		_currentMission.missionType = nextMission;

		_poolManager = GetComponent<CharacterPoolManager>();
		_poolManager.SetMission(nextMission);

		// Patterns must be loaded first, because AddPatternCategoryListToTheWaveList reads
		// _patterns by category.
		LoadAllPatternsNeededForTheCurrentMission();
		AddPatternCategoryListToTheWaveList(_currentMission.startWavePatternCategories);

		Yeti.Instance.HitPointHasChanged += YetiHitPointsChanged;

		_continueTimer.Init();

		// Lowered last, so when the counter reaches zero the start waves are already queued.
		NbDestinationZoneAndSpawnPointAwakenButNotStarted--;
	}
	
	/// <summary>
	/// Starts at MaxValue so the very first frame cannot count as a stable previous frame.
	/// </summary>
	private float _previousFrameTime = float.MaxValue;

	void Update()
	{
		if (_timeAccuBeforeSceneIsReady >= 0f) {
			float dt = Time.deltaTime;
			_timeAccuBeforeSceneIsReady += dt;


			// Ready after 10 s, or after 2 s once two consecutive frames each took at most 0.07 s.
			// Example: at 2.1 s with dt 0.016 and a previous frame of 0.05, it fires.
			if (( _timeAccuBeforeSceneIsReady >= 10.0f) || ( ( _timeAccuBeforeSceneIsReady >= 2.0f) && (dt <= 0.07f) && (_previousFrameTime <= 0.07f) ) ) {
				// Reset to -1 so this block runs once per time the counter reaches zero.
				_timeAccuBeforeSceneIsReady = -1f;
				if ((TutoManager.Instance != null) && (TutoManager.Instance.MissionIsScripted)) {
					ValbezoDebug.Log("[WaveManager] The mission is " + CurrentMissionType + " waiting for a manual launch because of a tuto mission TutoManager.");
					_isWaitingForManualNexWave = true;
				} else {
					ValbezoDebug.Log("[WaveManager] The mission is " + CurrentMissionType + " launching the first wave right away.");
					// A null sender means the first launch, with no previous wave to unsubscribe
					// from.
					Instance.LaunchNextWave(null);
				}

				_sceneIsReady = true;
				if(SceneIsReadyEvent != null) {
					SceneIsReadyEvent();
				}


				if(LateSceneIsReadyEvent != null) {
					LateSceneIsReadyEvent();
				}
			}
			_previousFrameTime = dt;
		}

		// The readiness check above still runs while paused; timers, victory checks and waves do
		// not.
		if (InGameScene.Paused)
			return;

		_freezeAfterContinue.Update();
		_continueTimer.Update();

		// A true result means the mission is decided or frozen, so waves are not updated this
		// frame.
		if(CheckVictoryConditions()) {
			return;
		}

		// Waves launched or finished during these updates are recorded in the pending lists. They
		// are applied after the loop, because changing a HashSet while enumerating it throws.
		foreach(Wave wave in _activeWaves)
		{
			wave.Update();
		}

		// Removals are applied before additions, so a wave queued for both in one frame stays
		// active.
		foreach(Wave wave in _toBeRemovedWaves)
		{
			_activeWaves.Remove(wave);
		}
		_toBeRemovedWaves.Clear();

		foreach(Wave wave in _toBeAddedWaves)
		{
			_activeWaves.Add(wave);
		}
		_toBeAddedWaves.Clear();
	}

	private void YetiHitPointsChanged(Hittable yeti)
	{
		_YetiIsAlive = Yeti.Instance.IsAlive;
	}

	/// <summary>
	/// The Yeti's death is checked before the victory condition, so a defeat wins over a victory
	/// reached in the same frame.
	/// </summary>
	private bool CheckVictoryConditions()
	{
		if(_hasAlreadyHandleVictoryOrGameOver || _frozenAfterContinue) {
			return true;
		}

		if(!_YetiIsAlive) {
			// Yeti has lost!
			HandleVictoryOrGameOver(false);
			return true;
		}

		switch(_currentMission.victoryCondition) {
			case EVictoryCondition.E_VICTORY_CONDITION_COLLECTED_MONEY:
				if((ScoreManager.Instance.NbDollarsEarnedThisMission >= _currentMission.victoryConditionAmount)) {
					HandleVictoryOrGameOver(true);
					return true;
				}
				break;
			case EVictoryCondition.E_VICTORY_CONDITION_TIME:
				if((ScoreManager.Instance.MissionTime >= _currentMission.victoryConditionAmount)) {
					HandleVictoryOrGameOver(true);
					return true;
				}
				break;
			case EVictoryCondition.E_VICTORY_CONDITION_END_START_WAVE:
				// Needs both the empty queue flag set by LaunchNextWave and no tracked enemies
				// left.
				if(_lastWaveHasBeenLaunched && activeEnemies.Count == 0) {
					HandleVictoryOrGameOver(true);
					return true;
				}
				break;
		}

		return false;
	}

	/// <summary>
	/// Skips MissionHasFinishedEvent and the rescue timer: it raises the surrender event, then the
	/// final event as a defeat.
	/// </summary>
	public void SurrenderMission()
	{
		_victory = false;
		if(MissionHasBeenSurrendered != null) {
			MissionHasBeenSurrendered();
		}

		HandleReallyVictoryOrGameOver();
	}

	public void HandleVictoryOrGameOverDebug(bool victory)
	{
		HandleVictoryOrGameOver(victory);
	}

	/// <summary>
	/// A defeat does not raise the final event here. That waits for the rescue timer to end through
	/// LaunchTimerContinue, or is replaced by Continue.
	/// </summary>
	private void HandleVictoryOrGameOver(bool victory)
	{
		_victory = victory;
		_hasAlreadyHandleVictoryOrGameOver = true;

		if(MissionHasFinishedEvent != null) {
			MissionHasFinishedEvent(victory, _currentMission);
		}

		if(victory) {
			HandleReallyVictoryOrGameOver();
		}
	}

	/// <summary>
	/// Does nothing for missions TutoManager marks as not losable. It subscribes the end handler
	/// each time the timer starts, and that handler removes itself.
	/// </summary>
	public void LaunchTimerContinue() {
		if (TutoManager.Instance == null || !TutoManager.Instance.MissionIsNotLoosable) {
			_continueTimerEnd = false;
			_continueTimer.timerEndedEvent += HandleRescueTeamEndTimer;
			_continueTimer.StartTimer();

			if(RescueTeamHasStartedEvent != null) {
				RescueTeamHasStartedEvent(_victory, _currentMission);
			}
		}
	}

	/// <summary>
	/// Unsubscribes itself so a later timer start does not call it twice.
	/// </summary>
	private void HandleRescueTeamEndTimer() {
		_continueTimerEnd = true;
		_continueTimer.timerEndedEvent -= HandleRescueTeamEndTimer;
		if(RescueTeamHasFinishedEvent != null) {
			RescueTeamHasFinishedEvent(_victory, _currentMission);
		}
		HandleRescueTeamEndTimerOrCameraAnimationEnd();
	}

	/// <summary>
	/// Stops the countdown without raising RescueTeamHasFinishedEvent or the final event.
	/// </summary>
	public void StopContinueTimerAndSubscribe()
	{
		_continueTimer.timerEndedEvent -= HandleRescueTeamEndTimer;
		_continueTimer.Stop();
		_continueTimerEnd = true;
	}

	private void HandleRescueTeamEndTimerOrCameraAnimationEnd()
	{
		// Both the timer end and a decided outcome are needed before the final event is raised.
		if(_continueTimerEnd && _hasAlreadyHandleVictoryOrGameOver) {
			HandleReallyVictoryOrGameOver();
		}
	}

	private void HandleReallyVictoryOrGameOver()
	{
		if(MissionHasReallyFinishedEvent != null) {
			MissionHasReallyFinishedEvent(_victory, _currentMission);
		}
	}

	/// <summary>
	/// Refused for an undecided mission, a victory, or a not-losable tutorial. Otherwise it revives
	/// the Yeti with 1 hit point and cancels the rescue timer. Clearing the outcome flag lets
	/// Update resume victory checks and waves on the next frame.
	/// </summary>
	public void Continue()
	{
		if(!_hasAlreadyHandleVictoryOrGameOver) {
			ValbezoDebug.LogError("[WaveManager] You are trying to continue an unfinished mission!");
			return;
		} else if(_victory) {
			ValbezoDebug.LogError("[WaveManager] You are trying to continue a victorious mission!");
			return;
		} else if ((TutoManager.Instance != null) && (TutoManager.Instance.MissionIsNotLoosable)) {
			ValbezoDebug.LogError("[WaveManager] You are trying to continue a tutorial mission!");
			return;
		}

		_hasAlreadyHandleVictoryOrGameOver = false;

		Yeti.Instance.hitPointProperties.hitPoint = 1;
		_YetiIsAlive = true;

		_continueTimer.Stop();
		_continueTimer.timerEndedEvent -= HandleRescueTeamEndTimer;

		_continueHasBeenUsedDuringThisMission = true;
		_nbContinueshasNeeded++;
		if(ContinueHasBeenUsedEvent != null) {
			ContinueHasBeenUsedEvent();
		}

		// The counter includes its starting value of 1, so the achievement is reached after one
		// continue fewer than the threshold.
		if (_nbContinueshasNeeded >= StaticGameData.achievement05continues) {
			UserGameCenterYeti.Instance.UnlockAchievements (EAchievementsYeti.E_ACHIEVEMENT_05);
		}

		ContinueYeti.Instance.LaunchContinue();
	}

	/// <summary>
	/// Same path as the first launch: a null sender also clears a pending manual wait.
	/// </summary>
	public void LaunchWave() {
			LaunchNextWave (null);
	}

	/// <summary>
	/// Queue of waves not yet launched; waves are taken from its front.
	/// </summary>
	private LinkedList<Wave> _waveList = new LinkedList<Wave>();
	/// <summary>
	/// Launched waves that got no spawn point, kept in launch order until SpawnPointIsAvailable
	/// places them.
	/// </summary>
	private LinkedList<Wave> _waitingWaveList = new LinkedList<Wave>();
	/// <summary>
	/// Category path to its patterns, where each pattern is a list of template waves that
	/// AddPatternCategoryListToTheWaveList copies.
	/// </summary>
	private Dictionary<string, List<List<Wave>>> _patterns = new Dictionary<string, List<List<Wave>>>();

	private HashSet<Wave> _activeWaves = new HashSet<Wave>();
	private List<Wave> _toBeRemovedWaves = new List<Wave>();
	private List<Wave> _toBeAddedWaves = new List<Wave>();

	private List<Character.ECharacterType> _charactersHasAlreadyAppeared = new List<Character.ECharacterType>();

	/// <summary>
	/// First unsubscribes from the sender in the same way it was subscribed, which depends on its
	/// next-wave condition. Then it refills the queue if needed, takes the next wave, subscribes
	/// according to that wave's condition, places it on a spawn point or parks it, and starts it.
	/// </summary>
	private void LaunchNextWave(Wave sender) {
		_firstWaveHasBeenLaunched = true;
		if(sender != null) {
			
			ValbezoDebug.Log("[WaveManager] Unregistering from previous wave " + sender.ToString() + ". Previous wave trigger condition was " + sender.nextWaveCondition);
			
			if(sender.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT) {
				notAnyoneLeft -= LaunchNextWave;
			} else if(sender.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_MANUAL) {
				ValbezoDebug.LogError("[WaveManager] A wave is triggering a manual condition! Should not happen!");
			} else {
				sender.TriggerEvent -= LaunchNextWave;
			}
			
			if(currentWave.CanBeDisposed) {
				_toBeRemovedWaves.Add(sender);
			}
		} else {
			if(_isWaitingForManualNexWave) {
				ValbezoDebug.Log("[WaveManager] Manually launch next wave!");
				_isWaitingForManualNexWave = false;
			} else {
				ValbezoDebug.Log("[WaveManager] Sender is null, launching the first wave!");
			}
		}
		
		// With the END_START_WAVE condition, an empty queue only sets the last-wave flag and
		// launches nothing, so victory then waits for the enemy count to reach zero.
		if(_waveList.Count <= 0) {

			ValbezoDebug.Log("[WaveManager] Wave list is empty, either victory or add loop patterns.");
			
			if(_currentMission.victoryCondition == EVictoryCondition.E_VICTORY_CONDITION_END_START_WAVE) {
				_lastWaveHasBeenLaunched = true;
				return;
			} else {
				AddPatternCategoryListToTheWaveList(_currentMission.loopWavePatternCategories);
			}
		}

		// The queue can still be empty here, for example when the loop categories are empty or are
		// all bonus patterns while sponsored waves are off.
		if(_waveList.First == null) {
			ValbezoDebug.LogWarning("[WaveManager] Something is wrong with waves, empty list");
		} else {
			Wave wave = _waveList.First.Value;
			_waveList.RemoveFirst();
			_toBeAddedWaves.Add(wave);
			wave.WaveEndEvent += WaveIsFinished;

			ValbezoDebug.Log("[WaveManager] next Wave " + wave.ToString() + " has been chosen. Registering on it. Condition is " + wave.nextWaveCondition + ".");

			// NOT_ANYONE_LEFT waits first for the wave's trigger and then for an empty board.
			// MANUAL waits for LaunchWave. Any other condition launches the next wave directly
			// from the trigger.
			if(wave.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_NOT_ANYONE_LEFT) {
				wave.TriggerEvent += WaitForNoOneLeft;
			} else if(wave.nextWaveCondition == Wave.ENextWaveCondition.E_NEXT_WAVE_CONDITION_MANUAL) {
				_isWaitingForManualNexWave = true;
			} else {
				wave.TriggerEvent += LaunchNextWave;
			}

			currentWave = wave;

			SpawnPoint sp = GetASpawnPoint(currentWave.preferedSpawnPointOrder);
			if(sp != null) {
				sp.SpawnWave(currentWave);
				ValbezoDebug.Log("[WaveManager] Next Wave has been assigned an available spawn point.");
			} else {
				ValbezoDebug.Log("[WaveManager] Next Wave has no spawn point available, put it in the waiting list.");
				// While parked, every character the wave tries to spawn is reported as lacking a
				// spawn point, until the wave is placed or ends.
				_waitingWaveList.AddLast(currentWave);
				currentWave.WaveSpawnEvent += characterInWaitingPool;
				currentWave.WaveEndEvent += characterInWaitingPoolHasFinished;
			}
			
			// Started whether or not it has a spawn point; it joins _activeWaves on the next
			// Update.
			currentWave.Start();
		}
	}
	
	/// <summary>
	/// If the board is already empty it launches right away, because notAnyoneLeft is raised only
	/// when a tracked enemy leaves. LaunchNextWave then unsubscribes it again.
	/// </summary>
	private void WaitForNoOneLeft(Wave sender) {
		ValbezoDebug.Log("[WaveManager] Wave " + sender.ToString() + " is trigger and will wait for no one left.");
		sender.TriggerEvent -= WaitForNoOneLeft;
		notAnyoneLeft += LaunchNextWave;
		if(activeEnemies.Count <= 0) {
			LaunchNextWave(sender);
		}
	}


	/// <summary>
	/// The first type in the given order with any available point wins, and one of its points is
	/// picked at random. Returns null when no listed type has an available point.
	/// </summary>
	private SpawnPoint GetASpawnPoint(List<SpawnPoint.ESpawnPointType> spawnPointTypeOrder)
	{
		SpawnPoint sp = null;


		foreach(SpawnPoint.ESpawnPointType spawnPointType in spawnPointTypeOrder) {
			List<SpawnPoint> availableSpawnPoints = new List<SpawnPoint>();
			HashSet<SpawnPoint> spawnPointsOfType = spawnPoints[spawnPointType];
			foreach(SpawnPoint spawnPoint in spawnPointsOfType) {
				if(spawnPoint.SpawnPointState == SpawnPoint.ESpawnPointState.E_SPAWN_POINT_AVAILABLE) {
					availableSpawnPoints.Add(spawnPoint);
				}
			}
			
			if(availableSpawnPoints.Count > 0) {
				sp = availableSpawnPoints[UnityEngine.Random.Range(0, availableSpawnPoints.Count)];

				break;
			}
		}
		return sp;
	}
	
	private void WaveIsFinished(Wave sender)
	{
		ValbezoDebug.Log("[WaveManager] Wave " + sender.ToString() + " is Finished.");

		sender.WaveEndEvent -= WaveIsFinished;
		if(sender.CanBeDisposed) {
			_toBeRemovedWaves.Add(sender);
		}
	}

	/// <summary>
	/// Drops finished waves only from the head of the list. It then gives this point to the first
	/// waiting wave that lists the point's type, and any other waves keep waiting.
	/// </summary>
	private void SpawnPointIsAvailable(SpawnPoint sp)
	{
		while(_waitingWaveList.Count > 0 && _waitingWaveList.First.Value.Finished) {
			_waitingWaveList.RemoveFirst();
		}

		SpawnPoint.ESpawnPointType spawnPointType = sp.SpawnPointType;

		LinkedListNode<Wave> currentNode = _waitingWaveList.First;
		while(currentNode != null) {
			if(currentNode.Value.preferedSpawnPointOrder.Contains(spawnPointType)) {
				currentNode.Value.WaveSpawnEvent -= characterInWaitingPool;
				currentNode.Value.WaveEndEvent -= characterInWaitingPoolHasFinished;
				sp.SpawnWave(currentNode.Value);
				break;
			} 
			
			currentNode = currentNode.Next;
		}
		
		if(currentNode != null) {
			_waitingWaveList.Remove(currentNode);
		}
	}

	/// <summary>
	/// Each category, except a bonus one while sponsored waves are off, contributes one randomly
	/// drawn pattern whose waves are all copied onto the queue. Example: a 3-wave pattern flagged
	/// largeWave and increment gives a first copy with both, then two plain copies.
	/// </summary>
	private void AddPatternCategoryListToTheWaveList(List<WavePatternCategory> patternCategoryList) {
		foreach(WavePatternCategory wavePatternCategory in patternCategoryList) {
			if(!wavePatternCategory.bonusPattern || _useSponsoredWaves) {
				string category = wavePatternCategory.category;
				
				List<List<Wave>> categorylist = _patterns[category];
				List<Wave> wavePattern = categorylist[UnityEngine.Random.Range(0, categorylist.Count)];

				bool isLarge = wavePatternCategory.largeWave;
				bool doIncrement = wavePatternCategory.increment && wavePatternCategory.incrementer != null;
				foreach(Wave waveInPattern in wavePattern) {
					if(isLarge && doIncrement) {
						_waveList.AddLast(new Wave(waveInPattern, wavePatternCategory.spawnAndDestinationTemplate, wavePatternCategory.characterType, wavePatternCategory.largeWaveType, wavePatternCategory.incrementer));
						isLarge = false;
						doIncrement = false;
					} else if(isLarge){
						_waveList.AddLast(new Wave(waveInPattern, wavePatternCategory.spawnAndDestinationTemplate, wavePatternCategory.characterType, wavePatternCategory.largeWaveType));
						isLarge = false;
					} else if(doIncrement){
						_waveList.AddLast(new Wave(waveInPattern, wavePatternCategory.spawnAndDestinationTemplate, wavePatternCategory.characterType, wavePatternCategory.incrementer));
						doIncrement = false;
					} else {
						_waveList.AddLast(new Wave(waveInPattern, wavePatternCategory.spawnAndDestinationTemplate, wavePatternCategory.characterType));
					}
				}
			}
		}
	}

	/// <summary>
	/// Collects the distinct categories, finds matching resource files through the list asset,
	/// loads each pattern, and stores its waves under the category.
	/// </summary>
	private void LoadAllPatternsNeededForTheCurrentMission()
	{
		HashSet<string> categoryList = new HashSet<string>();

		foreach(WavePatternCategory category in _currentMission.startWavePatternCategories) {
			categoryList.Add(category.category);
		}

		foreach(WavePatternCategory category in _currentMission.loopWavePatternCategories) {
			categoryList.Add(category.category);
		}

		if(categoryList.Count == 0) {
			ValbezoDebug.LogError("[WaveManager] No patterns for this mission!");
			return;
		}

		string aCategory = categoryList.First();
		// Index just past the third '/' of the first category. Example: "A/B/C/D/E" gives 6, so
		// Substring leaves "D/E". It is applied to every listed path, so all of them must share
		// that prefix depth.
		int index = aCategory.IndexOf('/', aCategory.IndexOf('/', aCategory.IndexOf('/') + 1) + 1) + 1;

		// recupere la liste de tout les patterns disponibles
		FileNameList patternListFile = (FileNameList)Resources.Load("Waves/WavePatterns/WavePatternList");
		if(patternListFile == null)
			return;
		foreach(string directoryPath in categoryList)
		{
			List<List<Wave>> WaveListContainer = new List<List<Wave>>();
						
			// recupere tous les patterns qui sont dans le dossier qui correspond au chemin stockee dans le dico
			List<string> resourcePaths = patternListFile.fileNameList.FindAll(s => s.StartsWith(directoryPath));
			
			foreach(string path in resourcePaths) {
				string resourcePath = path.Replace("\\", "/");
				resourcePath = resourcePath.Substring(index);
				WavePattern wavePattern = (WavePattern)Resources.Load(resourcePath);
				
				List<Wave> waves = new List<Wave>();
				
				if(wavePattern)
				{
					// Takes the last two path segments as the wave category. Example: "D/E/F"
					// gives "E/F".
					int lastIndexOfIndex = resourcePath.LastIndexOf("/", resourcePath.LastIndexOf("/") - 1);
					string category = resourcePath.Substring(lastIndexOfIndex + 1);
					
					foreach(WaveConstructor waveConstructor in wavePattern.waveList)
					{
						// recupere le pattern
						waves.Add(Wave.FromWaveConstructor(waveConstructor, category));
					}
				}
				else {
					ValbezoDebug.LogError("[Wave] pattern undefined " + resourcePath);
				}
				
				// stocke le pattern dans un double dico
				WaveListContainer.Add(waves);
			}
			
			// Dictionary.Add throws on a repeated key; categoryList is a set, so each category is
			// added once per call.
			_patterns.Add(directoryPath, WaveListContainer);

			Resources.UnloadUnusedAssets();
		}
	}

	/// <summary>
	/// Registration order does not matter: each new zone or spawn point is linked to everything of
	/// the other kind already registered, so every registered spawn point ends up linked to every
	/// registered zone.
	/// </summary>
	public void registerADestinationZone(DestinationZone dz)
	{
		_destinationZones.Add(dz);

		foreach(HashSet<SpawnPoint> spawnPointsOfType in spawnPoints.Values) {
			foreach(SpawnPoint spawnPoint in spawnPointsOfType) {
				spawnPoint.registerADestinationZone(dz);
			}
		}
	}

	public void registerASpawnPoint(SpawnPoint sp)
	{
		spawnPoints[sp.SpawnPointType].Add(sp);

		foreach(DestinationZone destinationZone in _destinationZones) {
			sp.registerADestinationZone(destinationZone);
		}
	}

	/// <summary>
	/// A null instance from the pool is returned but not tracked. The first-appearance event can
	/// still fire for that type, and Dictionary.Add throws if the same object is already active.
	/// </summary>
	public GameObject GetACharacter(Character.ECharacterType eCharacterType)
	{
		Pool pool = _poolManager.GetPool(eCharacterType);

		GameObject newInstance = pool.GetInstance();


		if(ANewCharacterAppear != null && !_charactersHasAlreadyAppeared.Contains(eCharacterType)) {
			_charactersHasAlreadyAppeared.Add(eCharacterType);
			ANewCharacterAppear(eCharacterType);
		}

		if(newInstance != null) {
			activeEnemies.Add(newInstance, pool);
		}

		return newInstance;
	}

	private void ACharacterHasDied(GameObject character, Character.ECharacterEventType eEventType)
	{
		// Only a real death or the end of a climb releases the enemy; other character events are
		// ignored.
		if(eEventType == Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED ||
		   eEventType == Character .ECharacterEventType.E_CHARACTER_EVENT_END_CLIMBING){
			character.GetComponent<Character> ().controller.SetNextController (null);
			// Indexing throws for a character that is not tracked.
			activeEnemies[character].DisposeInstance(character);
			activeEnemies.Remove(character);
			if(activeEnemies.Count == 0 && notAnyoneLeft != null) {
				// currentWave is passed as the sender, so LaunchNextWave unsubscribes according to
				// the latest wave's condition.
				notAnyoneLeft(currentWave);
			}
		}
	}

	/// <summary>
	/// Draws a sphere at each registered spawn point and destination zone, with a line to each from
	/// the manager.
	/// </summary>
	void OnDrawGizmosSelected()
	{
		foreach(KeyValuePair<SpawnPoint.ESpawnPointType, HashSet<SpawnPoint>> key_valuePair in spawnPoints) {
			foreach(SpawnPoint spawnPoint in key_valuePair.Value) {
				Gizmos.color = gizmoSpawnPointRayColor;
				Vector3 spawnPosition = spawnPoint.transform.position;
				Gizmos.DrawWireSphere(spawnPosition, gizmoSphereSize);
				Gizmos.DrawLine(transform.position, spawnPosition);
			}
		}

		foreach(DestinationZone destinationZone in _destinationZones) {
			Gizmos.color = gizmoDestinationZoneRayColor;
			Vector3 destinationPosition = destinationZone.transform.position;
			Gizmos.DrawWireSphere(destinationPosition, gizmoSphereSize);
			Gizmos.DrawLine(transform.position, destinationPosition);
		}
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawIcon(transform.position, "WaveManager.png", false);
	}

	private void characterInWaitingPoolHasFinished(Wave sender) {
		sender.WaveSpawnEvent -= characterInWaitingPool;
		sender.WaveEndEvent -= characterInWaitingPoolHasFinished;
	}

	/// <summary>
	/// Reports one missing spawn point for each character the parked wave tried to spawn.
	/// </summary>
	private void characterInWaitingPool(Wave sender, int nbChar) {
		for(int i = 0; i < nbChar; i++) {
			characterNotSpawned(sender, ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_NO_SPAWNPOINT);
		}
	}
	
	public enum ENotSpawnedCause
	{
		E_NOT_SPAWNED_CAUSE_NO_SHOOTZONE,
		E_NOT_SPAWNED_CAUSE_NO_SPAWNPOINT,
		E_NOT_SPAWNED_CAUSE_EMPTY_POOL
	}
	
	/// <summary>
	/// Silent unless showDebugLogForNoSpawnReason is set in the Inspector.
	/// </summary>
	public void characterNotSpawned(object sender, ENotSpawnedCause because)
	{
		if(!showDebugLogForNoSpawnReason) {
			return;
		}
		
		switch(because) {
			case ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_EMPTY_POOL:
				ValbezoDebug.Log("A character has not been spawned because its pool is empty ( from " + sender + " ).");
				break;
			case ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_NO_SHOOTZONE:
				ValbezoDebug.Log("A character has not been spawned because no shoot zone has been found for him ( from " + sender + " ).");
				break;
			case ENotSpawnedCause.E_NOT_SPAWNED_CAUSE_NO_SPAWNPOINT:
				ValbezoDebug.Log("A character has not been spawned because its wave has not been assign a spawn point.");
				break;
		}
	}
}
