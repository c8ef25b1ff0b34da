/*
 * Implements the snowball weapon: a tap on a hittable or on ground spends a magazine shell and
 * launches a pooled projectile from just above the top of the screen towards the tapped point. The
 * current level selects the bullet pool, ground-hit pool, cooldown, damage and explosion settings
 * from parallel arrays. A landing projectile damages its target or plays a ground effect. Above
 * level 0 it also triggers a pooled area detection that damages the nearest other hittables. The
 * magazine and scene event subscriptions are set up in Start and released on scene exit, together
 * with the tap handler.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using Valbezo;
using Valbezo.Extensions;
using Valbezo.Experimental;

public class Snowball : AbstractWeapon
{
	[Serializable]
	private class PowerLevelInfo
	{
		/// <summary>
		/// Maximum number of hittables damaged per explosion, nearest first.
		/// </summary>
		public int nbHittableByExplosion = 1;
		public float explosionDetectionRadius = 1f;

		public DamageProperties damage = new DamageProperties();
		public float coolDown = 1f;
	}
	
	public static event Action<Hittable> HittableHasBeenHitBySnowball;
	
	[SerializeField]
	private Pool _explosionDetectionPool = new Pool();

	[SerializeField]
	protected SimpleMagazineController _magazine = new SimpleMagazineController();
	public override AbstractMagazine Magazine
	{
		get
		{
			return _magazine;
		}
	}
	[SerializeField]
	private float _bulletSpeed = 300f;
	/// <summary>
	/// Indexed by _level, like _groundHitPool and _powerLevels, so all three need an entry for
	/// every level that is used.
	/// </summary>
	[SerializeField]
	protected Pool[] _bulletPool = new Pool[6];
	[SerializeField]
	private Pool _tapFeedbackPool = new Pool();
	[SerializeField]
	private Pool[] _groundHitPool = new Pool[6];
	[SerializeField]
	private Pool _shotFxPool = new Pool();
	[SerializeField]
	private PowerLevelInfo[] _powerLevels = new PowerLevelInfo[6];
	private int _level = 0;
	private bool _snowballRegisteredOnExitScene;
	private bool _inputsEnabled;
	

	protected override void ExtraOnDestroy()
	{
		if(_snowballRegisteredOnExitScene)
		{
			OnStartExitScene();
		}
	}

	#region Start
	private void InitBullet(GameObject go)
	{
		// Sets the configured speed on each bullet the pool prepares.
		go.GetComponent<SimpleProjectile>().Speed = _bulletSpeed;
		Pool.DeactivateBasicFunction(go);
	}
	
	private void InitExplosion(GameObject go)
	{
		// Reads the level that is current when the pool runs this callback.
		go.GetComponent<SphereCollider>().radius = _powerLevels[_level].explosionDetectionRadius;
		Pool.DeactivateBasicFunction(go);
	}

	private void Start()
	{
		// Only the pools for the current level are started here; Upgrade and DownGrade start the
		// others the first time their level is reached.
		_bulletPool[_level].Start(this.gameObject, InitBullet, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		_tapFeedbackPool.Start(this.gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		_groundHitPool[_level].Start(this.gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		_shotFxPool.Start(this.gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		
		_magazine.Start();
		_magazine.CooldownBetweenTwoShells = _powerLevels[_level].coolDown;
		
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_snowballRegisteredOnExitScene = true;
		
		_explosionDetectionPool.Start(this.gameObject, InitExplosion, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		InGameScene.ResumeEvent += OnResume;
	}
	/// <summary>
	/// Frame of the last resume; Shoot ignores a tap handled in that same frame, so the input that
	/// resumes the game does not also shoot.
	/// </summary>
	private int _onResumeFrame;
	private void OnResume()
	{
		_onResumeFrame = Time.frameCount;
	}
	#endregion
	
	private void Update()
	{
		if(InGameScene.Paused)
			return;

		_magazine.Update();
	}
	
	private void OnStartExitScene()
	{
		// Tears down the magazine and removes the tap handler before dropping the scene
		// subscriptions.
		_magazine.Destroy();

		EnableInput(false);
		
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		InGameScene.ResumeEvent -= OnResume;
		_snowballRegisteredOnExitScene = false;
	}
		
	#region Explosion area

	private void Explosion(Vector3 position, Hittable onhit)
	{
		GameObject explosion = _explosionDetectionPool.GetInstance();
		if(explosion != null)
		{
			TriggersAreaDetection detector = explosion.GetComponent<TriggersAreaDetection>();
			if(onhit != null)
			{
				// The directly hit target is excluded so the explosion does not damage it a second
				// time.
				detector.AddRejected(onhit);
			}
			detector.transform.position = position;
			detector.StartTrigger(ExplosionDetectionDone, true);
		}
	}
	
	private void ExplosionDetectionDone(TriggersAreaDetection sender)
	{
		List<Hittable> hittables = sender.Detect();
		sender.StopTrigger();
		
		// Orders hittables by squared distance to the explosion centre, nearest first; squared
		// distances keep the same order without square roots.
		hittables.Sort((Hittable x, Hittable y) => (x.transform.position - sender.transform.position).sqrMagnitude.CompareTo(
			(y.transform.position - sender.transform.position).sqrMagnitude));

		// For example, with nbHittableByExplosion 2 and five hittables detected, only the two
		// nearest are damaged; an empty list damages none.
		for(int i = 0; i < hittables.Count && i < _powerLevels[_level].nbHittableByExplosion; i++)
		{
			if(HittableHasBeenHitBySnowball != null)
			{
				HittableHasBeenHitBySnowball(hittables[i]);
			}
			hittables[i].Hit(_powerLevels[_level].damage);
		}
		// Returns the detector to the pool after its single use.
		_explosionDetectionPool.DisposeInstance(sender.gameObject);
	}
	#endregion
	
	public override EWeapon Type
	{
		get
		{ 
			return EWeapon.E_SNOWBALL;
		}
	}

	public override void Upgrade(EUpgradeType eUpgrade)
	{
		switch(eUpgrade)
		{
		case EUpgradeType.E_UPGRADE2:
			_level = 1;
			break;
		case EUpgradeType.E_UPGRADE3:
			_level = 2;
			break;
		case EUpgradeType.E_UPGRADE4:
			_level = 3;
			break;
		case EUpgradeType.E_UPGRADE5:
			_level = 4;
			break;
		case EUpgradeType.E_UPGRADE6:
			_level = 5;
			break;
		}

		// An upgrade value not listed leaves the level unchanged, but the cooldown and pools are
		// still refreshed.
		_magazine.CooldownBetweenTwoShells = _powerLevels[_level].coolDown;
		if(!_bulletPool[_level].Started)
		{
			_bulletPool[_level].Start(this.gameObject, InitBullet, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		}
		if(!_groundHitPool[_level].Started)
		{
			_groundHitPool[_level].Start(this.gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		}
	}

	public override void DownGrade()
	{
		_level = 0;
		_magazine.CooldownBetweenTwoShells = _powerLevels[_level].coolDown;
		if(!_bulletPool[_level].Started)
		{
			_bulletPool[_level].Start(this.gameObject, InitBullet, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		}
		if(!_groundHitPool[_level].Started)
		{
			_groundHitPool[_level].Start(this.gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
		}
	}

	public override void EnableInput(bool enable)
	{
		InGameInputController ipc = InGameInputController.Instance;
		// The flag stops Shoot from being subscribed twice, and removal is skipped when the input
		// controller no longer exists.
		if(enable && !_inputsEnabled)
		{
			ipc.weaponTapEvents.tap += Shoot;
			_inputsEnabled = true;
		}
		else if(ipc != null && !enable && _inputsEnabled)
		{
			ipc.weaponTapEvents.tap -= Shoot;
			_inputsEnabled = false;
		}
	}
	
	public void Shoot()
	{
		if(_onResumeFrame == Time.frameCount)
		{
			return;
		}
		InGameCursor cursor = InGameCursor.Instance;
		
		// A hittable under the cursor takes precedence over bare ground; with neither, the tap
		// does nothing.
		if(cursor.IsOnHittable)
		{
			TryToShoot(cursor.ClosestHittable, cursor.PositionOnClosestGround, cursor.IsOnHittableGround);
		}
		else if(cursor.IsOnGround)
		{
			TryToShoot(null, cursor.PositionOnClosestGround, cursor.IsOnHittableGround);
		}
	}

	private Vector3 getSnowballSky(Vector3 end)
	{
		// Keeps the target's horizontal screen position and depth but moves it to viewport height
		// 1.1, just past the top edge, so the snowball starts above the visible area.
		Vector3 position = CameraController.Instance.camera.WorldToViewportPoint(end); 
		position.y = 1.1f;
		return CameraController.Instance.camera.ViewportToWorldPoint(position);
	}
	
	private void TryToShoot(Hittable hittable, Vector3 end, bool isOnHittableGround)
	{
		if(_magazine.CanShoot())
		{
			Vector3 start = getSnowballSky(end);

			DisplayTapFeedback(end);

			// The shell is spent before shooting; when CanShoot is false, the tap has no effect.
			_magazine.UseABullet();
			ActuallyShoot(start, end, hittable, isOnHittableGround);
		}
	}
	
	private void ActuallyShoot(Vector3 start, Vector3 end, Hittable hittable, bool isOnHittableGround)
	{
		GameObject snowballShoot = _shotFxPool.GetInstance();
		if(snowballShoot != null)
		{
			snowballShoot.transform.position = start;
			snowballShoot.GetComponent<SimpleFx>().StartFx((GameObject fx) =>
			{
				_shotFxPool.DisposeInstance(fx);
			});
		}
		// Captured in a local so that the dispose callback returns the bullet to the pool it came
		// from, even if the level changes while it is in flight.
		Pool bulletPool = _bulletPool[_level];
		GameObject bulletInstance = bulletPool.GetInstance();
		if(bulletInstance != null)
		{
			SimpleProjectile projectile = bulletInstance.GetComponent<SimpleProjectile>();
			projectile.SetSource(start);
			bool hasSuperDuperHP = false;
			if(hittable != null)
			{
				if(isOnHittableGround)
				{
					projectile.SetTarget(hittable.transform, end);
				}
				else
				{
					projectile.SetTarget(hittable.transform);
					// This covers a shot whose minimum damage brings the last active enemy's
					// virtual hit points to zero or below while a zoom is allowed. The target then
					// stops taking damage, the zoom starts, and BulletHasHitImmortal kills it on
					// impact. With 5 virtual hit points and a minimum damage of 5, the zoom
					// triggers.
					if(hittable.GetType().IsDerivedFromType<Character>() && 
					   hittable.hitPointProperties.VirtualHitPoint <= _powerLevels[_level].damage.DamageMin && 
					   WaveManager.Instance.ActiveEnnemies.Count == 1 && 
						MenuYeti.Instance.CanZoomOnClimber)
					{
						hasSuperDuperHP = true;
						MenuYeti.Instance.ZoomOnDyingClimber((Character)hittable);
						hittable.takesDamage = false;
					}
					// Virtual hit points count damage already on its way, so later shots see the
					// reduced value.
					hittable.hitPointProperties.VirtualHitPoint -= _powerLevels[_level].damage.DamageMin;
				}
			}
			else
			{
				projectile.SetTarget(end);
			}
			foreach(SnowballElement element in projectile.GetComponents<SnowballElement>())
			{
				// Shows the snowball visuals while in flight; the hit handlers hide them again.
				element.SetSnowballState(true);
			}
			if(hasSuperDuperHP)
			{
				projectile.StartFx(
					(GameObject sender) => bulletPool.DisposeInstance(sender), BulletHasHitImmortal
				);
			}
			else
			{
				projectile.StartFx(
					(GameObject sender) => bulletPool.DisposeInstance(sender), BulletHasHit
				);
			}
		}
	}

	protected void BulletHasHitImmortal(GameObject sender)
	{
		foreach(SnowballElement element in sender.GetComponents<SnowballElement>())
		{
			element.SetSnowballState(false);
		}
		Transform target = sender.GetComponent<SimpleProjectile>().TransformTarget;
		
		Hittable onHit = null;
		if(target != null)
		{
			onHit = target.GetComponent<Hittable>();
			// Restores damage taking before applying the kill that was deferred when the shot was
			// fired.
			onHit.takesDamage = true;
			onHit.Kill(_powerLevels[_level].damage);
			
		}
		else
		{
			// A bullet without a target transform hit ground, so only the ground effect plays.
			GroundFXHandling(sender.transform.position);
		}
	}
	
	protected void BulletHasHit(GameObject sender)
	{
		foreach(SnowballElement element in sender.GetComponents<SnowballElement>())
		{
			element.SetSnowballState(false);
		}
		Transform target = sender.GetComponent<SimpleProjectile>().TransformTarget;

		Hittable onHit = null;
		if(target != null)
		{
			onHit = target.GetComponent<Hittable>();
			onHit.Hit(_powerLevels[_level].damage);
			
			if(HittableHasBeenHitBySnowball != null)
			{
				HittableHasBeenHitBySnowball(onHit);
			}
		}
		else
		{
			GroundFXHandling(sender.transform.position);
		}
		// Level 0 has no explosion; higher levels pass the direct target so that the explosion
		// skips it.
		if(_level != 0)
		{
			Explosion(sender.transform.position, onHit);
		}
	}

	private void GroundFXHandling(Vector3 position)
	{
		// Ground hit effects are skipped while no FXManager instance exists.
		if(FXManager.Instance != null)
		{
			Pool groundHitPool = _groundHitPool[_level];
			GameObject snowballHit = groundHitPool.GetInstance();
			if(snowballHit != null)
			{
				SimpleFx fx = snowballHit.GetComponent<SimpleFx>();
				fx.transform.position = position;
				// Tilted 45 degrees about X, like the tap feedback.
				fx.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
				fx.StartFx((GameObject _fx) => groundHitPool.DisposeInstance(_fx));
			}
		}
	}

	private void DisplayTapFeedback(Vector3 pos)
	{
		GameObject go = _tapFeedbackPool.GetInstance();
		if(go != null)
		{
			go.transform.position = pos;
			go.transform.rotation = Quaternion.Euler(45, 0, 0);
			go.GetComponent<SimpleFx>().StartFx((GameObject fx) => _tapFeedbackPool.DisposeInstance(fx));
		}
	}
}
