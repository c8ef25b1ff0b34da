/*
 * Drives a large snowball through loading, charging and a rolling animation down a slope.
 * BeginLoading grows the parent from 0.01 to full scale over a set duration.
 * FinishLoadingBeginCharging ends that phase and may start a spin, and FinishChargingALevel and
 * FinishCharging size the mesh and collider. RollOnSlope plays the animation with hit detection.
 * Update picks one phase per frame from the shared state fields, and once the animation stops it
 * hands control to the finish callback. Pause, resume and scene-exit events are subscribed in
 * Awake and dropped on scene exit or on destruction.
 */
using UnityEngine;
using Valbezo;
using Valbezo.Extensions;
using Valbezo.Experimental;

public class HugeSnowballProjectile : MonoBehaviour 
{
	private float _totalLoadingDuration = 0f;
	private float _updtateRotation = 0f;
	[SerializeField]
	private SimpleFx _loadingFx = null;
	[SerializeField]
	private SimpleFx _loadedFx = null;
	[SerializeField]
	private float _colliderOffset = 10f;
	[SerializeField]
	private float _colliderScaleRatio = 0.8f;
	[SerializeField]
	private float[] _bounceTimes = new float[0];
	private int _currentIndexInBounces = 0;
	[SerializeField]
	private Animation _animation = null;
	private bool _goingToNextLevel = false;
	[SerializeField]
	private SimpleFx _pathFeedback = null;
	[SerializeField]
	private SimpleFx _continuousFx = null;
	[SerializeField]
	private SimpleFx _onBounceFx = null;
	private ContinuousTriggerAreaDetection _detector = null;
	private System.Action _callback;
	private bool _lateUpdtate = false;
	private float _lateUpdtateScale = 0f;
	private bool _registeredOnExitScene = false;
	
	
	private void OnDestroy()
	{
		// Drops the scene subscriptions only if scene exit has not already done so.
		if(_registeredOnExitScene)
		{
			OnStartExitScene();
		}
	}
	
	private void Awake()
	{
		InGameScene.PauseEvent += OnPause;
		InGameScene.ResumeEvent += OnResume;
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_registeredOnExitScene = true;
		
		_detector = GetComponentInChildren<ContinuousTriggerAreaDetection>();
	}
	
	private void OnPause()
	{
		// Freezes the animation by zeroing the speed of every state; OnResume sets it back to 1.
		if (_animation.isPlaying)
		{
			foreach (AnimationState state in _animation)
			{
				state.speed = 0f;
			}
		}
	}
	
	private void OnResume()
	{
		if (_animation.isPlaying)
		{
			foreach (AnimationState state in _animation)
			{
				state.speed = 1f;
			}
		}		
	}
	
	private void OnStartExitScene()
	{
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_registeredOnExitScene = false;
		
		InGameScene.PauseEvent -= OnPause;
		InGameScene.ResumeEvent -= OnResume;
	}
	
	/// <summary>
	/// Negative means not loading; BeginLoading sets it to 0 and FinishLoadingBeginCharging sets it
	/// back to -1.
	/// </summary>
	private float _currentLoadingDuration = -1f;
	
	private void Update()
	{
		if (InGameScene.Paused)
			return;
		// Phases are exclusive and checked in order: loading, then rolling animation, then
		// spinning while charging, then waiting to finish.
		if (_currentLoadingDuration >= 0f)
		{
			_currentLoadingDuration += Time.deltaTime;
			// For example, a 2 s load gives a scale of 0.25 after 0.5 s; a zero duration makes the
			// ratio infinite and jumps straight to full scale.
			float ratio = _currentLoadingDuration / _totalLoadingDuration;
			if(ratio >= 1f)
			{
				_animation.transform.parent.localScale = Vector3.one;
			}
			else
			{
				_animation.transform.parent.localScale = ratio * Vector3.one;
			}
		}
		else if (_animation.isPlaying)
		{
			if(_currentIndexInBounces < _bounceTimes.Length)
			{
				// Each bounce time is compared with the clip's playback time and fires the bounce
				// effect once, in array order, so the times are expected in ascending order.
				if(_animation["Take 001"].time >= _bounceTimes[_currentIndexInBounces])
				{
					_onBounceFx.StartFx();
					_currentIndexInBounces += 1;
				}
			}
			else if(_currentIndexInBounces <= _bounceTimes.Length + 100)
			{
				// After the last bounce, this branch runs on each playing frame until the index
				// passes Length + 100. Each time it asks the continuous effect to stop and ends
				// the roll in its callback, or ends the roll at once when there is no such effect.
				_currentIndexInBounces += 1;
				if(_continuousFx != null)
				{
					_continuousFx.StopFx(
						(GameObject fx) =>
						{
							EndRollOnSlope();
						}
					);
				}
				else
				{
					EndRollOnSlope();
				}
			}
		}
		else if (_goingToNextLevel)
		{
			_updtateRotation += 1f;
			_animation.transform.Rotate(new Vector3(1f, 0f, 0f), 3f);
		}
		else
		{
			// Reached once the animation has stopped: this stops detection and may fire the finish
			// callback.
			CallRollCallbackIfDone();
		}
	}
	
