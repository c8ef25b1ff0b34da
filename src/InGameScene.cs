/*
 * Tracks in-game sessions as reference-counted InGameScene objects keyed by an increasing id, and
 * holds each session's registry of scene-wide objects such as managers, HUD screens and the camera
 * controller. Code obtains an InGameSceneAccessor from GetInGameSceneAccessor, reaches its session
 * through it, and calls DismissAccessor when done. The session is dropped once all of its
 * accessors are dismissed. Static state is shared by all sessions: the pause flag, the exit-frame
 * mark and the three events. WillExitInGameScene pauses, marks the current session as exiting and
 * raises the exit event, so later accessor requests start a fresh session instead of joining the
 * one that is ending.
 */
using UnityEngine;
using System.Collections.Generic;


public class InGameScene
{
	private InGameScene()
	{
	
	}
	
	
	/// <summary>
	/// Id of the newest session, which is also the current one. It starts at -1, so the first
	/// session gets id 0. Ids only grow and are never reused.
	/// </summary>
	private static int _lastAccessorId = -1;
	
	public delegate void func();
	/// <summary>
	/// Static events shared by all sessions, raised by WillExitInGameScene, Pause and Resume
	/// respectively, each only when a handler is attached.
	/// </summary>
	public static event func StartExitInGameSceneEvent;
	public static event func PauseEvent;
	public static event func ResumeEvent;
	
	/// <summary>
	/// Live sessions by id. An older session stays here, no longer current, until its last accessor
	/// is dismissed.
	/// </summary>
	private static Dictionary<int, InGameScene> _instances = new Dictionary<int, InGameScene>();
	
	/// <summary>
	/// Accessors handed out for this session and not yet dismissed. The session is removed from
	/// _instances when this count reaches zero.
	/// </summary>
	private int _numberOfAccessors = 0;
	/// <summary>
	/// Set by WillExitInGameScene and never cleared here. While it is true, new accessor requests
	/// open a new session.
	/// </summary>
	private bool _exitingInGameScene = false;
	/// <summary>
	/// True only while WillExitInGameScene runs the exit handlers and StartExit.
	/// </summary>
	private bool _firingStartExitInGameSceneEvent = false;
	
	/// <summary>
	/// Static, so it outlives sessions. Because WillExitInGameScene pauses, the flag stays true
	/// into the next session until something calls Resume.
	/// </summary>
	private static bool _paused = false;
	
	
	/// <summary>
	/// Frame in which an exit began, or -1 once a new session has been created. It is compared with
	/// Time.frameCount in GetInGameSceneAccessor.
	/// </summary>
	private static int _willExitInGameSceneFrame = 0;
	
	
	private List<DetourShootZone> _detourShootZoneList = new List<DetourShootZone>();
	private ScoreManager _scoreManagerInstance;
	private AudioManager _audioManagerInstance;
	private TargetsHelper _targetsHelperInstance;
	private FXManager _fxManagerInstance;
	private CrateManager _crateManagerInstance;
	public CoverFeedbackManager _coverFeedbackManagerInstance;
	private Bunker _bunkerInstance;
	private WaveManager _waveManagerInstance;

	/// <summary>
	/// Read and written only through NbDestinationZoneAndSpawnPointAwakenButNotStarted. Nothing in
	/// this class changes it on its own.
	/// </summary>
	private int _nbShootZoneAndSpawnPointAwakenButNotStarted = 0;
	
	private Dictionary<AbstractWeapon.EWeapon, AbstractWeapon> _abstractWeaponDictionary = new Dictionary<AbstractWeapon.EWeapon, AbstractWeapon>();
		
	
	private InGameInputController _inGameInputControllerInstance;
	
	private CameraController _cameraControllerInstance;
	
	private ContinueYeti _continueYetiInstance;
	private Triangle _triangleInstance;
	private InGameYetiScreen _inGameHUDInstance;
	private ScoreYetiScreen _scoreHUDInstance;
	private ShopYetiScreen _shopHUDInstance;
	
	private Sneeze _sneezeInstance;
	private MainLight _mainLightInstance;
	
	private TutoManager _tutoManagerInstance;
	
	
	private YetiAnimator _yetiAnimatorInstance;
	private Yeti _yetiInstance;
	
