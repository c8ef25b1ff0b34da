/*
 * Runs the shooting state: each time ShootCooldown elapses the character either fires, switching
 * its current clip to the fire animation and arming a projectile, or, on a no-stop spot after one
 * shot, leaves that zone and walks back toward its spline. An armed projectile launches
 * TimeOffsetSinceAnimationStart seconds after the fire began, as a pooled effect aimed at the Yeti
 * that applies damage when it finishes, and each launch raises the static hasShot event with the
 * running count. Both timers are scaled by the super-power speed ratio.
 */
using System;

using UnityEngine;

using Pathfinding;

public class CharacterControllerShooting : AbstractCharacterController
{
	////////////////////////////////////////////////////////////////////////////
	// Methods
	////////////////////////////////////////////////////////////////////////////

	#region Methods
	public void InitForTuto(ShootZone sz)
	{
		character.shootProperties.shootZoneDestination = sz;
		character.transform.rotation = Quaternion.LookRotation(Bunker.Instance.transform.position - character.transform.position, Vector3.up);
	}

	private void ProcessStandingAndShootingAnimation()
	{
		AnimationState curAnim = character.Child.animation[character.shootProperties.CurrentAnimationName];
		if (curAnim != null)
		{ // if there is a animation named standing to play
			// we may need to play another standing (choose a random standing) when the animation is finished
			if (!character.Child.animation.IsPlaying(character.shootProperties.CurrentAnimationName))
			{
				// The name is read again after HasFinishStandCycle, so any name that call sets is
				// the one played.
				character.shootProperties.HasFinishStandCycle();
				curAnim.time = 0.0f;
				character.Child.animation.Play(character.shootProperties.CurrentAnimationName);
			}
		}
	}

	/// <summary>
	/// The shot count is reset only here, not in OnEnable, so it keeps growing across repeated
	/// entries into this state.
	/// </summary>
	public override void Init()
	{
		_shootCount = 0;
	}

	private void OnEnable()
	{
		character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_SHOOTING;
		character.Child.animation.CrossFade(character.shootProperties.StandAnimationName, 0.2f);
		_hasShotOnce = false;

		_willLaunchProjectile = false;
		_fTimeAccu = 0.0f;
	}

	void Update()
	{
		if (InGameScene.Paused) return;
		_fTimeAccu += Time.deltaTime * SpeedProperties.SpeedRatioFromSuperPowerAnimation;
		_fProjectileTimeAccu += Time.deltaTime * SpeedProperties.SpeedRatioFromSuperPowerAnimation;
		// Example: with ShootCooldown 2 and TimeOffsetSinceAnimationStart 0.5 at a ratio of 1,
		// fire starts at 2 s, the projectile leaves at 2.5 s and the next fire comes at 4 s.
		if (_fTimeAccu >= character.shootProperties.ShootCooldown)
		{
			OpenFireOrLeaveNoStopShootZone();
		}

		if (_willLaunchProjectile && _fProjectileTimeAccu >= character.shootProperties.TimeOffsetSinceAnimationStart)
		{
			LaunchProjectile();
			// increment the shoot count
			_shootCount++;
			if (hasShot != null)
				hasShot(_shootCount);
		}

		ProcessStandingAndShootingAnimation();
	}

	void OpenFireOrLeaveNoStopShootZone()
	{
		// On a no-stop spot the first cooldown still fires, and the next one leaves the zone
		// instead of firing again.
		if (_hasShotOnce && character.shootProperties.noStopShootSpot >= 0)
		{
			// The walk back is aimed at the walking controller's current spline point, with its
			// tangent and the straight distance from here to that point.
			character.shootProperties.noStopShootZone.CharacterLeaveTheShootZone(gameObject);
			CharacterControllerWalking ccw = character.controller.GetController<CharacterControllerWalking>();
			Vector3 nextPosOnThePath = ccw.IterSpline.GetPosition();
			CharacterControllerWalkingBetweenTwoPaths ccwp = character.controller.GetController<CharacterControllerWalkingBetweenTwoPaths>();
			ccwp.Init(ccw.GetPosition(), ccw.IterSpline.GetTangent(), (nextPosOnThePath - transform.position).magnitude);
			character.controller.SetNextController<CharacterControllerWalkingBetweenTwoPaths>();
		}
		else
		{
			// Subtracting rather than zeroing keeps the overshoot, so a timer at 2.03 with a
			// cooldown of 2 restarts at 0.03 and shots do not drift.
			_fTimeAccu -= character.shootProperties.ShootCooldown;
			character.shootProperties.CurrentAnimationName = character.shootProperties.FireAnimationName;

			_fProjectileTimeAccu = 0.0f;
			_willLaunchProjectile = true;
			_hasShotOnce = true;
		}
	}

	void LaunchProjectile()
	{
		// Clearing the flag first makes each armed fire launch exactly one projectile.
		_willLaunchProjectile = false;

        GameObject go = FXManager.Instance.GetInstanceByPrefab(character.shootProperties.FireFxPrefab);
		if (go != null)
		{
			Vector3 initPos = transform.position;
			// The x offset runs along world left and y along world up, while only z follows the
			// character's facing.
			initPos += character.shootProperties.FireFxOffset.x * Vector3.left;
			initPos += character.shootProperties.FireFxOffset.y * Vector3.up;
			initPos += character.shootProperties.FireFxOffset.z * transform.forward.normalized;
			// The target is a random hit point on the Yeti pushed 50 units along world +z, and the
			// effect is turned to face it.
			Vector3 hitPos = Yeti.Instance.GetRandomHitPosition(initPos) + new Vector3(0.0f, 0.0f, 1.0f) * 50.0f;
			if (go != null)
			{
				go.transform.position = initPos;
				go.transform.forward = hitPos - initPos;
				go.GetComponent<SimpleFx>().StartFx((_fx) =>
				{
					_fx.GetComponent<AutoDisposablePooledObject>().AutoDispose();
					FireFxHasHit();
				});
			}
		}
	}

	private void FireFxHasHit()
	{
		Yeti.Instance.Hit(character.shootProperties.DamageProperties);
	}

	void ProjectileHasHit(GameObject go)
	{
		Yeti.Instance.Hit(character.shootProperties.DamageProperties);
		YetiAnimator.Instance.PlayAdditionalHitAnimation();
	}

	public override void SpecificOnPause() 
	{
		if (character != null && character.Child != null && character.Child.animation != null && character.Child.animation[character.shootProperties.CurrentAnimationName] != null)
		{
			character.Child.animation[character.shootProperties.CurrentAnimationName].speed = 0;
		}
	}
	public override void SpecificOnResume() 
	{ 
		if (character != null && character.Child != null && character.Child.animation != null && character.Child.animation[character.shootProperties.CurrentAnimationName] != null)
		{
			character.Child.animation[character.shootProperties.CurrentAnimationName].speed = 1;
		}
	}
	#endregion

	////////////////////////////////////////////////////////////////////////////
	// Properties
	////////////////////////////////////////////////////////////////////////////

	#region Properties

	public static event Action<int> hasShot;

	public float TimeSinceLastShot
	{
		get { return _fTimeAccu; }
	}
	#endregion

	////////////////////////////////////////////////////////////////////////////
	// Attributes
	////////////////////////////////////////////////////////////////////////////

	#region Attributes
	private float _fTimeAccu = 0.0f;
	private float _fProjectileTimeAccu = 0.0f;
	private bool _willLaunchProjectile = false;
	bool _hasShotOnce = false;
	int _shootCount = 0;
	#endregion
}
