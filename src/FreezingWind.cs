/*
 * Turns a quick, mostly horizontal swipe across the ground into a gust of wind that crosses the
 * whole play area and freezes or damages the characters it reaches. The camera begin event records
 * where the swipe starts and resets a timer, which Update advances on each unpaused frame. The
 * camera end event calls Shoot, which checks the swipe's shape, its duration and the magazine
 * before launching. GustOfWind extends the swipe line out to the xMin and xMax bounds and sends
 * the projectile along it with trigger detection running, and WindHasCross ends detection and
 * allows the next gust. The level chosen by Upgrade or DownGrade selects the prefab, ground-hit
 * pool, cooldown, hit-zone height and freeze chance.
 */
using System;
using UnityEngine;
using Utils;
using Valbezo.Extensions;

public class FreezingWind : AbstractWeapon
{
	/// <summary>
	/// percentage is compared with a random integer from 1 to 99 in FreezeHittable, hitZone sets
	/// the detection box height (0 leaves the box unchanged), and coolDown becomes the magazine's
	/// delay between shells.
	/// </summary>
	[Serializable]
	private class PowerLevelInfo
	{
		public float percentage=1f;
		public float hitZone=1f;
		public float coolDown=1f;
	}

	/// <summary>
	/// Raised each time a character is blown away by the wind, not when it only takes damage.
	/// </summary>
	public static event System.Action ACharacterHasBeenFreezed;

	/// <summary>
	/// Set by a successful Shoot and cleared by WindHasCross; while it is true Shoot refuses to
	/// fire, so only one gust is in flight.
	/// </summary>
	private bool launching;
	//Initialise the magazine here in order to use DragAndDrop in Unity Editor

	[SerializeField]
	protected SimpleMagazineController _magazine = new SimpleMagazineController();

	[SerializeField]
	protected DamageProperties _damage = new DamageProperties();

	[SerializeField]
	private float _windSpeed = 200.0f;

	[SerializeField]
	private float xMin = -32f, xMax = 32f;

	/// <summary>
	/// Indexed by _level, like _groundHitPool and _powerLevels, so each needs an entry for every
	/// level from 0 to 5 that Upgrade can select.
	/// </summary>
	[SerializeField]
	private SimpleProjectile[] _windProjectilePrefab = new SimpleProjectile[6];

	[SerializeField]
	private Pool _shotFxPool = new Pool();

	/// <summary>
	/// Ground points under the cursor at the start of the swipe (BeginEvent) and at its end
	/// (CheckSlideHorizontal); their x order gives the wind direction.
	/// </summary>
	private Vector3 _positionOnBegan = new Vector3(0 ,0 ,0);
	private Vector3 _positionOnEnd = new Vector3(0 , 0 ,0);
	
	private SimpleProjectile _windProjectile;

	private bool _inputsEnabled = false;

	[SerializeField]
	private Pool[] _groundHitPool = new Pool[6];
	
	/// <summary>
	/// Minimum width-to-height ratio for a swipe to count as horizontal; with 2, the swipe must be
	/// at least twice as wide as it is tall.
	/// </summary>
	[SerializeField]
	private float _ratioGapAuthorisedOnY = 2f;
	
	[SerializeField]
	private float _minimalLengthOnSlide = 10f;
	
	/// <summary>
	/// Seconds since the last swipe began: reset by BeginEvent, advanced in Update, and compared
	/// with _durationMaxAuthorisedForSlide.
	/// </summary>
	private float _durationSlide = 0f;
	
	[SerializeField]
	private float _durationMaxAuthorisedForSlide = 1f;
	
	/// <summary>
	/// Serialized, but rewritten by every CheckSlideHorizontal call; it is true when the swipe went
	/// from right to left.
	/// </summary>
	[SerializeField]
	private bool _slideRight;
	[SerializeField]
	private DamageProperties _damageIfNotOneShot = new DamageProperties();

	[SerializeField] private PowerLevelInfo[] _powerLevels = new PowerLevelInfo[6];
	
	private ContinuousTriggerAreaDetection _detector;
	
	public override AbstractMagazine Magazine
	{
		get{return _magazine;}
	}
	
	private int _level = 0;
	
	private bool _windRegisteredOnExitScene = false;

