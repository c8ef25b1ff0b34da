using UnityEngine;
using System;
using Valbezo;

/// <summary>
/// Special attack of the yeti which kills the enemies
/// </summary>
public class ContinueYeti : MonoBehaviour {

	#region Attribute

	static InGameScene.InGameSceneAccessor _accessor = null;
	public static ContinueYeti Instance {
		// Returns null until an accessor exists, which happens in the first Awake.
		get{ return _accessor == null ? null : _accessor.InGameSceneInstance.ContinueYetiInstance; }
	}
	
	private void OnDestroy(){
		
		if(_continueRegisteredOnExitScene)
		{
			OnStartExitScene();
		}

		if(_accessor != null) {
			// The accessor is static, so it is released and cleared here for the next scene.
			_accessor.DismissAccessor();
		}
		_accessor = null;				
	}


    //End Time of the animation for shooting the continue attack
	private float _durationAnimation = 0f;
    //Indicate if we are waiting the end of the animation before to begin the wave
	private bool _waitingEndOfAnimation = false;
    //Indicate if the wave has already launch
	private bool launching = false;
    //Duration before to launch the wave
    [SerializeField] private float _waitBeforeBegin = 4.3f;
    //Position initial of the wave
    [SerializeField] private Vector3 _startPositionOfWave = new Vector3(17.0f, 36.0f, -67.0f);

    /// <summary>
    /// Prefab of the wave
    /// </summary>
    [SerializeField] private GameObject _wavePrefab;
    private GameObject _wave;

	//Animation une fois courant lancé
	[SerializeField] private GameObject _continueAnimationPrefab;
	private GameObject _continueAnimation;

	private GameObject _sphere;

    private ContinuousTriggerAreaDetection _detector;
	[SerializeField] protected DamageProperties _damage = new DamageProperties();

    //Maximum radius of the territory detect
    [SerializeField] private float _maximumRadius=30.0f;

    //Radius number added when the wave grows
	[SerializeField] private float _radiusDetectionIncrease = 0.4f;

    //Radius initial areadetection
	[SerializeField] private float _radiusDetectionBegin = 3.0f;

	bool _continueRegisteredOnExitScene = false;

	#endregion

	#region Loader

	private void Awake(){
		
		if(_accessor == null) {
			_accessor = InGameScene.GetInGameSceneAccessor();
		}
		
		// Registers this component as the scene's instance, replacing any earlier one.
		_accessor.InGameSceneInstance.ContinueYetiInstance = this;
	}
    //Init for the wave
	private void Init() {
		//Créer l'animation de prise du continue
		_continueAnimation = Instantiate(_continueAnimationPrefab) as GameObject;
        _continueAnimation.transform.parent = transform;
        _continueAnimation.transform.position = _startPositionOfWave;
        
        //Instancie wave
		_wave = Instantiate(_wavePrefab) as GameObject;
		_wave.transform.parent = transform;
        _wave.transform.position = _startPositionOfWave;


		// Initialise The detection area
		_detector = GetComponentInChildren<ContinuousTriggerAreaDetection>();
		// The detector and the wave start at matching sizes: the scale is the diameter, twice the
		// collider's radius.
		_detector.GetComponent<SphereCollider>().radius = _radiusDetectionBegin;
        _wave.transform.localScale = new Vector3(_radiusDetectionBegin * 2.0f, _radiusDetectionBegin * 2.0f, _radiusDetectionBegin * 2.0f);

        var scriptWave = _wave.GetComponent<TriangleSoundWave>();
        _sphere = scriptWave.GetSphere();

        _sphere.renderer.material.SetFloat("_Coefficient", 1.0f);

        // The wave stays hidden until Shoot runs.
        _wave.SetActive(false);
	}

    /// <summary>
    /// Intialize components
    /// </summary>
	void Start () {
		Init ();

        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_continueRegisteredOnExitScene = true;
	}
	