	public void FinishChargingALevel(float radius)
	{
		_updtateRotation = 0f;
		// A radius of 8 gives a mesh scale of 2.
		_lateUpdtateScale = radius / 4f;
		_animation.GetComponent<MeshRenderer>().transform.localScale = _lateUpdtateScale * Vector3.one;
	}
	
	void LateUpdate()
	{
		// Runs after the animation has written its transforms, so the scale and collider centre
		// set here take effect over the clip's values each frame.
		if(_lateUpdtateScale != 0f && _lateUpdtate)
		{
			_animation.GetComponent<MeshRenderer>().transform.localScale = _lateUpdtateScale * Vector3.one;
			// The world offset along -Z is rotated into the object's local frame and divided by
			// the scale, because the centre is in local units. With offset 10 and scale 2, the
			// local centre is 5 units long, which is 10 in world space.
			Vector3 center = Quaternion.Inverse(_animation.transform.rotation) * new Vector3(0f, 0f, -_colliderOffset) / _lateUpdtateScale;
			_animation.GetComponent<SphereCollider>().center = center;
		}
	}
	
	public void FinishCharging()
	{
			_goingToNextLevel = false;
			_lateUpdtate = true;
			// Local radius 4 times the ratio gives 3.2 with the default 0.8, before the mesh scale
			// applies.
			_animation.GetComponent<SphereCollider>().radius = 4f * _colliderScaleRatio;
	}
	
	public void BeginLoading(float duration)
	{
		_totalLoadingDuration = duration;
		_animation.Rewind();
		if(_loadingFx != null)
		{
			_loadingFx.StartFx();
		}
		_animation.transform.localPosition = Vector3.zero;
		_currentLoadingDuration = 0f;
		// Starts almost invisible; Update then grows it.
		_animation.transform.parent.localScale = 0.01f * Vector3.one;
	}
	
	public void FinishLoadingBeginCharging(bool continu)
	{
		// When true, Update spins the ball 3 degrees a frame until FinishCharging or RollOnSlope
		// clears it.
		_goingToNextLevel = continu;
		_currentLoadingDuration = -1f;
		if(_loadedFx != null)
		{
			_loadedFx.StartFx();
		}
		if(_pathFeedback != null)
		{
			_pathFeedback.StartFx();
		}
	}
	
	public void RollOnSlope(System.Action finishCallback, System.Action<Hittable> hitCallback)
	{
		_lateUpdtate = true;
		_goingToNextLevel = false;
		// Restarts bounce tracking from the first entry for this roll.
		_currentIndexInBounces = 0;
		_callback = finishCallback;
		if(_continuousFx != null)
		{
			_continuousFx.StartFx();
		}
		if(_pathFeedback != null)
		{
			_pathFeedback.StopFx();
		}
		if(_loadingFx != null)
		{
			_loadingFx.StopFx();
		}
		_animation.Play();
		// Hits found during the roll go to hitCallback until CallRollCallbackIfDone stops
		// detection.
		_detector.StartDetection(hitCallback);
	}
	
	private void EndRollOnSlope()
	{
		// Clearing both the flag and the scale stops LateUpdate from overriding the mesh scale.
		_lateUpdtate = false;
		_lateUpdtateScale = 0f;
		_animation.GetComponent<MeshRenderer>().transform.localScale = Vector3.one;
	}
	
	private void CallRollCallbackIfDone()
	{
		_detector.StopDetection();
		if(_callback != null)
		{
			// Waits until the continuous effect has finished. The stored callback is cleared
			// before it is invoked, so it runs once, and a roll started from inside it keeps its
			// own callback.
			if(_continuousFx == null || !_continuousFx.Playing)
			{
				System.Action callback = _callback;
				_callback = null;
				callback();
			}
		}
	}	
}