	/// <summary>
	/// Drops the scene-exit subscription if the weapon is destroyed before that event fires, so the
	/// static event no longer calls back into this object.
	/// </summary>
	protected override void ExtraOnDestroy()
	{
		if ( _windRegisteredOnExitScene )
		{
			OnStartExitScene();
		}	
	}
	
	/// <summary>
	/// Replaces the projectile with an instance of the current level's prefab, parented to the
	/// weapon and kept inactive until GustOfWind. It runs at Start and on every level change, so
	/// any previous instance is destroyed first.
	/// </summary>
	private void InitWind()
	{
		if ( _windProjectile != null)
			Destroy(_windProjectile.gameObject);
		
		_windProjectile = Instantiate(_windProjectilePrefab[_level]) as SimpleProjectile;
		_windProjectile.transform.parent = transform;

		_detector = GetComponentInChildren<ContinuousTriggerAreaDetection>();
		
		_windProjectile.gameObject.SetActive(false);
		_windProjectile.Speed = _windSpeed;
	}
	
	void Start()
	{
		InitWind();
		// Only the current level's ground-hit pool is started here; Upgrade and DownGrade start
		// the pools of other levels when those levels are first used.
		_groundHitPool[_level].Start(gameObject , Pool.DeactivateBasicFunction , Pool.ActivateBasicFunction , Pool.DeactivateBasicFunction);		
		_shotFxPool.Start(gameObject , Pool.DeactivateBasicFunction , Pool.ActivateBasicFunction , Pool.DeactivateBasicFunction);		
		_magazine.Start();

		_magazine.CooldownBetweenTwoShells = _powerLevels[_level].coolDown;
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_windRegisteredOnExitScene = true;
	}
	
	void Update()
	{
		// While the game is paused neither the magazine nor the swipe timer advances, so a pause
		// does not make a swipe count as too long.
		if (InGameScene.Paused)
			return;
		_magazine.Update();
		_durationSlide += Time.deltaTime;
	}
	
	void OnStartExitScene()
	{
		_magazine.Destroy();
		EnableInput(false);
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_windRegisteredOnExitScene = false;
	}
	
	private bool BeginEvent()
	{
		_positionOnBegan = InGameCursor.Instance.PositionOnClosestGround;
		_durationSlide = 0f;
		return true;
	}

	public override void EnableInput(bool enable)
	{
		InGameInputController controller = InGameInputController.Instance;
		// The _inputsEnabled flag keeps the handlers from being added twice or removed when they
		// were never added; removal is also skipped when no controller instance exists.
		if(enable && !_inputsEnabled)
		{
			controller.cameraEvents.begin += this.BeginEvent;
			controller.cameraEvents.end += this.Shoot;
			_inputsEnabled = true;
		}
		else if(controller != null && !enable && _inputsEnabled)
		{
			controller.cameraEvents.begin -= this.BeginEvent;
			controller.cameraEvents.end -= this.Shoot;
			_inputsEnabled = false;
		}
	}

	public override AbstractWeapon.EWeapon Type 
	{
		get
		{
			return AbstractWeapon.EWeapon.E_FREEZE;
		}
	}
	
	public override void Upgrade(AbstractWeapon.EUpgradeType eUpgrade)
	{
		// Any other upgrade type leaves _level unchanged, but the cooldown and projectile are
		// still rebuilt below. The level can also go down: E_UPGRADE2 after E_UPGRADE4 sets level
		// 1.
		switch(eUpgrade)
		{
		case AbstractWeapon.EUpgradeType.E_UPGRADE2:
			_level = 1;
			break;
		case AbstractWeapon.EUpgradeType.E_UPGRADE3:
			_level = 2;
			break;
		case AbstractWeapon.EUpgradeType.E_UPGRADE4:
			_level = 3 ;
			break;
		case AbstractWeapon.EUpgradeType.E_UPGRADE5:
			_level = 4 ;
			break;
		case AbstractWeapon.EUpgradeType.E_UPGRADE6:
			_level = 5 ;
			break;
		}

		_magazine.CooldownBetweenTwoShells = _powerLevels[_level].coolDown;
		InitWind();
		if ( !_groundHitPool[_level].Started)
		{
			_groundHitPool[_level].Start(gameObject , Pool.DeactivateBasicFunction , Pool.ActivateBasicFunction , Pool.DeactivateBasicFunction);		
		}
	}
	
