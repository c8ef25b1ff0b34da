/*
 * A pooled pickup that pops in from zero scale, rises and sways, then disappears when hit or when
 * its lifetime runs out. The spawner sets its position and then calls Init, which captures that
 * position as the anchor for all later motion. A hit goes through SpecificHit to SpecificDeath,
 * which raises the hit and reward events, while a timeout raises only the hit event. Both routes
 * end in PlayFxAndDisapear, whose disappear event lets listeners return the object to its pool.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Crate : Hittable 
{
	[SerializeField] private float _poppingTime = 0.2f;
	[SerializeField] private float _acceleration = 0.2f;
	[SerializeField] private float _balanceAmplitudeAtOneSecond = 1.0f;
	[SerializeField] private float _balanceFrequency = 0.5f;
	[SerializeField] private List<AudioClip> _randomSounds = new List<AudioClip>();

	private CratePattern.ERewardType _eReward;
	private int _rewardAmount;
	private float _currentTimer;
	/// <summary>
	/// Set once the crate starts disappearing, so the timeout check in Update cannot trigger a
	/// second deactivation.
	/// </summary>
	private bool _opening = false;

	/// <summary>
	/// Anchor for the rise and sway. It is captured in BaseInit and shifted in Update to keep the
	/// crate in view.
	/// </summary>
	private Vector3 _initialPosition = Vector3.zero;

	public static event Action<Crate> ACrateDisapearedEvent;
	public static event Action<Crate> ACrateHasBeenHitEvent;
	public static event Action<Crate, CratePattern.ERewardType, int> RewardHasBeenEarnedEvent;

	private bool _registeredOnExitScene = false;

	void OnDestroy()
	{
		if(_registeredOnExitScene)
			OnStartExitScene();
	}

	public void Init(CratePattern.ERewardType eReward, int rewardAmount)
	{
		_eReward = eReward;
		_rewardAmount = rewardAmount;
		// DEAD END PROGRAMMING
		transform.localScale = Vector3.zero;
		// end of DEAD END PROGRAMMING
		BaseInit();
		// Enabled only after initialisation. Awake, OnEnable and OnDisable turn it off, so a crate
		// that has not been spawned cannot be hit.
		collider.enabled = true;
	}


	void BaseInit()
	{
		_opening = false;
		transform.rotation = Quaternion.identity;
		// Whatever position the caller set before Init becomes the anchor, so the position must be
		// assigned first.
		_initialPosition = transform.position;
		hitPointProperties.ResetHitPoint();
		_currentTimer = 0.0f;
		AudioManager.Instance.PlaySoundAtPos(_randomSounds, _initialPosition);
	}


	void Awake()
	{
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitScene = true;
		collider.enabled = false;
	}
	void OnStartExitScene()
	{
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitScene = false;
	}

	void OnEnable()
	{
		collider.enabled = false;
		_opening = false;
	}

	void OnDisable()
	{
		collider.enabled = false;
		_opening = false;
	}

	void Update()
	{
		if(InGameScene.Paused)
			return;

		_currentTimer += Time.deltaTime;
		// The lifetime comes from the power-up manager. Once it is exceeded, the crate disappears
		// without a reward.
		if(_currentTimer > PowerUpManager.Instance.OrbTime && !_opening)
		{
			DeactivateBecauseTimerHasEnded();
		}
		
		// Keep position in screen => REALLY NOT OPTIMIZED 
		Vector3 position = CameraController.Instance.camera.WorldToViewportPoint(_initialPosition);
		float speedFactor = 20.0f;
		// Pushes the anchor along world x in proportion to how far the crate sits outside the 0.2
		// to 0.8 viewport band. At viewport x 0.9 the anchor moves +x at 0.1 × 20 = 2 units per
		// second; below 0.2 it moves −x instead.
		if(position.x > 0.8f)
		{
			_initialPosition = _initialPosition - Vector3.left * Time.deltaTime * (position.x - 0.8f) * speedFactor;
		}
		else if(position.x < 0.2f)
		{
			_initialPosition = _initialPosition - Vector3.right * Time.deltaTime * (0.2f - position.x) * speedFactor;
		}
		
		// Scale grows linearly from zero to one over _poppingTime.
		float t = Mathf.Clamp01(_currentTimer/_poppingTime);
		transform.localScale = Vector3.zero * (1.0f - t) + Vector3.one * t;

		// Height rises with the square of elapsed time: after 2 s with acceleration 0.2, the crate
		// is 0.8 above its anchor. The sway amplitude below also grows linearly with time.
		Vector3 newPosition = _initialPosition + Vector3.up * _currentTimer * _currentTimer * _acceleration;
		newPosition.x += _currentTimer * _balanceAmplitudeAtOneSecond * Mathf.Sin(_balanceFrequency * _currentTimer);
		transform.position = newPosition;
	}

	float ElasticEaseOut (float t, float begin, float end, float duration, float amplitude, float period) {
		float s = period / (2 * Mathf.PI) * Mathf.Asin (end / amplitude);
		return amplitude * Mathf.Pow(2, -10 * t) * Mathf.Sin( (t * duration - s) * (2 * Mathf.PI) / period ) + end + begin;
	}

	void FireRewardEvent()
	{
		ValbezoDebug.Log("Reward! " + _rewardAmount + " " + _eReward);
		if(RewardHasBeenEarnedEvent != null)
		{
			RewardHasBeenEarnedEvent(this, _eReward, _rewardAmount);
		}
	}

	/// <summary>
	/// Here the player has't catched the crate so it will be deactivated.
	/// </summary>
	void DeactivateBecauseTimerHasEnded()
	{
		collider.enabled = false;
		PlayFxAndDisapear();

		// Raises the hit event even though nothing hit the crate, so listeners tracking live
		// crates drop this one. No reward event is fired.
		if (ACrateHasBeenHitEvent != null)
		{
			ACrateHasBeenHitEvent(this);
		}
	}

	/// <summary>
	/// Raises no hit event, only the eventual disappear event, so a caller keeping its own list of
	/// crates must remove this one itself.
	/// </summary>
	public void Deactivate()
	{
		collider.enabled = false;
		PlayFxAndDisapear();
	}

	public override void SpecificHit (DamageProperties info)
	{
		// Any hit kills outright, which leads to SpecificDeath.
		Kill(info);
	}
	public override void SpecificDeath (DamageProperties info)
	{
		if (ACrateHasBeenHitEvent != null)
		{
			ACrateHasBeenHitEvent(this);
		}
		
		collider.enabled = false; // can be catched only once ;)
		FireRewardEvent();
		PlayFxAndDisapear();
	}

	private void PlayFxAndDisapear()
	{
		_opening = true;
		SimpleFx fx = GetComponent<SimpleFx>();
		// With a SimpleFx component, the disappear event waits for the effect's completion
		// callback; without one, it fires at once.
		if(fx != null)
		{
			fx.StartFx((GameObject fxObject) => { 
				if (ACrateDisapearedEvent != null)
				{
					ACrateDisapearedEvent(this);
				}
			});
		}
		else
		{
			if (ACrateDisapearedEvent != null)
			{
				ACrateDisapearedEvent(this);
			}
		}
	}
}
