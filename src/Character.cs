/*
 * Acts as a character's behaviour hub. It maps character types to classes and sends events to both
 * per-instance and static listeners. It also owns a ControllerManager that switches between
 * controller components for climbing, freezing, dying and the end of a mission. Awake finds the
 * animated child, builds the manager and initialises the walk, shoot, hit and end-game property
 * objects, and OnEnable restarts the manager and subscribes to the mission-end event. Hits and
 * deaths arrive through the Hittable overrides; they update the destruction visuals in
 * HitProperties, pick a controller or effect, and count achievement progress in stored user
 * settings, while each LateUpdate applies the eased hit factors to the listed bones.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Valbezo;
using Valbezo.Extensions;
using Valbezo.Game;

public class Character : Hittable {
    
    public delegate void CharacterEventCallback( GameObject character, ECharacterEventType eEventType );
    public delegate void CharacterStateEventCallback( GameObject character, ECharacterState eState );
    
    public enum ECharacterType {
        E_CHAR_TYPE_CLIMBER,
        E_CHAR_TYPE_FAST_CLIMBER,
        E_CHAR_TYPE_LOOT_CLIMBER,
        E_CHAR_TYPE_TELEPORTER,
        E_CHAR_TYPE_GUNNER,
    };
    
    public enum ECharacterClass {
        E_CHARACTER_CLASS_CLIMBER,
        E_CHARACTER_CLASS_GUNNER
    };
    
    public enum ECharacterState {
        E_CHARACTER_STATE_SHOOTING,
        E_CHARACTER_STATE_WALKING,
        E_CHARACTER_STATE_DYING,
        E_CHARACTER_STATE_IDLE
    };
    
    public enum ECharacterEventType {
        E_CHARACTER_EVENT_DIED, // general purpose, he is dead
        E_CHARACTER_EVENT_REALLY_DIED, // he *REALLY* died in a shiny death animation or has completely faded away
        E_CHARACTER_EVENT_END_CLIMBING,
        E_CHARACTER_EVENT_HIT_WHEN_FROZEN, // he took a deadly hit while frozen
    };
    
    /// <summary>
    /// Per-bone target for the hit deformation: scale is blended in by ScaleFactor, and position is
    /// added as an offset weighted by PositionFactor.
    /// </summary>
    [System.Serializable]
    private class BonesTransformations {
        public GameObject bone;
        public Vector3 scale = Vector3.one;
        public Vector3 position = Vector3.zero;
    }
    
    [SerializeField] private List<BonesTransformations> _bonesToTransform;
    
    /// <summary>
    /// Filled once, when the class is first used, by the initializer below, which gives every
    /// character type a key.
    /// </summary>
    private static Dictionary<ECharacterType, ECharacterClass> characterTypeByClass = new Dictionary<ECharacterType, ECharacterClass>( characterTypeByClassInit() );
    private ECharacterState characterState = ECharacterState.E_CHARACTER_STATE_IDLE;
    
    /// <summary>
    /// Static, so each character's events also reach these subscribers, in addition to the instance
    /// event below.
    /// </summary>
    public static event CharacterEventCallback SomethingHappenToAnyCharacter;
    public event CharacterEventCallback SomethingHappenToThisCharacter;
    public event CharacterStateEventCallback CharacterStateChanged;

    public ECharacterType characterType;
    
    [NonSerialized]
    public ControllerManager controller;
    public SpeedProperties speedProperties;
    
    public WalkProperties walkProperties = new WalkProperties();
    public ShootProperties shootProperties = new ShootProperties();
    [SerializeField] private LootProperties lootProperties = new LootProperties(null, 10f);
    /// <summary>
    /// When non-null this takes precedence over the serialized lootProperties.
    /// </summary>
    private LootProperties _overridenLootProperties;
    
    public HitProperties hitProperties = new HitProperties();
    public EndGameProperties endGameProperties = new EndGameProperties();

    /// <summary>
    /// Set from outside through HasEnterInTeleporter and read only by CheckAchievement7.
    /// </summary>
    private bool _hasEnterInTeleporter;
    
    private void LateUpdate () {
		// While paused the hit factors stop advancing and no bone receives an override.
		if( InGameScene.Paused ) return;
		
		hitProperties.Update( Time.deltaTime );
		
		float scaleFactor = hitProperties.ScaleFactor;
		float positionFactor = hitProperties.PositionFactor;
		
		foreach( BonesTransformations bt in _bonesToTransform ){
			// Linear blend between unit scale and the bone's target: with scaleFactor 0.5 and a
			// target of (2,2,2) the bone gets (1.5,1.5,1.5). LateUpdate runs after Unity evaluates
			// animations, so this sits on top of the animated pose.
			bt.bone.transform.localScale = ( 1f - scaleFactor ) * Vector3.one + scaleFactor * bt.scale;
			// Adds to the current local position instead of setting it, so the offset is relative
			// to the pose found at this point in the frame.
			bt.bone.transform.localPosition += positionFactor * bt.position;
		}
    }
    
    static Dictionary<ECharacterType, ECharacterClass> characterTypeByClassInit() {
        Dictionary<ECharacterType, ECharacterClass> retVal = new Dictionary<ECharacterType, ECharacterClass>();
        
        foreach( ECharacterType eCharType in Enum.GetValues( typeof( ECharacterType ) ) ) {
            switch( eCharType ) {
                case ECharacterType.E_CHAR_TYPE_CLIMBER:
                case ECharacterType.E_CHAR_TYPE_FAST_CLIMBER:
                case ECharacterType.E_CHAR_TYPE_LOOT_CLIMBER:
                case ECharacterType.E_CHAR_TYPE_TELEPORTER:
                    retVal.Add( eCharType, ECharacterClass.E_CHARACTER_CLASS_CLIMBER );
                    break;
                case ECharacterType.E_CHAR_TYPE_GUNNER:
                    retVal.Add( eCharType, ECharacterClass.E_CHARACTER_CLASS_GUNNER );
                    break;
                // Any enum value not listed above is logged and falls back to the climber class,
                // so the lookups below still find a key for it.
                default:
                    ValbezoDebug.LogError( "The character type " + eCharType + " has no character class!" );
                    retVal.Add( eCharType, ECharacterClass.E_CHARACTER_CLASS_CLIMBER );
                    break;
            }
        }
        
        return retVal;
    }
    
    public static bool IsCharacterTypeOfClass( ECharacterType eCharType, ECharacterClass eCharClass ){
        // A value outside the enum's defined members has no key, and the indexer throws
        // KeyNotFoundException.
        return characterTypeByClass[ eCharType ] == eCharClass;
    }
    
    public static ECharacterClass GetClassOfCharacterType( ECharacterType eCharType ){
        return characterTypeByClass[ eCharType ];
    }
    
    /// <summary>
    /// Instance subscribers are notified before the static ones.
    /// </summary>
    public void FireCharacterEvent( ECharacterEventType eEventType ) {
        if( this.SomethingHappenToThisCharacter != null ){
            this.SomethingHappenToThisCharacter( this.gameObject, eEventType );
        }
        if( Character.SomethingHappenToAnyCharacter != null ){
            Character.SomethingHappenToAnyCharacter( this.gameObject, eEventType );
        }
    }
    
    public ECharacterState CharacterState {
        get {
            return this.characterState;
        }
        set {
            // Notifies only on a real change, and before the field is written, so a listener
            // reading CharacterState inside the callback still sees the old state; the new one
            // arrives as the argument.
            if( this.characterState != value && this.CharacterStateChanged != null ){
                this.CharacterStateChanged( this.gameObject, value );
            }
            this.characterState = value;
        }
    }
    
    public LootProperties LootProperties {
        get {
            // Assigning null or calling ResetLootProperties falls back to the serialized value.
            return _overridenLootProperties != null ? _overridenLootProperties : lootProperties;
        }
        set {
            _overridenLootProperties = value;
        }
    }
    
    public void ResetLootProperties () {
		_overridenLootProperties = null;
    }
    
    public bool HasEnterInTeleporter {
		set { _hasEnterInTeleporter = value; }
    }
    
    private GameObject _child;
    public GameObject Child {
		get { return _child; }
    }
    
    [SerializeField] private string childAnimationName = "CHA_Soldier01";
    
    [SerializeField] private GameObject _bonesRoot;
    public GameObject BonesRoot {
		get { return _bonesRoot; }
    }
    
    [SerializeField] private GameObject _meshRoot;
    public GameObject MeshRoot {
		get { return _meshRoot; }
    }
    
    void Awake(){
        // Only direct children are searched, and the first whose name equals childAnimationName
        // becomes _child. If none matches, an error is logged and _child stays null; the
        // controllers read Child.animation, so they need this match.
        if( this.transform.childCount >= 1 ){
            IEnumerator e = this.transform.GetEnumerator();
            
            while( _child == null ){
                if( !e.MoveNext() ){
                    ValbezoDebug.LogError( "The Animation object has not been found!!!!" );
                    break;
                }

                GameObject childObject = ((Transform)e.Current).gameObject;
                if ( childObject.name == childAnimationName ){
                    _child = childObject;
                    break;
                }
           }     
        }

        // The manager collects this GameObject's controller components, initialises them and
        // disables them all, leaving none active.
        controller = new ControllerManager(gameObject);
        controller.Start(); 

        walkProperties.Init(this);
        shootProperties.Init(this);
        hitProperties.Init();
        endGameProperties.Init();
    }

    void OnEnable(){
        // Restarting on every enable re-initialises the controllers and clears the active one, so
        // a re-enabled character starts with no controller running.
        controller.Start(); 

        // Removed again in OnDisable, so a disabled character gets no mission-end callback and
        // repeated enables do not stack subscriptions.
        WaveManager.MissionHasFinishedEvent += this.MissionHasFinished;
    }

    void OnDisable(){
        WaveManager.MissionHasFinishedEvent -= this.MissionHasFinished;
    }

    /// <summary>
    /// Runs for either mission outcome. Dying characters keep their death animation; otherwise the
    /// current type is stored so the end-game controller can refer back to it.
    /// </summary>
    private void MissionHasFinished( bool bVictory, WaveManager.MissionDescription missionDescription ){
        if( this.characterState == ECharacterState.E_CHARACTER_STATE_DYING ) return;

        // victory and the previous type are written before the switch, because once the end-game
        // controller is active GetCurrentControllerType would return its own type.
        CharacterControllerEndGame childController = ( CharacterControllerEndGame )this.controller.GetController( typeof( CharacterControllerEndGame ) );
        childController.victory = bVictory;
        childController.TypeOfPreviousController = controller.GetCurrentControllerType();
        controller.SetNextController<CharacterControllerEndGame>();
    }
    
    private bool _blownAway;
    private bool _fromLeft;
    
    /// <summary>
    /// _blownAway is true only for the duration of the Kill call, so SpecificDeath takes the wind
    /// branch only when reached through here.
    /// </summary>
    public void BlowInTheWind( bool fromLeft ){
		_fromLeft = fromLeft;
		_blownAway = true;
		Kill( DamageProperties.buildingDamages );
		_blownAway = false;
    }
    
    public void Freeze( float freezeTime ){
        if( this.characterState == ECharacterState.E_CHARACTER_STATE_DYING ) return;

		// Each freeze of a character of this type bumps a stored counter. With a stored 4 and an
		// achievement04freeze of 5, the counter becomes 5 and the unlock call runs, and it runs
		// again on every later freeze.
		if( characterType == StaticGameData.achievement04climbers ){
			int freezeAchievement = 0;
			UserSettings.Instance.GetStoredValue( EEnvDict.E_ENV_USER_PREFERENCES, "ClimbersFreezeAchievement4", out freezeAchievement );
			UserSettings.Instance.SetStoredValue( EEnvDict.E_ENV_USER_PREFERENCES, "ClimbersFreezeAchievement4", freezeAchievement + 1 );
			if( freezeAchievement + 1 >= StaticGameData.achievement04freeze ){
				UserGameCenterYeti.Instance.UnlockAchievements( EAchievementsYeti.E_ACHIEVEMENT_04 );
			}
		}
		
		CharacterControllerFrozen controllerFrozen = ( CharacterControllerFrozen )this.controller.GetController( typeof( CharacterControllerFrozen ) );
		System.Type typeOfCurrentController = controller.GetCurrentControllerType();
		
		// On a first freeze, the controller to return from is remembered and the timer starts. A
		// freeze while already frozen only adds time, so a FreezeTime of 2 plus a new 3 gives 5,
		// and TypeOfPreviousController keeps naming the pre-freeze controller rather than the
		// frozen one.
		if( typeOfCurrentController != typeof( CharacterControllerFrozen ) ){
			controllerFrozen.TypeOfPreviousController = typeOfCurrentController;
			controllerFrozen.FreezeTime = freezeTime;
			controller.SetNextController<CharacterControllerFrozen>();
		}
		else{
			controllerFrozen.FreezeTime += freezeTime;
		}
    }
    
    public override void SpecificHit( DamageProperties info ){
		// Every hit first moves the destruction visuals to the state for the remaining hit-point
		// ratio.
		hitProperties.MatchState( hitPointProperties.HitPointRatio );
		// Any hit on a frozen character is fatal: the frozen-hit event fires first, then Kill.
		if( controller.GetCurrentControllerType() == typeof( CharacterControllerFrozen ) ){
			FireCharacterEvent( ECharacterEventType.E_CHARACTER_EVENT_HIT_WHEN_FROZEN );
			Kill( info );
		}
		else{
			HitFX( info, false );
		}
	}
	
	public override void SpecificDeath( DamageProperties info ){
		
		// There are three exclusive death paths. A blown-away character hands over to the wind
		// controller. A frozen one shatters with an effect and fires REALLY_DIED at once, with no
		// controller change. Any other death shows the last destruction state (ratio 0 clamps to
		// the highest index) and switches to CharacterControllerYetiDeath.
		if( _blownAway ){
			CharacterControllerBlownByWind controllerFall = controller.GetController<CharacterControllerBlownByWind>();
			controllerFall.FromLeft = _fromLeft;
			controller.SetNextController<CharacterControllerBlownByWind>();
		}
		else if( controller.GetCurrentControllerType() == typeof( CharacterControllerFrozen ) ){
			GameObject fatalHitFxInstance = FXManager.Instance.GetInstanceByPrefab( hitProperties.FrozenDeathFxPrefab );
			// The effect plays only if the pool returned an instance carrying SimpleFx; its
			// callback hands it back through AutoDispose.
			if( fatalHitFxInstance != null && fatalHitFxInstance.GetComponent<SimpleFx>() != null ){
				fatalHitFxInstance.transform.position = transform.position;
				fatalHitFxInstance.GetComponent<SimpleFx>().StartFx( ( GameObject fx ) => { fx.GetComponent<AutoDisposablePooledObject>().AutoDispose(); } );
			}
			FireCharacterEvent( ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED );
		}
		else{
			hitProperties.MatchState( 0f );
			controller.SetNextController<CharacterControllerYetiDeath>();
		}
		
		CheckAchievement7();
		
	}
	
	private void CheckAchievement7(){
		// Counts only teleporter-type characters that die before HasEnterInTeleporter was set to
		// true; the achievement check runs after every death path.
		if( characterType == ECharacterType.E_CHAR_TYPE_TELEPORTER && !_hasEnterInTeleporter ){
			int _teleporterKills = 0;
			UserSettings.Instance.GetStoredValue( EEnvDict.E_ENV_USER_PREFERENCES, "TeleporterHasEnterAchievement7", out _teleporterKills );
			_teleporterKills ++;
			UserSettings.Instance.SetStoredValue( EEnvDict.E_ENV_USER_PREFERENCES, "TeleporterHasEnterAchievement7", _teleporterKills );
			// The count persists across sessions, so the kills add up over every game.
			if( _teleporterKills >= StaticGameData.achievement07kill ){
				UserGameCenterYeti.Instance.UnlockAchievements( EAchievementsYeti.E_ACHIEVEMENT_07 );
			}
		}
	}
	
    private void HitFX( DamageProperties info, bool fatal ){
		
		if( FXManager.Instance == null ) return;
		
		GameObject hitFxInstance = null;
		
        // fatal selects fatalHitPrefab and otherwise hitPrefab; a missing prefab or FXManager
        // means no effect plays.
        if( fatal && this.hitProperties.fatalHitPrefab != null ){
			hitFxInstance = FXManager.Instance.GetInstanceByPrefab( hitProperties.fatalHitPrefab );
        }else if( !fatal && this.hitProperties.hitPrefab != null ) {
			hitFxInstance = FXManager.Instance.GetInstanceByPrefab( hitProperties.hitPrefab );
        }
        
        if( hitFxInstance != null ){
			SimpleFx hitFx = hitFxInstance.GetComponent<SimpleFx>();
			hitFx.transform.position = transform.position;
			hitFx.StartFx( ( GameObject _fx ) => { _fx.GetComponent<AutoDisposablePooledObject>().AutoDispose(); } );
		}
		
    }
    
    private void HandleCover( DamageProperties info ){
		
		// Cover feedback needs all three conditions: the character is shooting, it has a shoot
		// zone destination, and the damage came from a bullet.
		if( characterState == ECharacterState.E_CHARACTER_STATE_SHOOTING && shootProperties.shootZoneDestination != null && info.ammoType == AmmoType.E_BULLET ){
			System.Type shootZoneType = shootProperties.shootZoneDestination.GetType();
			if( shootZoneType.IsDerivedFromType<ShootZone>() ){
				( (ShootZone)shootProperties.shootZoneDestination ).LaunchCoverFeedback();
			}
		}
		
	}
	
}
