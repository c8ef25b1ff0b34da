/*
 * Runs a special power: a growing wave that may damage each hittable its detector reports.
 * LaunchPowerTriangle starts a character animation and sets the speed ratio to zero. Update then
 * counts unpaused time and, after _waitBeforeBegin seconds, calls Shoot, which restores the speed
 * ratio and starts the wave. While the wave runs, Update grows it each frame and reports progress
 * through CooldownProgressEvent. Once the wave's scale passes twice _maximumRadius, Update raises
 * TrianglehasFinishedEvent and hides and resets the wave. The instance is published through an
 * in-game scene accessor held in a static field.
 */
using UnityEngine;
using System;

public class Triangle : MonoBehaviour
{
    [SerializeField] private GameObject _wavePrefab;
    private GameObject _wave;

    [SerializeField] private GameObject _triangleAnimationPrefab;
    private GameObject _triangleAnimation;
    private GameObject _sphere;
    private ContinuousTriggerAreaDetection _detector;
    [SerializeField] protected DamageProperties _damage = new DamageProperties();
    [SerializeField] private float _maximumRadius = 30.0f;
    [SerializeField] private float _radiusDetectionIncrease = 0.4f;
    [SerializeField] private float _radiusDetectionBegin = 3.0f;
    [SerializeField] private float _percentCharacterHit = 90.0f;
    [SerializeField] private float _waitBeforeBegin = 4.3f;
    /// <summary>
    /// Divisor that turns elapsed wave time into the fraction sent by CooldownProgressEvent.
    /// </summary>
    private float _cooldownPower = 1.4f;
    private float _durationAnimation;
    private float _durationPower;
    [SerializeField] private Vector3 _startPositionOfWave = new Vector3(17,36,-67);
    private bool _waitingEndOfAnimation;
    private bool launching;
    private bool _triangleRegisteredOnExitScene;

    /// <summary>
    /// True only between LaunchPowerTriangle and the start of the wave.
    /// </summary>
    public bool Launched { get { return _waitingEndOfAnimation; } }

    private void OnDestroy()
    {
        if (_triangleRegisteredOnExitScene)
        {
            OnStartExitScene();
        }

        // Releases the static accessor so a later instance fetches a fresh one in Awake.
        if (_accessor != null)
        {
            _accessor.DismissAccessor();
        }

        _accessor = null;
    }

    //-------------------------------------------------
    #region Singleton
    //-------------------------------------------------

    private static InGameScene.InGameSceneAccessor _accessor = null;
    
    //-------------------------------------------------
    public static Triangle Instance
    {
        get
        {
            // Null when no accessor is held, as before Awake or after OnDestroy.
            return _accessor == null ? null : _accessor.InGameSceneInstance.TriangleInstance;
        }
    }
    //-------------------------------------------------
    #endregion
    //-------------------------------------------------

    //-------------------------------------------------
    #region events
    //-------------------------------------------------

    public event CooldownProgress CooldownProgressEvent;
    public delegate void CooldownProgress(float f);

    //-------------------------------------------------
    public static event Action TrianglehasFinishedEvent;
    
    //-------------------------------------------------
    public static event Action HasBeenUsed;

    //-------------------------------------------------
    public static event Action AnimationTriangleEndEvent;

    //-------------------------------------------------
    #endregion
    //-------------------------------------------------



    private void InitWave()
    {
        // Creates the animation and wave objects as children, sets the wave's scale to the
        // starting diameter and hides it until Shoot.
        _triangleAnimation = Instantiate(_triangleAnimationPrefab) as GameObject;
        _triangleAnimation.transform.parent = transform;
        _triangleAnimation.transform.position = _startPositionOfWave;
        _wave = Instantiate(_wavePrefab) as GameObject;
        _wave.transform.parent = transform;
        _wave.transform.position = _startPositionOfWave;
        _detector = GetComponentInChildren<ContinuousTriggerAreaDetection>();
        _detector.GetComponent<SphereCollider>().radius = _radiusDetectionBegin;
        _wave.transform.localScale = new Vector3(_radiusDetectionBegin * 2, _radiusDetectionBegin * 2, _radiusDetectionBegin * 2);
        _sphere = _wave.GetComponent<TriangleSoundWave>().GetSphere();
        // The shader coefficient starts at 1 and falls as the wave grows.
        _sphere.renderer.material.SetFloat("_Coefficient", 1.0f);
        _wave.SetActive(false);
        
    }

    private void Awake()
    {
        if (_accessor == null)
        {
            // The accessor is fetched once and shared through the static field.
            _accessor = InGameScene.GetInGameSceneAccessor();
        }
        _accessor.InGameSceneInstance.TriangleInstance = this;
    }

