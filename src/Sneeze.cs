/*
 * Runs a sneeze super power that freezes characters with an expanding wave. LaunchPowerSneeze
 * plays the yeti's sneeze animation and sets the super-power speed ratio to 0. Update then counts
 * until the wait elapses and calls Shoot, which resets and starts the wave. Update grows the wave
 * and reports cooldown progress each frame until its diameter passes twice the maximum radius,
 * when WaveHasKilled hides it and stops detection. Characters found while the wave runs are frozen
 * with a set chance. Awake registers the component with a static scene accessor so that the static
 * Instance can reach it.
 */
using UnityEngine;
using System;
using Valbezo.Extensions;

public class Sneeze : MonoBehaviour
{

        [SerializeField]
        private SneezeWave _sneezePrefab;

        private SneezeWave _sneeze;
        private GameObject _sphere;
        [SerializeField]
        protected DamageProperties _damage = new DamageProperties();

        [SerializeField]
        private float _maximumRadius = 20;
        [SerializeField]
        private float _radiusDetectionIncrease = 0.4f;
        [SerializeField]
        private float _radiusDetectionBegin = 3;
        /// <summary>
        /// Compared with an integer roll from 1 to 99, so the default 100 always freezes, and 30
        /// freezes on 29 of 99 rolls.
        /// </summary>
        [SerializeField]
        private float _percentCharacterHit = 100;
        /// <summary>
        /// Unity does not allow Random in a field initializer, so the default is the middle of the
        /// 1 to 4 s range; the serialized value replaces it.
        /// </summary>
        [SerializeField]
        private float _freezeTime = 2.5f;
        [SerializeField]
        private float _waitBeforeBegin = 6.5f;

        /// <summary>
        /// Divisor for the progress value sent to CooldownProgressEvent; after 0.7 s of growth the
        /// reported fraction is 0.5.
        /// </summary>
        private float _cooldownPower = 1.4f;
        private float _durationPower = 0;
        public event CooldownProgress CooldownProgressEvent;
        private float _durationAnimation = 0;
        /// <summary>
        /// True from LaunchPowerSneeze until Shoot starts the wave; while it is true, Update
        /// accumulates _durationAnimation.
        /// </summary>
        private bool _waitingEndOfAnimation;

        public bool Launched
        {
            get
            {
                return _waitingEndOfAnimation;
            }
        }

        private ContinuousTriggerAreaDetection _detector;
        private bool launching;

        [SerializeField]
        private SimpleFx _sneezeAnimationPrefab;

        private SimpleFx _sneezeAnimation;

        private bool _sneezeRegisteredOnExitScene;

        public delegate void CooldownProgress(float f);
        public static event Action HasBeenUsed;
        public static event Action AnimationSneezeEndEvent;
        /// <summary>
        /// Shared end callback that deactivates the sneeze effect rather than destroying it, so
        /// LaunchWave can reactivate and replay it.
        /// </summary>
        static Action<GameObject> hideOnEnd = delegate(GameObject fx)
        {
            fx.SetActive(false);
        };

        [SerializeField]
        private Vector3 _startPositionOfSneeze = new Vector3(17, 36, -67);

        private void Awake()
        {
            // Kept in a static field, which is what lets the static Instance property reach the
            // registered sneeze.
            _accessor = InGameScene.GetInGameSceneAccessor();
            _accessor.InGameSceneInstance.SneezeInstance = this;
        }

        private void OnDestroy()
        {
            if(_sneezeRegisteredOnExitScene)
            {
                OnStartExitScene();
            }

            // Releasing and nulling the static accessor makes Instance return null afterwards.
            _accessor.DismissAccessor();
            _accessor = null;
        }

    private void Start()
	{
		_sneezeAnimation = Instantiate(_sneezeAnimationPrefab) as SimpleFx;
		_sneezeAnimation.transform.parent = this.transform;
		_sneezeAnimation.transform.position = _startPositionOfSneeze;
		
        _sneeze = Instantiate(_sneezePrefab) as SneezeWave;
        _sneeze.transform.parent = this.transform;
        _sneeze.transform.position = _startPositionOfSneeze;
		
        _detector = GetComponentInChildren<ContinuousTriggerAreaDetection>();
        // The detector and the wave start at the beginning radius; the wave scale is a diameter,
        // hence the factor of two.
        _detector.GetComponent<SphereCollider>().radius = _radiusDetectionBegin;
        _sneeze.transform.localScale = new Vector3(_radiusDetectionBegin * 2, _radiusDetectionBegin * 2, _radiusDetectionBegin * 2);
        _sphere = _sneeze.GetSphere();
        // The coefficient starts at 1, and IncreaseWave lowers it as the wave grows.
        _sphere.renderer.material.SetFloat("_Coefficient", 1);
        // Stays hidden until LaunchWave shows it.
        _sneeze.gameObject.SetActive(false);
		
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_sneezeRegisteredOnExitScene = true;
	}