	public override void DownGrade()
	{
		_level = 0;

		_magazine.CooldownBetweenTwoShells = _powerLevels[_level].coolDown;
		InitWind();
		if ( !_groundHitPool[_level].Started)
		{
			_groundHitPool[_level].Start(gameObject , Pool.DeactivateBasicFunction , Pool.ActivateBasicFunction , Pool.DeactivateBasicFunction);		
		}
	}
	
	/// <summary>
	/// Clearing _hasOneShotOnce makes the first character reached by each gust always freeze. The
	/// level's hitZone then becomes the height of the box collider used for detection.
	/// </summary>
	private void FreezingWave()
	{
		_hasOneShotOnce = false;
		if ( _powerLevels[_level].hitZone!= 0)
		{
			// Takes the first BoxCollider found on this object or its children.
			BoxCollider box = GetComponentInChildren<BoxCollider>();
			box.size = new Vector3(box.size.x,
			                       _powerLevels[_level].hitZone,
			                       box.size.z);
		}

		
		_detector = GetComponentInChildren<ContinuousTriggerAreaDetection>();
		_detector.StartDetection(FreezeHittable);

	}
	
	bool _hasOneShotOnce = false;
	/// <summary>
	/// Non-Character hittables are ignored. The first character of a gust is always blown away.
	/// Each later one is blown away only when the roll is below percentage; otherwise it takes
	/// _damageIfNotOneShot. Example: percentage 30 lets rolls 1 to 29 through, 29 of the 99
	/// outcomes. The bool passed to BlowInTheWind is true for a right-to-left swipe.
	/// </summary>
	private void FreezeHittable(Hittable hittable)
	{
		if(hittable.GetType().IsDerivedFromType<Character>())
		{
			if ( !_hasOneShotOnce || UnityEngine.Random.Range(1, 100) < _powerLevels[_level].percentage)
			{
				_hasOneShotOnce = true;
				((Character)hittable).BlowInTheWind(_positionOnBegan.x > _positionOnEnd.x);
				if ( ACharacterHasBeenFreezed != null)
				{
					ACharacterHasBeenFreezed();
				}
			}else{
				hittable.Hit(_damageIfNotOneShot);
			}
		}
	}
	
	/// <summary>
	/// Stores the end position and direction as side effects. It returns true only when the swipe
	/// is wider than _minimalLengthOnSlide and its width-to-height ratio reaches
	/// _ratioGapAuthorisedOnY. Example: start (0,0), end (20,5), minimum 10 and ratio 2 give width
	/// 20, height 5 and ratio 4, so true; an end of (20,15) gives a ratio of about 1.33, so false.
	/// </summary>
	private bool CheckSlideHorizontal()
	{
		_positionOnEnd = InGameCursor.Instance.PositionOnClosestGround;
		
		float widthDistanceSlide = System.Math.Abs(_positionOnBegan.x - _positionOnEnd.x);
		
		_slideRight = false;
		if( _positionOnBegan.x > _positionOnEnd.x)
		{
			_slideRight = true;
		}
		
		if( widthDistanceSlide > _minimalLengthOnSlide)//minimal distance on x
		{
			float heightDistanceSlide =  System.Math.Abs(_positionOnBegan.y - _positionOnEnd.y);
			
			// A perfectly flat swipe has no height difference: its ratio is infinite, the most
			// horizontal there is.
			float ratioXY = float.PositiveInfinity;
			if(heightDistanceSlide != 0)
			{
				ratioXY = widthDistanceSlide / heightDistanceSlide;
			}
			if( ratioXY >= _ratioGapAuthorisedOnY)
			{
				return true;
			}
		}
		return false;

	}
	private bool TimeForSlideNotTooLong()
	{
		return this._durationSlide <= _durationMaxAuthorisedForSlide;
	}
	