	private MenuYeti _menuYetiInstance;
	private LoadingScreenYeti _loadingScreenYetiInstance;
	private MusicManager _musicManagerInstance;
	
	/// <summary>
	/// Range feedbacks stored by RegisterRange and looked up by GetRange.
	/// </summary>
	private Dictionary<RangeData.ERange, RangeFeedback> _ranges = new Dictionary<RangeData.ERange, RangeFeedback>();
	
	
	
	/// <summary>
	/// Session at _lastAccessorId. It is null before the first session exists, and after the newest
	/// session has had all its accessors dismissed.
	/// </summary>
	private static InGameScene CurrentSceneInstance
	{
		get
		{
			if(_instances.ContainsKey(_lastAccessorId))
			{
				return _instances[_lastAccessorId];
			}
			else
			{
				return null;	
			}
		}
	}
	
	
	// id infrastructure
	
	
	
	public static InGameSceneAccessor GetInGameSceneAccessor()
	{
		// Joins the current session unless that session is gone, is firing or has started its
		// exit, or the exit began in this very frame. Any of those cases opens a new session
		// first. Example: session 3 is exiting, so a request creates session 4 and returns an
		// accessor with id 4. A second request then joins 4, because its flags are false and the
		// frame mark is -1.
		if(_instances.ContainsKey(_lastAccessorId))
		{
			InGameScene scene = _instances[_lastAccessorId];

			if(scene._firingStartExitInGameSceneEvent || scene._exitingInGameScene || _willExitInGameSceneFrame == Time.frameCount)
			{
				CreateNewInGameScene();
			}
		}
		else
		{
			CreateNewInGameScene();
		}
		
		
		// CurrentSceneInstance is non-null here, since a session either already existed or was
		// just created.
		CurrentSceneInstance._numberOfAccessors++;
		return new InGameSceneAccessor(_lastAccessorId);
	}
	
	/// <summary>
	/// Releases one accessor of session id. When the count reaches zero, the session is removed and
	/// GetInstance(id) throws from then on. An id with no live session only logs an error.
	/// </summary>
	public static void AccessorIsDismissed(int id)
	{
		if(_instances.ContainsKey(id))
		{
			InGameScene scene = _instances[id];

			scene._numberOfAccessors--;
			
			if(scene._numberOfAccessors <= 0)
			{
				_instances.Remove(id);
				ValbezoDebug.Log ("[InGameScene] Destroying InGameScene with id " + id);
			}
		}
		else
		{
			ValbezoDebug.LogError("[InGameScene] Accessor is dismissed, but its scene does not exist!");
		}
	}
	
	/// <summary>
	/// Makes the new session current by bumping _lastAccessorId. Older sessions remain in
	/// _instances until they are dismissed.
	/// </summary>
	private static void CreateNewInGameScene()
	{
		_lastAccessorId++;
		// The exit frame's mark is spent on this session, so later requests in that frame join it.
		_willExitInGameSceneFrame = -1;
		
		InGameScene scene = new InGameScene();
		_instances.Add( _lastAccessorId, scene );
		
		ValbezoDebug.Log ("[InGameScene] Creating new InGameScene with id " + _lastAccessorId );
	}
	
	/// <summary>
	/// Uses the dictionary indexer, so an id with no live session throws KeyNotFoundException
	/// instead of returning null.
	/// </summary>
	public static InGameScene GetInstance(int id)
	{
		return _instances[id];
	}
	
	
	// interface of InGameScene
	
	public static bool Paused
	{
		// Reports false while no session is current, whatever _paused holds.
		get
		{
			if(CurrentSceneInstance == null) return false;
			return _paused;
		}
		// Ignored while no session is current; otherwise it delegates to Pause or Resume.
		set
		{
			if(CurrentSceneInstance == null) return;
			
			if(value) Pause();
			else Resume();
		}
	}
	
	
	/// <summary>
	/// Idempotent: a second Pause does nothing. PauseEvent handlers run before
	/// InGameStageHelper.Pause and already see _paused as true.
	/// </summary>
	public static void Pause()
	{
		if(_paused)return;
		
		_paused = true;
		
		if(PauseEvent != null) PauseEvent();
		
		Valbezo.InGameStageHelper.Pause();
	}
	