	private void Update()
	{
        if(InGameScene.Paused)
            return;
        if(_waitingEndOfAnimation)
        {
            _durationAnimation += Time.deltaTime;
        }
        // With the default 6.5 s, the wave starts after 6.5 s of unpaused time following
        // LaunchPowerSneeze. Shoot resets this counter only when no wave is running.
        if(_durationAnimation >= _waitBeforeBegin)
        {
            Shoot();
        }
        if(launching)
        {
			_durationPower += Time.deltaTime;
			if(CooldownProgressEvent != null)
			{
				CooldownProgressEvent(_durationPower / _cooldownPower);
			}
            IncreaseWave();
        }
        // The scale is a diameter, so the wave ends once its radius exceeds _maximumRadius, and
        // the cooldown is reported as complete.
        if(_sneeze.transform.localScale.x > _maximumRadius * 2)
        {
            _durationPower = 0;
			if(CooldownProgressEvent != null)
			{
				CooldownProgressEvent(1);
			}
            WaveHasKilled();
        }
	}
	
	private void OnStartExitScene()
	{
	    InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_sneezeRegisteredOnExitScene = false;
	}

    private void KillerWave()
    {
        // Each hittable detected while the wave runs is passed to FreezeHittable until
        // WaveHasKilled stops detection.
        _detector.StartDetection(FreezeHittable);
    }

    private void FreezeHittable(Hittable hittable)
    {

        // Only hittables derived from Character can be frozen; others are ignored.
        if (hittable.GetType().IsDerivedFromType<Character>()&&(UnityEngine.Random.Range(1, 100) < _percentCharacterHit))
        {
            ((Character)hittable).Freeze(_freezeTime);
        }
    }

    public void LaunchPowerSneeze()
    {
        // Shoot restores this speed ratio to 1 when the wait ends.
        SpeedProperties.SpeedRatioFromSuperPowerAnimation = 0;
        _waitingEndOfAnimation = true;
        YetiAnimator.Instance.PlaySpecificAnimation(YetiAnimator.EYetiAnimation.SNEEZE);
        if (HasBeenUsed != null)
        {
            HasBeenUsed();
        }
    }

    public void  Shoot()
    {
        SpeedProperties.SpeedRatioFromSuperPowerAnimation = 1;
        if (AnimationSneezeEndEvent != null)
        {
            AnimationSneezeEndEvent();
        }
        // Counters and visuals are reset only when no wave is running, so a repeated call cannot
        // restart a wave partway through.
        if (!launching)
        {
            _durationAnimation = 0;
            _detector.GetComponent<SphereCollider>().radius = _radiusDetectionBegin;
            _sneeze.transform.localScale = new Vector3(_radiusDetectionBegin * 2, _radiusDetectionBegin * 2, _radiusDetectionBegin * 2);
            _sphere.renderer.material.SetFloat("_Coefficient", 1);
            launching = true;
            _waitingEndOfAnimation = false;
            LaunchWave();
        }
    }

    private void LaunchWave()
    {
        _sneeze.gameObject.SetActive(true);
        _sneezeAnimation.gameObject.SetActive(true);
        _sneezeAnimation.StartFx(hideOnEnd);
        KillerWave();
    }

    private void WaveHasKilled()
    {
        _sneeze.gameObject.SetActive(false);
        _detector.StopDetection();
        // Restoring the starting diameter makes the size check in Update stop firing.
        _sneeze.transform.localScale = new Vector3(_radiusDetectionBegin * 2, _radiusDetectionBegin * 2, _radiusDetectionBegin * 2);
        launching = false;
    }

    private void IncreaseWave()
    {
        // Radius growth for this frame; the scale grows by twice this amount because it is a
        // diameter.
        float localIncrease = _radiusDetectionIncrease * Time.deltaTime;
        _sneeze.transform.localScale = _sneeze.transform.localScale + Vector3.one * localIncrease * 2;
        float coefficient = _sphere.renderer.material.GetFloat("_Coefficient");
        // The coefficient drops by localIncrease / (max - begin) and reaches 0 as the radius
        // reaches the maximum. With 20, 3 and 0.4 per second, that takes 17 / 0.4 = 42.5 s.
        _sphere.renderer.material.SetFloat("_Coefficient", coefficient - 1 / ((_maximumRadius - _radiusDetectionBegin) / localIncrease));
    }
	
	public static Sneeze Instance
	{
		get
		{
			// Null when no accessor is held, for example after OnDestroy has released it.
			return (_accessor == null) ? null : _accessor.InGameSceneInstance.SneezeInstance;
		}
	}
	
	private static InGameScene.InGameSceneAccessor _accessor = null;
}