	public void Shoot()
	{
		// A valid swipe during shell cooldown only raises TryToShootDuringCoolDownEvent. Each
		// CheckSlideHorizontal call re-reads the cursor and rewrites the end point and direction,
		// so GustOfWind uses the values from the last call.
		if(_magazine.IsInShellCooldown() && CheckSlideHorizontal() && TimeForSlideNotTooLong())
		{
            ValbezoDebug.LogWarning("[FreezingWind][YOFD-71] Could not launch wind due to cooldown : " + _magazine.IsInShellCooldown() + ".");
			TryToShootDuringCoolDownEvent();
			return;
		}
		if(launching == false && CheckSlideHorizontal() && TimeForSlideNotTooLong() )
		{
			if(_magazine.CanShoot())
			{
				// The shell is used and launching is set before GustOfWind, so a later end event
				// is refused until the wind has crossed.
				_magazine.UseABullet();
				launching = true;
				GustOfWind();
			}
            else
            {
                ValbezoDebug.LogWarning("[FreezingWind][YOFD-71] Could not launch wind due to _magazine.CanShoot() = " + _magazine.CanShoot() + ".");
            }
		}
		else
        {
            ValbezoDebug.LogWarning("[FreezingWind][YOFD-71] Could not launch wind due to already launched : " + launching + " or is not horizontal : " + !CheckSlideHorizontal() + " or sliding was too long : " + !TimeForSlideNotTooLong());
        }
	}

	/// <summary>
	/// Returns the point on the line through start and end at x = minOrMax, with y taken from the
	/// slope-intercept form and z at start.z plus 2. When start and end share an x, the slope stays
	/// 0 and y equals start.y. Example: start (0,0), end (10,5) and minOrMax 32 give slope 0.5,
	/// offset 0 and the point (32,16).
	/// </summary>
	private Vector3 ComputeProlongationYLeftOrRight(Vector3 start , Vector3 end, float minOrMax)
	{
		Vector3 startP= new Vector3(minOrMax, 0f, start.z + 2f);
		Vector2 slopeLine = new Vector2(start.x - end.x, start.y - end.y);
		
		float slope=0;
		if(slopeLine.x != 0)
		{
			slope = slopeLine.y / slopeLine.x;
		}
		
		float offset = start.y - slope * start.x;
		
		startP.y = slope * startP.x + offset; 
		
		return startP;
		
	}
	
	private void GustOfWind()
	{
		Vector3 vectorStartByDirection, vectorEndByDirection;

		// A right-to-left swipe sends the gust from xMax to xMin, and any other swipe from xMin to
		// xMax, so it always crosses the full width along the swipe's line.
		if(_slideRight)
		{
			vectorStartByDirection = ComputeProlongationYLeftOrRight(_positionOnBegan, _positionOnEnd , xMax);
			vectorEndByDirection = ComputeProlongationYLeftOrRight(_positionOnBegan, _positionOnEnd , xMin);
		}
		else
		{
			vectorStartByDirection = ComputeProlongationYLeftOrRight(_positionOnBegan, _positionOnEnd , xMin);
			vectorEndByDirection = ComputeProlongationYLeftOrRight(_positionOnBegan, _positionOnEnd ,xMax);
		}


		
		_windProjectile.transform.position = vectorStartByDirection;
		// Points the projectile along its path and gives it its source and target before it is
		// activated.
		_windProjectile.transform.forward = vectorEndByDirection - vectorStartByDirection;
		_windProjectile.SetSource(vectorStartByDirection);
		_windProjectile.SetTarget(vectorEndByDirection);
		_windProjectile.gameObject.SetActive(true);
		
		MoveGustOfWind(vectorStartByDirection, vectorEndByDirection);
	}
	
	private void MoveGustOfWind(Vector3 start, Vector3 end)
	{

		// When the pool returns no instance, the shot effect is skipped but the gust still fires;
		// a pooled effect is returned to the pool when it finishes.
		GameObject instance = _shotFxPool.GetInstance();
		if ( instance != null)
		{
			instance.transform.position = start;
				
			instance.GetComponent<SimpleFx>().StartFx((GameObject fx) => {
				_shotFxPool.DisposeInstance(fx);
			});
		}			

		// Detection starts before the projectile moves; WindHasCross, called when the projectile
		// finishes, stops it.
		FreezingWave();
		_windProjectile.StartFx(WindHasCross);
	}

	/// <summary>
	/// Hides the projectile, stops detection when a detector was found, and clears launching so
	/// Shoot can fire again.
	/// </summary>
	protected void WindHasCross(GameObject sender)
	{
		_windProjectile.gameObject.SetActive(false);
		
		if(_detector != null)
		{
			_detector.StopDetection();
		}
		
		launching = false;		
	}
}