	/// <summary>
	/// Idempotent like Pause. ResumeEvent handlers run before InGameStageHelper.Resume and already
	/// see _paused as false.
	/// </summary>
	public static void Resume()
	{
		if(!_paused)return;
		
		_paused = false;
		
		if(ResumeEvent != null) ResumeEvent();
		
		Valbezo.InGameStageHelper.Resume();
	}
	
	
	/// <summary>
	/// Reads the menu's InGame flag and does not consult the sessions tracked here.
	/// </summary>
	public static bool IsInGame
	{
		get
		{
			return MenuYeti.Instance.InGame;
		}
	}
	
	
	/// <summary>
	/// False with no current session. Once an exit has opened a new session, this reports the new
	/// session's flag, which is false.
	/// </summary>
	public static bool IsExitingInGame
	{
		get
		{
			if(CurrentSceneInstance == null) return false;
			return CurrentSceneInstance._exitingInGameScene;
		}
	}
	
	
	
	/// <summary>
	/// Only logs; it changes no session or pause state.
	/// </summary>
	public static void HasExitedInGameScene()
	{
		ValbezoDebug.Log("[Scene] Has exit In-Game!");
	}
	
	/// <summary>
	/// Needs a current session: with none, scene is null and the flag write throws
	/// NullReferenceException. The order matters. It pauses first, then sets both flags and the
	/// frame mark, so any accessor requested by a handler or by StartExit lands in a new session.
	/// The firing flag is cleared only after both have run, and the exiting flag stays set.
	/// </summary>
	public static void WillExitInGameScene()
	{
		ValbezoDebug.Log("[Scene] Exiting In-Game!");
		
		InGameScene.Pause();
		
		// Kept for the whole call: a handler may dismiss this session or open the next one.
		InGameScene scene = CurrentSceneInstance;
		scene._firingStartExitInGameSceneEvent = true;
		scene._exitingInGameScene = true;
		
		_willExitInGameSceneFrame = Time.frameCount;
		
		if(StartExitInGameSceneEvent != null)
			StartExitInGameSceneEvent();
		
		Valbezo.InGameStageHelper.StartExit();
		
		scene._firingStartExitInGameSceneEvent = false;
	}
	
	// wrappers of properties
	
	public List<DetourShootZone> DetourShootZoneList
	{
		get {
			return _detourShootZoneList;
		}
		// Replaces the list reference with no uniqueness check.
		set {
			_detourShootZoneList = value;
		}
	}
	
	
	
	
	/// <summary>
	/// Unlike most setters here, assigning null over an existing manager logs nothing, so the
	/// manager can be cleared. A second non-null value logs an error and still replaces the first.
	/// </summary>
	public ScoreManager ScoreManagerInstance
	{
		get {
			return _scoreManagerInstance;
		}
		set {
			if(_scoreManagerInstance != null && value != null) ValbezoDebug.LogError("[InGameScene] The Score Manager should be unique!"); _scoreManagerInstance = value;
		}
	}
	/// <summary>
	/// Logs an error when a manager is already set, even if the new value is null, then assigns
	/// anyway. Most setters below follow this same pattern.
	/// </summary>
	public AudioManager AudioManagerInstance
	{
		get {
			return _audioManagerInstance;
		}
		set {
			if(_audioManagerInstance != null) ValbezoDebug.LogError("[InGameScene] The Audio Manager should be unique!"); _audioManagerInstance = value;
		}
	}
	public TargetsHelper TargetsHelperInstance
	{
		get {
			return _targetsHelperInstance;
		}
		set {
			if(_targetsHelperInstance != null) ValbezoDebug.LogError("[InGameScene] The Targets Helper should be unique!"); _targetsHelperInstance = value;
		}
	}