    void Start()
    {
        InitWave();
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _triangleRegisteredOnExitScene = true;
    }

    // Update is called once per frame
    private void Update()
    {
        if (InGameScene.Paused == true)
        {
            return;
        }
        if (_waitingEndOfAnimation)
        {
            _durationAnimation += Time.deltaTime;
        }        
        // After the animation wait has passed, Shoot starts the wave and resets the wait counter.
        if (_durationAnimation >= _waitBeforeBegin)
        {
            Shoot();
        }

        
        if (launching)
        {
            _durationPower += Time.deltaTime;
            if (CooldownProgressEvent != null)
            {
                // Example: 0.7 seconds into the wave, with the 1.4 second divisor, reports 0.5;
                // the value keeps rising past 1 if the wave lasts longer.
                CooldownProgressEvent(_durationPower / _cooldownPower); 
            }
            IncreaseWave();
        }
        // Scale is twice the radius, so this ends the wave once the radius passes _maximumRadius.
        // With the defaults, growing from 3 to 30 at 0.4 per second takes about 67.5 seconds.
        if (_wave.transform.localScale.x > _maximumRadius * 2 )
        {
            _durationPower = 0.0f;
            if (CooldownProgressEvent != null)
            {
                CooldownProgressEvent(1.0f);
            }
            if (TrianglehasFinishedEvent != null)
            {
                 TrianglehasFinishedEvent();
            }
            
            WaveHasKilled();
        }
    }

    private void OnStartExitScene()
    {
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _triangleRegisteredOnExitScene = false;
    }

    private void KillerWave()
    {
        _detector.StartDetection(HitHittable);
    }

    private void HitHittable(Hittable character)
    {
        // Random.Range on integers excludes its upper bound, so it draws 1 to 99. With the default
        // of 90, the values 1 to 89 hit, about 90 percent of the time.
        if (UnityEngine.Random.Range(1, 100) < _percentCharacterHit) { character.Hit(_damage); }
    }

    public void LaunchPowerTriangle()
    {
        _waitingEndOfAnimation = true;
        YetiAnimator.Instance.PlaySpecificAnimation(YetiAnimator.EYetiAnimation.TRIANGLE);
        // The speed ratio stays at 0 through the animation until Shoot sets it back to 1.
        SpeedProperties.SpeedRatioFromSuperPowerAnimation = 0.0f;

        if (HasBeenUsed != null)
        {
            HasBeenUsed();
        }
    }

    public void Shoot()
    {
        SpeedProperties.SpeedRatioFromSuperPowerAnimation = 1.0f;
        if(AnimationTriangleEndEvent != null)
        {
           AnimationTriangleEndEvent(); 
        }
        // A wave that is already running is not restarted, though the speed reset and the event
        // above still happen.
        if ( !launching )
        {
            _durationAnimation = 0;
            _detector.GetComponent<SphereCollider>().radius = _radiusDetectionBegin;
            _wave.transform.localScale = new Vector3(_radiusDetectionBegin * 2, _radiusDetectionBegin * 2, _radiusDetectionBegin * 2);
            _sphere.renderer.material.SetFloat("_Coefficient", 1.0f);
            launching = true;
            _waitingEndOfAnimation = false;
            LaunchWave();
        }
    }

    private void LaunchWave()
    {
        _triangleAnimation.GetComponent<SimpleFx>().StartFx();
        _wave.SetActive(true);
        KillerWave();
    }

    private void WaveHasKilled()
    {
        _wave.gameObject.SetActive(false);
        _detector.StopDetection();
        // Resets the scale to the starting diameter so the end check in Update does not fire again
        // on the next frame.
        _wave.transform.localScale = new Vector3(_radiusDetectionBegin * 2, _radiusDetectionBegin * 2, _radiusDetectionBegin * 2);
        launching = false;
    }

    private void IncreaseWave()
    {
        // Radius gained this frame; the scale grows by twice this amount.
        float radiusIncrease = _radiusDetectionIncrease * Time.deltaTime;
        _wave.transform.localScale += Vector3.one * radiusIncrease * 2.0f;
        float coefficient = _sphere.renderer.material.GetFloat("_Coefficient");
        // Lowers the coefficient by this frame's share of the radius range, so it falls from 1
        // toward 0 as the radius goes from its start to _maximumRadius. Example: 0.008 of growth
        // over a 27 unit range removes about 0.0003.
        _sphere.renderer.material.SetFloat("_Coefficient", coefficient - 1f / ((_maximumRadius - _radiusDetectionBegin) / radiusIncrease));
    }
}