	// Update is called once per frame
	void Update () {

		// Pausing stops both the wait timer and the wave's growth.
		if( InGameScene.Paused) return;

        //If yeti is already preparing attack, the time of preparation increase
		if (_waitingEndOfAnimation)
         {
            _durationAnimation += Time.deltaTime;
         }

        //If prepare time is ok we can launch wave
        if (_durationAnimation >= _waitBeforeBegin)
        {
            // Shoot runs only once because the timer is reset at launch, and it does not grow
            // again until the next LaunchContinue.
            Shoot();
        }

        //if the wave is launch it can grows
        if (launching)
        {
            IncreaseWave();
        }

        //If the wave come onto his biggest radius, the wave disappears and the remaining active enemies are killed
        if (_wave.transform.localScale.x > _maximumRadius*2 && launching)
        {
            WaveHasKilled();
        }
        
	}

    // If we go out of the level, remove all callback
     void OnStartExitScene()
     {
         // Unsubscribing clears the flag so Destroy does not unsubscribe a second time.
         InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_continueRegisteredOnExitScene =false;
     }

     #endregion

	#region Detection
    //Check who is in the area and kill them
    void KillerWave() {
		_detector.StartDetection(HitHittable);
    }

    /// <summary>
    /// Kill the characters
    /// </summary>
    /// <param name="character"></param>
    void HitHittable(Hittable character) {
		character.Kill(_damage);

    }

    #endregion
    /// <summary>
    /// Function if we push the yeti's main button, play the animation, after the waiting delay the wave appears
    /// </summary>
	public void LaunchContinue() {
        _waitingEndOfAnimation = true;
        YetiAnimator.Instance.PlaySpecificAnimation(YetiAnimator.EYetiAnimation.DEFEAT_TO_IDLE);
        // Movement stops during the wind-up animation and resumes in Shoot.
        SpeedProperties.SpeedRatioFromSuperPowerAnimation = 0f;
	}

    /// <summary>
    /// Shoot wave and all component which is used on the wave
    /// </summary>
    public void Shoot()
    {
        SpeedProperties.SpeedRatioFromSuperPowerAnimation = 1f;
        if (!launching)
        {
            // Resets the size and fade so a second continue starts from the same state as the
            // first.
            _durationAnimation = 0.0f;
            _detector.GetComponent<SphereCollider>().radius = _radiusDetectionBegin;
            _wave.transform.localScale = new Vector3(_radiusDetectionBegin * 2.0f, _radiusDetectionBegin * 2.0f, _radiusDetectionBegin * 2.0f);
            _sphere.renderer.material.SetFloat("_Coefficient", 1.0f);
            launching = true;
            _waitingEndOfAnimation = false;
            LaunchWave();
        }
    }

    // Call particles and launch component for wave
    private void LaunchWave()
    {
		_continueAnimation.GetComponent<SimpleFx>().StartFx();
        _wave.SetActive(true);
        KillerWave();
    }

    /// <summary>
    /// Hide the wave and kill all remaining active enemies
    /// </summary>
    private void WaveHasKilled()
    {
        _wave.gameObject.SetActive(false);
        _detector.StopDetection();
        launching = false;
        foreach( GameObject character in WaveManager.Instance.ActiveEnnemies )
        {
            // Enemies the wave never reached are still killed when it ends.
            character.GetComponent<Hittable>().Kill(_damage);
        }
    }

    /// <summary>
    /// Wave became bigger and bigger
    /// Add radius and transparency
    /// </summary>
    private void IncreaseWave()
    {
        float radiusBonus = _radiusDetectionIncrease * Time.deltaTime;
        // Scale grows by twice the radius step, keeping it equal to the diameter.
        _wave.transform.localScale += Vector3.one * radiusBonus * 2.0f;
        float oldCoefficient = _sphere.renderer.material.GetFloat("_Coefficient");
        // Lowers the coefficient a little each frame so it reaches about 0 as the radius goes from
        // _radiusDetectionBegin to _maximumRadius; this only works out while the frame time stays
        // steady.
        _sphere.renderer.material.SetFloat("_Coefficient", oldCoefficient - 1.0f / ((_maximumRadius - _radiusDetectionBegin) / radiusBonus));
    }
}