	public FXManager FXManagerInstance
	{
		get {
			return _fxManagerInstance;
		}
		set {
			if(_fxManagerInstance != null) ValbezoDebug.LogError("[InGameScene] The FX Manager should be unique!"); _fxManagerInstance = value;
		}
	}
	public CrateManager CrateManagerInstance
	{
		get {
			return _crateManagerInstance;
		}
		set {
			if(_crateManagerInstance != null) ValbezoDebug.LogError("[InGameScene] The Crate Manager should be unique!"); _crateManagerInstance = value;
		}
	}
	public CoverFeedbackManager CoverFeedbackManagerInstance
	{
		get {
			return _coverFeedbackManagerInstance;
		}
		set {
			if(_coverFeedbackManagerInstance != null) ValbezoDebug.LogError("[InGameScene] The Cover Feedback Manager should be unique!"); _coverFeedbackManagerInstance = value;
		}
	}
	public Bunker BunkerInstance
	{
		get {
			return _bunkerInstance;
		}
		set {
			if(_bunkerInstance != null) ValbezoDebug.LogError("[InGameScene] The Bunker should be unique!"); _bunkerInstance = value;
		}
	}
	/// <summary>
	/// Same null-tolerant check as ScoreManagerInstance, so it can be cleared without an error.
	/// </summary>
	public WaveManager WaveManagerInstance
	{
		get {
			return _waveManagerInstance;
		}
		set {
			if(_waveManagerInstance != null && value != null) ValbezoDebug.LogError("[InGameScene] The Wave Manager should be unique!"); _waveManagerInstance = value;
		}
	}
	
	
	/// <summary>
	/// Exposes _nbShootZoneAndSpawnPointAwakenButNotStarted under a different name. Callers adjust
	/// it by reading and then writing it.
	/// </summary>
	public int NbDestinationZoneAndSpawnPointAwakenButNotStarted
	{
		get {
			return _nbShootZoneAndSpawnPointAwakenButNotStarted;
		}
		set {
			 _nbShootZoneAndSpawnPointAwakenButNotStarted = value;
		}
	}
	
	
	
	
	/// <summary>
	/// Getter only: callers fill and read the shared dictionary itself.
	/// </summary>
	public Dictionary<AbstractWeapon.EWeapon, AbstractWeapon> AbstractWeaponDictionary
	{
		get {
			return _abstractWeaponDictionary;
		}
	}
	
	
	
	
	public InGameInputController InGameInputControllerInstance
	{
		get {
			return _inGameInputControllerInstance;
		}
		set {
			if(_inGameInputControllerInstance != null) ValbezoDebug.LogError("[InGameScene] The InGameInputController should be unique!"); _inGameInputControllerInstance = value;
		}
	}
	
	
	
	
	
	public CameraController CameraControllerInstance
	{
		get {
			return _cameraControllerInstance;
		}
		set {
			if(_cameraControllerInstance != null) ValbezoDebug.LogError("[InGameScene] The CameraController should be unique!"); _cameraControllerInstance = value;
		}
	}
	
	
	public ContinueYeti ContinueYetiInstance
	{
		get {
			return _continueYetiInstance;
		}
		set {
			if(_continueYetiInstance != null) ValbezoDebug.LogError("[InGameScene] The ContinueYeti should be unique!"); _continueYetiInstance = value;
		}
	}


	public Triangle TriangleInstance
	{
		get {
			return _triangleInstance;
		}
		set {
			if(_triangleInstance != null) ValbezoDebug.LogError("[InGameScene] The triangle should be unique!"); _triangleInstance = value;
		}
	}


	public InGameYetiScreen InGameHUDInstance
	{
		get {
			return _inGameHUDInstance;
		}
		set {
			if(_inGameHUDInstance != null) ValbezoDebug.LogError("[InGameScene] The inGameHUD should be unique!"); _inGameHUDInstance = value;
		}
	}
	
	
	public ScoreYetiScreen ScoreHUDInstance
	{
		get {
			return _scoreHUDInstance;
		}
		set {
			if(_scoreHUDInstance != null) ValbezoDebug.LogError("[InGameScene] The scoreHUD should be unique!"); _scoreHUDInstance = value;
		}
	}
	
	
	public ShopYetiScreen ShopHUDInstance
	{
		get {
			return _shopHUDInstance;
		}
		set {
			if(_shopHUDInstance != null) ValbezoDebug.LogError("[InGameScene] The shopHUD should be unique!"); _shopHUDInstance = value;
		}
	}
	
	public Sneeze SneezeInstance
	{
		get {
			return _sneezeInstance;
		}
		set {
			if(_sneezeInstance != null) ValbezoDebug.LogError("[InGameScene] The sneeze should be unique!"); _sneezeInstance = value;
		}
	}
	
