/*
 * A magazine that refills all its shells at once after a single timed reload whose length scales
 * with the number of missing shells. UseABullet can start the reload automatically when the last
 * shell is fired. While the reload runs, CanShoot is false and Update reports progress until
 * endMagazineCooldown refills the magazine.
 */
using UnityEngine;

[System.Serializable]
public class TimeMagazineController : AbstractMagazine
{
    /// <summary>
    /// The reload time in seconds: time between two consecutive reload
    /// </summary>
    [SerializeField]
    private float reloadTime = 2.0f;
    public float ReloadTime
    {
        get
        {
            return reloadTime;
        }
        set
        {
            reloadTime = value;
        }
    }

    GameplayTimer magazineReloadCooldown = new GameplayTimer();

    private float _localTimer;
    
    [SerializeField]
    private bool autoReload = true;
    
    public void Start()
    {
        magazineReloadCooldown.Init();
        magazineProperties.Reload();

        InGameScene.StartExitInGameSceneEvent += Destroy;
    }

    public void Destroy()
    {
        InGameScene.StartExitInGameSceneEvent -= Destroy;
    }

    public void Update()
    {
        if (InGameScene.Paused)
        {
            return;
        }
        magazineReloadCooldown.Update();
        if(magazineReloadCooldown.inTimer)
        {
            // Progress starts at the fraction already loaded and climbs to 1 as timerRatio goes
            // from 0 to 1. Example: _localTimer 1.2 with reloadTime 2 gives 0.6 and 0.4, so
            // progress runs from 0.4 to 1.0.
            float weightAlreadyReloaded = _localTimer / reloadTime;
            float weightCurrentlyReloaded = 1f - weightAlreadyReloaded;
            float progress = weightCurrentlyReloaded + weightAlreadyReloaded * magazineReloadCooldown.timerRatio;
            CooldownProgressEvent(progress);
        }
    }
    

    protected void StartMagazineCooldown()
    {
        float missingShells = (magazineProperties.maxShells - magazineProperties.currentNbShells);
        // The duration is the missing share of a full reload. Example: 10 max shells with 4 loaded
        // and reloadTime 2 gives 6 × 2 / 10 = 1.2 seconds.
        _localTimer = (missingShells * reloadTime) / magazineProperties.maxShells;

        magazineReloadCooldown.TimerDuration = _localTimer;
        magazineReloadCooldown.Init();
        magazineReloadCooldown.StartTimer();
        // The handler is removed before it is added, so it runs once when the timer ends however
        // many reloads came before.
        magazineReloadCooldown.timerEndedEvent -= endMagazineCooldown;
        magazineReloadCooldown.timerEndedEvent += endMagazineCooldown;
    }
    private void endMagazineCooldown()
    {
        // Reports completion before refilling, since Update stops sending progress once the timer
        // is no longer running.
        CooldownProgressEvent(1f);
        magazineProperties.Reload();
    }

    public bool UseABullet()
    {
        if (!CanShoot())
        {
            return false;
        }
        if (magazineProperties.Empty)
        {
            return false;
        }

        magazineProperties.currentNbShells--;


        BulletHasBeenUsedEvent();
        // With autoReload on, firing the last shell starts the reload at once.
        if (magazineProperties.Empty && autoReload)
        {
            Reload();
        }

        return true;
    }

    public void Reload()
    {
        if (!CanShoot())
        {
            return;
        }
        StartMagazineCooldown();
    }

    public bool CanShoot()
    {
        // Only a running reload blocks shooting; an empty magazine is rejected by UseABullet
        // instead.
        return !magazineReloadCooldown.inTimer; 
    }

    public bool Reloading()
    {
        return magazineReloadCooldown.inTimer;
    }
}
