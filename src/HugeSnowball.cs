/*
 * Runs a long-press weapon: a press shows a snowball above the aimed ground point, holding charges
 * it through power levels up to the highest unlocked one, and releasing rolls it down the slope,
 * hitting hittables with the damage of the level reached. InputBegin starts loading, the
 * controller's finishLoading event allows the shot, Update raises the charge level over time, and
 * InputShoot uses a shell and starts the roll. HugeSnowballHasDescendedTheSlope hides the snowball
 * and allows the next press. Upgrade raises the unlocked level and rebuilds the projectile from
 * that level's prefab.
 */
using System;
using UnityEngine;

public class HugeSnowball : AbstractWeapon
{
	/// <summary>
	/// Indexed by charge level: radiusDetection goes to the projectile when that level is reached
	/// and damage is used on hits, while the prefab and coolDown come from the highest unlocked
	/// level.
	/// </summary>
	[Serializable]
	private class PowerLevelInfo
	{
		public HugeSnowballProjectile hugeSnowballProjectilePrefab;
		public float radiusDetection=1f;
		public DamageProperties damage = new DamageProperties();
		public float coolDown=1f;
	}

	[SerializeField]
	protected SimpleMagazineController _magazine = new SimpleMagazineController();

	[SerializeField]
	private PowerLevelInfo[] _powerLevels = new PowerLevelInfo[6];

	/// <summary>
	/// Seconds of holding needed for each level beyond the first, counted after
	/// _loadingTimeRequired.
	/// </summary>
	[SerializeField]
	private float _chargingTimeBetweenLevel = 0.5f;

	[SerializeField]
	private float _loadingTimeRequired = 1f;

	[SerializeField]
	private float loadingPositionZ = -46f;

	[SerializeField]
	private float loadingPositionY = 53f;

	private HugeSnowballProjectile _localHugeSnowballProjectile;

	private bool _inputsEnabled = false;
	private bool _loading = false;
	private bool _canShoot = false;
	private bool _rolling = false;
	/// <summary>
	/// Seconds held since InputBegin; it stops growing once the highest unlocked level is reached.
	/// </summary>
	private float _chargingLevel = 0f;
	private bool _cantChargeMore = false;

	/// <summary>
	/// -1 means no charge level has been reached yet; _levelPossible is the highest level the
	/// current upgrades unlock.
	/// </summary>
	private int _level = -1;
	private int _levelPossible = 0;

	private bool _hugeSnowballRegisteredOnExitScene = false;

	public override AbstractMagazine Magazine
	{
		get{return _magazine;}
	}

	protected override void ExtraOnDestroy()
	{
		if ( _hugeSnowballRegisteredOnExitScene )
		{
			OnStartExitScene();
		}
	}

	void Start()
	{
		_localHugeSnowballProjectile = Instantiate(_powerLevels[_levelPossible].hugeSnowballProjectilePrefab) as HugeSnowballProjectile;
		_localHugeSnowballProjectile.transform.parent = transform;
		_localHugeSnowballProjectile.gameObject.SetActive(false);

		_magazine.CooldownBetweenTwoShells = _powerLevels[_levelPossible].coolDown;
		InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
		_hugeSnowballRegisteredOnExitScene = true;
		_magazine.Start();
	}

	void OnStartExitScene()
	{
		EnableInput(false);
		_magazine.Destroy();
		InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
		_hugeSnowballRegisteredOnExitScene = false;
	}

	void Update()
	{
		_magazine.Update();

		if ( _cantChargeMore)
			return;

		if ( _loading)
		{
			// Level = floor((held - loading) / between), clamped to -1.._levelPossible. Example:
			// loading 1 and between 0.5 with 1.7 s held give floor(1.4) = 1; with 0.4 s held,
			// floor(-1.2) = -2 clamps to -1.
			int previousLevel = Mathf.Clamp(Mathf.FloorToInt((_chargingLevel - _loadingTimeRequired) / _chargingTimeBetweenLevel), -1, _levelPossible);
			if ( previousLevel < _levelPossible)
			{
				_chargingLevel += Time.deltaTime;
			}
			int currentLevel = Mathf.Clamp(Mathf.FloorToInt((_chargingLevel - _loadingTimeRequired) / _chargingTimeBetweenLevel), -1, _levelPossible);
			// The projectile gets the new level's radius only on the frame the level changes.
			if ( previousLevel != currentLevel)
			{
				_level = currentLevel;
				_localHugeSnowballProjectile.FinishChargingALevel(_powerLevels[_level].radiusDetection);
			}
		}

		// Reaching the top level finishes charging once; _cantChargeMore then skips this work
		// until the next press resets it.
		if ( _level == _levelPossible)
		{
			_localHugeSnowballProjectile.FinishCharging();
			_cantChargeMore = true;
		}
	}

	public override void EnableInput(bool enable)
	{
		InGameInputController controller = InGameInputController.Instance;
		if(enable && !_inputsEnabled)
		{
			controller.weaponSimpleLongPressEvents.begin += this.InputBegin;
			controller.weaponSimpleLongPressEvents.finishLoading += this.FinishLoading;
			controller.weaponSimpleLongPressEvents.move += this.InputMove;
			controller.weaponSimpleLongPressEvents.end += this.InputShoot;
			controller.weaponSimpleLongPressEvents.cancel += this.InputCancel;
			_inputsEnabled = true;
		}
		else if(controller != null && !enable && _inputsEnabled)
		{
			// Disabling input mid-load cancels it, so the snowball is not left visible.
			if ( _loading)
			{
				InputCancel();
			}
			controller.weaponSimpleLongPressEvents.begin -= this.InputBegin;
			controller.weaponSimpleLongPressEvents.finishLoading -= this.FinishLoading;
			controller.weaponSimpleLongPressEvents.move -= this.InputMove;
			controller.weaponSimpleLongPressEvents.end -= this.InputShoot;
			controller.weaponSimpleLongPressEvents.cancel -= this.InputCancel;
			_inputsEnabled = false;
		}
	}