	public MainLight MainLightInstance
	{
		get {
			return _mainLightInstance;
		}
		set {
			if(_mainLightInstance != null) ValbezoDebug.LogError("[InGameScene] The MainLight should be unique!"); _mainLightInstance = value;
		}
	}
	
	
	
	/// <summary>
	/// A missing range logs an error and returns null, so callers must handle null.
	/// </summary>
	public RangeFeedback GetRange(RangeData.ERange eRange)
	{
		if(!_ranges.ContainsKey(eRange))
		{
			ValbezoDebug.LogError("RangeFeedback "+eRange+" is not registered! Did you forget to add a \"RangeFeedback\" to the Bunker?");
			return null;
		}
		return _ranges[eRange];
	}
	
	/// <summary>
	/// A duplicate key logs an error, but the indexer assignment still replaces the earlier
	/// feedback, so the last registration wins.
	/// </summary>
	public void RegisterRange(RangeData.ERange eRange, RangeFeedback rangefeedback)
	{
		if(_ranges.ContainsKey(eRange))
			ValbezoDebug.LogError("Multiple RangesFeedbacks with the same semantic "+eRange);
		
		_ranges[eRange] = rangefeedback;
	}
	
	/// <summary>
	/// No uniqueness check, so it may be overwritten or cleared freely.
	/// </summary>
	public TutoManager TutoManagerInstance
	{
		get {
			return _tutoManagerInstance;
		}
		set {
			_tutoManagerInstance = value;
		}
	}
	
	
	
	
	
	public YetiAnimator YetiAnimatorInstance
	{
		get {
			return _yetiAnimatorInstance;
		}
		set {
			if(_yetiAnimatorInstance != null) ValbezoDebug.LogError("[InGameScene] The YetiAnimator Instance should be unique!"); _yetiAnimatorInstance = value;
		}
	}
	
	
	public Yeti YetiInstance
	{
		get {
			return _yetiInstance;
		}
		set {
			if(_yetiInstance != null) ValbezoDebug.LogError("[InGameScene] The Yeti Instance should be unique!"); _yetiInstance = value;
		}
	}
	
	
	public MenuYeti MenuYetiInstance
	{
		get {
			return _menuYetiInstance;
		}
		set {
			if(_menuYetiInstance != null) ValbezoDebug.LogError("[InGameScene] The MenuYeti Instance should be unique!"); _menuYetiInstance = value;
		}
	}
	
	public LoadingScreenYeti LoadingScreenYetiInstance
	{
		get {
			return _loadingScreenYetiInstance;
		}
		set {
			if(_loadingScreenYetiInstance != null) ValbezoDebug.LogError("[InGameScene] The LoadingScreenYeti Instance should be unique!"); _loadingScreenYetiInstance = value;
		}
	}
	
	
	
	public MusicManager MusicManagerInstance
	{
		get {
			return _musicManagerInstance;
		}
		set {
			if(_musicManagerInstance != null) ValbezoDebug.LogError("[InGameScene] The MusicManager Instance should be unique!"); _musicManagerInstance = value;
		}
	}
	
	
	//////////////////////////////////////////////////////////////////////////////////////////////////////////////
	
	public class InGameSceneAccessor
	{
		/// <summary>
		/// Id of the session this accessor counts toward, fixed at construction.
		/// </summary>
		private int _id;
		
		/// <summary>
		/// Constructing an accessor directly does not increment any session's count.
		/// GetInGameSceneAccessor does that before creating one.
		/// </summary>
		public InGameSceneAccessor(int id)
		{
			_id = id;
		}
		
		public int Id
		{
			get
			{
				return _id;
			}
		}
		
		/// <summary>
		/// Looks the session up on every read, so after the session is removed this throws through
		/// GetInstance.
		/// </summary>
		public InGameScene InGameSceneInstance
		{
			get
			{
				return InGameScene.GetInstance(_id);
			}
		}
		
		/// <summary>
		/// Each call decrements the shared count again, so it belongs once per accessor. Extra
		/// calls can remove a session that other accessors still use.
		/// </summary>
		public void DismissAccessor()
		{
			AccessorIsDismissed(_id);
		}
	}
}
