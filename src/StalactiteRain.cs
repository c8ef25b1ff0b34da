/*
 * Turns a quick, steep swipe into a rain of stalactite projectiles. The input controller's begin
 * event records where and when a swipe starts, and its end event calls Shoot, which checks the
 * swipe's length, steepness and duration and asks the magazine whether a shot is allowed. An
 * accepted swipe uses one magazine shell and fires the first spike at once. Update fires the rest
 * each time the between-spike timer runs out, until the level's count is reached. Each spike falls
 * from just above the view to a random ground point; on impact it hits its target or spawns a
 * ground effect, then a pooled trigger damages the nearest hittables around it. All tuning comes
 * from the PowerLevelInfo entry chosen by _level, which Upgrade and DownGrade change.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class StalactiteRain : AbstractWeapon
{
    /// <summary>
    /// Tuning for one power level; _powerLevels holds one entry per level, and every method reads
    /// the entry selected by _level.
    /// </summary>
    [Serializable]
    private class PowerLevelInfo
    {
        public DamageProperties damage = new DamageProperties();
        /// <summary>
        /// Spikes per rain; a rain ends only after this many have launched and every one of them
        /// has ended.
        /// </summary>
        public int nbStalactite = 5;
        public float powerDuration = 5.0f;
        /// <summary>
        /// Copied into the magazine's cooldown between shells, so it has to be applied again
        /// whenever the level changes.
        /// </summary>
        public float coolDown = 1.0f;
    }

    [SerializeField] protected SimpleMagazineController _magazine = new SimpleMagazineController();
    [SerializeField] private float _bulletSpeed = 300.0f;
    [SerializeField] private float _explosionDetectionRadius = 1.0f;
    /// <summary>
    /// Upper limit on how many hittables one explosion damages, taken nearest first.
    /// </summary>
    [SerializeField] private int _nbHittableInArea = 1;

    /// <summary>
    /// Bounds of the random ground point a spike aims at, on x and on z.
    /// </summary>
    private float xMin = -32.0f;
    private float xMax = 32.0f;
    private float zMin = -48.0f;
    private float zMax;

    /// <summary>
    /// Spikes in flight: raised in ActuallyShoot and lowered when a projectile's end callback runs
    /// BulletHasEnded.
    /// </summary>
    private int _nbActiveBullets;
    /// <summary>
    /// Spikes fired in the current rain; compared with nbStalactite to decide whether more must
    /// fall.
    /// </summary>
    private int _nbBulletsHaveBeenLaunch;
    /// <summary>
    /// True from an accepted swipe until the rain ends; while it is true, Shoot starts no new rain.
    /// </summary>
    private bool launching;
    /// <summary>
    /// Tracks whether the swipe handlers are subscribed, so EnableInput never adds or removes them
    /// twice.
    /// </summary>
    private bool _inputsEnabled;

    [SerializeField] private PowerLevelInfo[] _powerLevels = new PowerLevelInfo[6];

    /// <summary>
    /// One pool per level for projectiles and for ground effects; a pool is started only once its
    /// level has been selected.
    /// </summary>
    [SerializeField] protected Pool[] _bulletPool = new Pool[6];
    [SerializeField] private Pool _shotFxPool = new Pool();
    [SerializeField] private Pool[] _groundHitPool = new Pool[6];
    [SerializeField] private Pool _explosionDetectionPool = new Pool();

    private int _level;
    /// <summary>
    /// Spacing between spikes within one rain, set to powerDuration divided by nbStalactite.
    /// </summary>
    private GameplayTimer _timerBetweenBullet = new GameplayTimer();



    private Vector2 _screenPositionOnBegan = new Vector2(0,0);
    private Vector2 _screenPositionOnEnd = new Vector2(0, 0);
    [SerializeField] private float _ratioGapAuthorisedOnX = 2.0f;
    [SerializeField] private float _minimalLengthOnSlide = 30.0f;
    [SerializeField] private float _durationMaxAuthorisedForSlide = 1.0f;
    /// <summary>
    /// Seconds of unpaused play since the swipe began; reset in BeginEvent and increased in Update.
    /// </summary>
    private float _durationSlide;
    /// <summary>
    /// Set while OnStartExitScene is subscribed, so cleanup on destruction runs only if the exit
    /// event has not already run it.
    /// </summary>
    private bool _stalactiteRegisteredOnExitScene;

    public override AbstractMagazine Magazine { get { return _magazine; } }

    protected override void ExtraOnDestroy()
    {
        // Runs the exit cleanup if the scene exit event never did, so the static event keeps no
        // handler for a destroyed weapon.
        if (_stalactiteRegisteredOnExitScene)
        {
            OnStartExitScene();
        }
    }

    private void InitBullet(GameObject go)
    {
        // Setup for each new projectile in the pool: apply the configured speed, then leave it
        // inactive until it is taken.
        go.GetComponent<SimpleProjectile>().Speed = _bulletSpeed;
        Pool.DeactivateBasicFunction(go);
    }

    private void InitExplosion(GameObject go)
    {
        // The detection sphere's radius sets the size of the explosion area.
        go.GetComponent<SphereCollider>().radius = _explosionDetectionRadius;
        Pool.DeactivateBasicFunction(go);
    }

    private void Start()
    {   
        // Only the current level's pools are started here; Upgrade and DownGrade start the others
        // when their level is chosen.
        _bulletPool[_level].Start(gameObject, InitBullet, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _groundHitPool[_level].Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _shotFxPool.Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);

        _magazine.Start();
        _magazine.CooldownBetweenTwoShells = _powerLevels[_level].coolDown;

        // Example: 5 seconds spread over 5 spikes makes the timer 1 second.
        _timerBetweenBullet.TimerDuration = _powerLevels[_level].powerDuration/_powerLevels[_level].nbStalactite;
        _timerBetweenBullet.Init();

        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _stalactiteRegisteredOnExitScene = true;

        // The explosion pool is shared by every level, so it is started once.
        _explosionDetectionPool.Start(gameObject, InitExplosion, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
    }

    private void Update()
    {
        if (InGameScene.Paused)
        {
            return;
        }
        // The magazine, the timer and the swipe clock advance only while unpaused, so a pause
        // freezes all three.
        _magazine.Update();
        _timerBetweenBullet.Update();
        _durationSlide += Time.deltaTime;
        // The next spike falls once the timer has run out, but only during an accepted rain and
        // only while spikes remain; the first spike comes from Shoot itself.
        if(_timerBetweenBullet.inTimer == false && launching && CurrentlyRaining())
        {
            ShootOneBullet();
        }

        // The rain ends only once every spike has launched and every projectile has ended. Until
        // then launching stays true and a new swipe is refused.
        if(_nbActiveBullets == 0 && !CurrentlyRaining())
        {
            launching = false;
        }
    }

    private bool CurrentlyRaining()
    {
        // Example: with 5 spikes this stays true after 4 launches and turns false after the fifth.
        // A spike that found its pool empty was not counted, so it is tried again at the next
        // timer end.
        return _nbBulletsHaveBeenLaunch < _powerLevels[_level].nbStalactite;
    }

    private void OnStartExitScene()
    {
        // Undoes the setup from Start: the magazine is destroyed, the swipe handlers are removed
        // and the static exit event is left.
        _magazine.Destroy();
        EnableInput(false);
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _stalactiteRegisteredOnExitScene = false;
    }
    
    private bool BeginEvent()
    {
        // Stores where the swipe started and restarts the clock that TimeForSlideNotTooLong
        // checks.
        _screenPositionOnBegan = InGameCursor.Instance.ScreenSpacePosition;
        _durationSlide = 0.0f;
        return true;
    }

    public override void EnableInput(bool enable)
    {
        InGameInputController inputController = InGameInputController.Instance;
        if (enable && !_inputsEnabled)
        {
            // Swipe start goes to BeginEvent and swipe end goes to Shoot.
            inputController.cameraEvents.begin += BeginEvent;
            inputController.cameraEvents.end += Shoot;
            _inputsEnabled = true;
        }
        else if (inputController != null && !enable && _inputsEnabled)
        {
            inputController.cameraEvents.begin -= BeginEvent;
            inputController.cameraEvents.end -= Shoot;
            _inputsEnabled = false;
        }
    }

    public override AbstractWeapon.EWeapon Type
    {
        get
        {
            return EWeapon.E_STALACTITE;
        }
    }

    /// <summary>
    /// Maps upgrades 2 to 6 onto levels 1 to 5; any other value keeps the current level, but the
    /// settings below are still applied again.
    /// </summary>
    public override void Upgrade(EUpgradeType eUpgrade)
    {
        switch (eUpgrade)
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

        // The new level's cooldown and spike spacing apply to later rains, and its pools are
        // started so ActuallyShoot and GroundFXHandling can draw from them.
        _magazine.CooldownBetweenTwoShells = _powerLevels[_level].coolDown;
        _timerBetweenBullet.TimerDuration = _powerLevels[_level].powerDuration/_powerLevels[_level].nbStalactite;
        _bulletPool[_level].Start(gameObject, InitBullet, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        _groundHitPool[_level].Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
    }

    public override void DownGrade()
    {
        // Goes back to level 0, starting its pools only if they are not already running.
        _level = 0;
        _magazine.CooldownBetweenTwoShells = _powerLevels[_level].coolDown;
        _timerBetweenBullet.TimerDuration = _powerLevels[_level].powerDuration/_powerLevels[_level].nbStalactite;

        if (!_bulletPool[_level].Started)
        {
            _bulletPool[_level].Start(gameObject, InitBullet, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        }

        if (!_groundHitPool[_level].Started)
        {
            _groundHitPool[_level].Start(gameObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, Pool.DeactivateBasicFunction);
        }
    }

    private void Explosion(Vector3 position)
    {
        // If the pool has no free detector, the impact does no area damage.
        GameObject explosionDetectionGameObject = _explosionDetectionPool.GetInstance();
        if (explosionDetectionGameObject != null)
        {
            TriggersAreaDetection explosionDetection = explosionDetectionGameObject.GetComponent<TriggersAreaDetection>();
            explosionDetection.transform.position = position;
            // Results arrive later in ExplosionDetectionDone, which also returns the detector to
            // the pool.
            explosionDetection.StartTrigger(ExplosionDetectionDone, true);
        }
    }

    private void ExplosionDetectionDone(TriggersAreaDetection sender)
    {
        List<Hittable> hittableInRadius = sender.Detect();
        sender.StopTrigger();
        // Sorts nearest first by squared distance from the explosion centre, which gives the same
        // order as true distance without a square root.
        hittableInRadius.Sort(delegate(Hittable x, Hittable y)
        {
            float xSqrMagnitude = (x.transform.position - sender.transform.position).sqrMagnitude;
            return xSqrMagnitude.CompareTo(((y.transform.position - sender.transform.position).sqrMagnitude));
        });
        int sizeToDamage = hittableInRadius.Count;
        // Example: hittables at 0.5, 0.2 and 0.9 units with the default limit of 1 means only the
        // one at 0.2 is hit; an empty list hits nothing.
        for (int i = 0; i < sizeToDamage && i < _nbHittableInArea; ++i)
        {
            hittableInRadius[i].Hit(_powerLevels[_level].damage);
        }

        _explosionDetectionPool.DisposeInstance(sender.gameObject);
    }

    private Vector3 ChangePositionAtSky(Vector3 end)
    {
        // Keeps the ground point's horizontal viewport position and its depth but moves it to
        // viewport height 1.1, just above the top edge, so each spike enters from off screen
        // straight above its target.
        Vector3 endInViewport = CameraController.Instance.camera.WorldToViewportPoint(end);
        endInViewport.y = 1.1f;
        return CameraController.Instance.camera.ViewportToWorldPoint(endInViewport);
    }

    private bool CheckSlideVertical()
    {
        _screenPositionOnEnd = InGameCursor.Instance.ScreenSpacePosition;
        float gapOnY = _screenPositionOnBegan.y - _screenPositionOnEnd.y;
        // The start y must exceed the end y by more than _minimalLengthOnSlide. With the default
        // of 30, a start at 200 and an end at 140 passes.
        if (gapOnY > _minimalLengthOnSlide)
        {
            float gapOnX = Math.Abs(_screenPositionOnBegan.x - _screenPositionOnEnd.x);
            // A perfectly vertical swipe (gapOnX of 0) has an infinite ratio and passes. Example:
            // gapOnY 60 over gapOnX 20 gives 3, which passes the default ratio of 2.
            float ratio = float.PositiveInfinity;
            if (gapOnX != 0)
            {
                ratio = gapOnY / gapOnX;
            }
            if(ratio >= _ratioGapAuthorisedOnX)
            {
                return true;
            }
        }
        return false;
    }

    private bool TimeForSlideNotTooLong()
    {
        // Example: with the default limit of 1 second, a swipe lasting 1.2 seconds of unpaused
        // play is refused.
        return _durationSlide <= _durationMaxAuthorisedForSlide;
    }

    public void Shoot()
    {
        // A valid swipe made during the magazine's shell cooldown is passed to
        // TryToShootDuringCoolDownEvent.
        if (_magazine.IsInShellCooldown() && CheckSlideVertical() && TimeForSlideNotTooLong())
        {
            TryToShootDuringCoolDownEvent();
        }

        // Both swipe checks read the cursor again, so the swipe is judged by the cursor position
        // when the end event fires.
        if (launching == false && CheckSlideVertical() && TimeForSlideNotTooLong() && _magazine.CanShoot())
        {
            // One shell pays for the whole rain. The counters reset before the first spike, so
            // CurrentlyRaining and the end check in Update start from zero.
            _magazine.UseABullet();
            launching = true;
            _nbActiveBullets = 0;
            _nbBulletsHaveBeenLaunch = 0;
            ShootOneBullet();
        }
    }

    private void ShootOneBullet()
    {
        // The timer starts before the shot, so Update waits a full interval for the next spike
        // even if this one fails to launch.
        _timerBetweenBullet.StartTimer();
        float z = UnityEngine.Random.Range(zMin, zMax);
        // The target lies on the sloped plane y = -z + 6; for example, z of -10 gives a point at
        // height 16.
        Vector3 end    = new Vector3(UnityEngine.Random.Range(xMin, xMax), -z + 6.0f, z);
        Vector3 start = ChangePositionAtSky(end);
        ActuallyShoot(start, end);
    }

    private void ActuallyShoot(Vector3 start, Vector3 end)
    {
        // The shot effect is taken first; if no projectile is free, the effect goes straight back
        // to its pool.
        GameObject  shotFxGameObject = _shotFxPool.GetInstance();
        // Kept in a local so the end callback returns the projectile to the pool it came from,
        // even if _level changes while it flies.
        Pool bulletPool = _bulletPool[_level];
        GameObject  bulletGameObject = bulletPool.GetInstance();

        if (bulletGameObject != null)
        {
            if (shotFxGameObject != null)
            {
                shotFxGameObject.transform.position = start;
                shotFxGameObject.GetComponent<SimpleFx>().StartFx((fx) => 
                {
                    _shotFxPool.DisposeInstance(fx);
                });
            }

            SimpleProjectile projectile = bulletGameObject.GetComponent<SimpleProjectile>();
            projectile.SetSource(start);
            projectile.SetTarget(end);
            // Counted only once a projectile has actually been obtained.
            _nbActiveBullets++;
            _nbBulletsHaveBeenLaunch++;

            StalactiteElement[] stalactites = projectile.GetComponents<StalactiteElement>();
            foreach (StalactiteElement element in stalactites)
            {
                // Turns the stalactite parts on for the flight; BulletHasHit turns them off on
                // impact.
                element.SetStalactitState(true);
            }
            projectile.transform.position = start;
            // The first callback runs when the projectile ends and frees its pool slot; the second
            // runs on impact.
            projectile.StartFx((projectileGo  ) =>
            {
                bulletPool.DisposeInstance(projectileGo);
                BulletHasEnded();
            }, (projectileGo ) =>
            {
                BulletHasHit(projectileGo);
            }
            );
        }
        else if (shotFxGameObject != null)
        {
            _shotFxPool.DisposeInstance(shotFxGameObject);
        }
    }

    protected void BulletHasHit(GameObject sender)
    {
        StalactiteElement[] stalactites = sender.GetComponents<StalactiteElement>();
        foreach (StalactiteElement element in stalactites)
        {
            element.SetStalactitState(false);
        }
        
        // A projectile with a target damages that target directly; without one it landed on the
        // ground and only a ground effect plays. The area explosion follows in both cases.
        Transform target = sender.GetComponent<SimpleProjectile>().TransformTarget;
        if (target != null)
        {
            target.GetComponent<Hittable>().Hit(_powerLevels[_level].damage);
        }
        else
        {
            GroundFXHandling(sender.transform.position);
        }

        Explosion(sender.transform.position);
    }

    private void BulletHasEnded()
    {
        // When this reaches zero after the last spike has launched, Update ends the rain.
        _nbActiveBullets--;
    }

    private void GroundFXHandling(Vector3 position)
    {
        Pool groundHitPool = _groundHitPool[_level];
        GameObject groundHitFxGameObject = groundHitPool.GetInstance();
        if (groundHitFxGameObject != null)
        {
            SimpleFx simpleFx = groundHitFxGameObject.GetComponent<SimpleFx>();
            simpleFx.transform.position = position;
            // Tilts the ground effect 45 degrees about x.
            simpleFx.transform.rotation = Quaternion.Euler(45.0f, 0.0f, 0.0f);
            simpleFx.StartFx((_fx) =>
            {
                // The instance goes back to the pool it came from, even after an upgrade.
                groundHitPool.DisposeInstance( _fx );
            });
        }
    }
}