	/// <summary>
	/// When a shell is available and no snowball is rolling, it resets the charge state, shows the
	/// snowball at the aim and returns the loading time; otherwise it returns -1 and, during shell
	/// cooldown, raises TryToShootDuringCoolDownEvent.
	/// </summary>
	private float InputBegin()
	{
		if ( _magazine.CanShoot() && !_rolling)
		{
			Vector3 aimPosition = InGameCursor.Instance.PositionOnClosestGround;
			_localHugeSnowballProjectile.gameObject.SetActive(true);
			_localHugeSnowballProjectile.BeginLoading(_loadingTimeRequired);
			_loading = true;
			_level = -1;
			_canShoot = false;
			_cantChargeMore = false;
			_chargingLevel = 0f;
			Move(aimPosition);
			return _loadingTimeRequired;
		}

		if ( _magazine.IsInShellCooldown())
		{
			TryToShootDuringCoolDownEvent();
		}
		return -1f;
	}

	private void InputMove()
	{
		if ( _magazine.CanShoot())
		{
			Move(InGameCursor.Instance.PositionOnClosestGround);
		}
	}

	private void InputCancel()
	{
		_localHugeSnowballProjectile.FinishLoadingBeginCharging(false);
		_localHugeSnowballProjectile.gameObject.SetActive(false);
	}

	private void FinishLoading()
	{
		_canShoot = true;
		_localHugeSnowballProjectile.FinishLoadingBeginCharging(true);
		Move(InGameCursor.Instance.PositionOnClosestGround);
	}

	/// <summary>
	/// Charging always stops, but the roll starts only if finishLoading arrived before release and
	/// a shell could be used.
	/// </summary>
	private void InputShoot()
	{
		_loading = false;
		_localHugeSnowballProjectile.FinishCharging();
		if ( _canShoot && _magazine.UseABullet())
		{
			_rolling = true;
			_localHugeSnowballProjectile.RollOnSlope(HugeSnowballHasDescendedTheSlope, HitHittable);
		}
	}

	/// <summary>
	/// Damage comes from the level reached when the hit happens.
	/// </summary>
	private void HitHittable(Hittable character)
	{
		ValbezoDebug.Log("Using HugeSnwoball level " + _level + ", damage : " + _powerLevels[_level].damage.DamageMax);
		character.Hit(_powerLevels[_level].damage);
	}

	private void HugeSnowballHasDescendedTheSlope()
	{
		_localHugeSnowballProjectile.gameObject.SetActive(false);
		_rolling = false;
	}

	/// <summary>
	/// Only x follows the aim; y and z stay at the fixed loading position.
	/// </summary>
	private void Move(Vector3 aimPosition)
	{
		Vector3 loadingPosition = new Vector3(aimPosition.x, loadingPositionY, loadingPositionZ);
		_localHugeSnowballProjectile.transform.position = loadingPosition;
	}

	public override AbstractWeapon.EWeapon Type
	{
		get
		{
			return AbstractWeapon.EWeapon.E_HUGESNOWBALL;
		}
	}

	/// <summary>
	/// Mathf.Max keeps upgrades from lowering the unlocked level; the old projectile is destroyed
	/// at once and replaced by one from the new level's prefab.
	/// </summary>
	public override void Upgrade(AbstractWeapon.EUpgradeType eUpgrade)
	{
		switch(eUpgrade)
		{
		case AbstractWeapon.EUpgradeType.E_UPGRADE2:
			_levelPossible = Mathf.Max(1, _levelPossible);
			break;
		case AbstractWeapon.EUpgradeType.E_UPGRADE3:
			_levelPossible = Mathf.Max(2, _levelPossible);
			break;
		case AbstractWeapon.EUpgradeType.E_UPGRADE4:
			_levelPossible = Mathf.Max(3, _levelPossible);
			break;
		case AbstractWeapon.EUpgradeType.E_UPGRADE5:
			_levelPossible = Mathf.Max(4, _levelPossible);
			break;
		case AbstractWeapon.EUpgradeType.E_UPGRADE6:
			_levelPossible = Mathf.Max(5, _levelPossible);
			break;
		}

		_magazine.CooldownBetweenTwoShells = _powerLevels[_levelPossible].coolDown;

		if ( _localHugeSnowballProjectile != null)
			DestroyImmediate(_localHugeSnowballProjectile.gameObject);

		_localHugeSnowballProjectile = Instantiate(_powerLevels[_levelPossible].hugeSnowballProjectilePrefab) as HugeSnowballProjectile;
		_localHugeSnowballProjectile.transform.parent = transform;
		_localHugeSnowballProjectile.gameObject.SetActive(false);
	}

	/// <summary>
	/// Resets the unlocked level and cooldown but keeps the current projectile instance.
	/// </summary>
	public override void DownGrade()
	{
		_levelPossible = 0;
		_magazine.CooldownBetweenTwoShells = _powerLevels[_levelPossible].coolDown;
	}
}
