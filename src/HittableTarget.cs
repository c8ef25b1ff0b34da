/*
 * Target that plays an animation at a random speed, freezes and resumes it with the scene's pause
 * events, and on death hides its visuals and plays an effect. It subscribes to three static
 * InGameScene events in Awake and drops them when the scene starts exiting, or on destroy if that
 * never happened.
 */
using UnityEngine;

public class HittableTarget : Hittable
{
	[SerializeField]
	private GameObject _objectWithAnimation;

	[SerializeField]
	private GameObject _shadowObject;

	[SerializeField]
	private SimpleFx _deathFx;

	private bool _animating;

	/// <summary>
	/// Set while subscribed, so OnDestroy unsubscribes only if OnStartExitScene has not already
	/// done so.
	/// </summary>
	private bool _registeredOnExitScene;

	private float _randomAnimationSpeed = 1f;

	private void OnDestroy()
	{
		if (_registeredOnExitScene)
		{
			OnStartExitScene();
		}
	}

	public void Awake()
	{
		hitPointProperties.ResetHitPoint();
		InGameScene.PauseEvent += OnPause;
		InGameScene.ResumeEvent += OnResume;
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitScene = true;
	}

	public void OnStartExitScene()
	{
		InGameScene.PauseEvent -= OnPause;
		InGameScene.ResumeEvent -= OnResume;
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitScene = false;
	}

	public void Activate()
	{
		// Random.Range on floats returns a value from 0.7 to 1.3 inclusive. After Play, the pause
		// or resume handler sets every state's speed to 0 or to this value.
		_randomAnimationSpeed = Random.Range(0.7f, 1.3f);
		_objectWithAnimation.GetComponent<Animation>().Play();
		_animating = true;
		if (InGameScene.Paused)
		{
			OnPause();
		}
		else
		{
			OnResume();
		}
	}

	/// <summary>
	/// Disables the collider so the dead target no longer collides, and hides the animated and
	/// shadow objects where they are set.
	/// </summary>
	public override void SpecificDeath(DamageProperties info)
	{
		base.collider.enabled = false;
		if (_objectWithAnimation != null)
		{
			_objectWithAnimation.SetActive(false);
		}
		if (_shadowObject != null)
		{
			_shadowObject.SetActive(false);
		}
		_deathFx.StartFx();
	}

	private void Update()
	{
		// Once the animation stops playing, pause and resume no longer change its speed.
		if (_animating && !_objectWithAnimation.GetComponent<Animation>().isPlaying)
		{
			_animating = false;
		}
	}

	private void OnPause()
	{
		if (_animating)
		{
			foreach (AnimationState state in _objectWithAnimation.GetComponent<Animation>())
			{
				state.speed = 0f;
			}
		}
	}

	private void OnResume()
	{
		if (_animating)
		{
			foreach (AnimationState state in _objectWithAnimation.GetComponent<Animation>())
			{
				state.speed = _randomAnimationSpeed;
			}
		}
	}
}
