/*
 * A magazine that regains shells one at a time on a repeating reload timer and enforces a pause
 * between shots. Each shot removes a shell and starts both the shell cooldown and the reload loop.
 * Each time the loop ends, Tick adds one shell, and reaching the maximum stops it. Update drives
 * both timers while the game is not paused and reports the shell cooldown progress.
 */
using UnityEngine;

[System.Serializable]
public class SimpleMagazineController : AbstractMagazine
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

    /// <summary>
    /// The time between two consecutive shoot
    /// </summary>
    [SerializeField]
    private float cooldownBetweenTwoShells = 0.2f;


    /// <summary>
    /// track if the magazine subscribed to InGame scene exit (do it only when magazine are actually activated)
    /// </summary>
    bool _registeredOnExitScene = false;

    /// <summary>
    /// shellCooldown blocks shooting between shots; magazineReloadCooldown repeats with a period of
    /// reloadTime and raises Tick each cycle.
    /// </summary>
    GameplayTimer shellCooldown = new GameplayTimer();
    GameplayLoopTimer magazineReloadCooldown = new GameplayLoopTimer();


    void OnDestroy()
    {
        if (_registeredOnExitScene)
        {
            Destroy();
        }
    }

    /// <summary>
    /// Unlike ReloadTime, this setter also applies the value to the shell timer straight away.
    /// </summary>
    public float CooldownBetweenTwoShells { get { return cooldownBetweenTwoShells; } set { shellCooldown.TimerDuration = value; cooldownBetweenTwoShells = value; } }


    // Update reload time and reinitialise timer
    public void ResetForUpgrade()
    {
        // Applies a changed reloadTime to the timer while keeping the cycle's progress ratio.
        // Example: a ratio of 0.5 with reloadTime raised to 3 gives timerTime 1.5 and duration 3.
        float ratio = magazineReloadCooldown.timerRatio;
        magazineReloadCooldown.timerTime = ratio * reloadTime;
        magazineReloadCooldown.TimerDuration = reloadTime;
    }


    public void ResetShellForUpgrade()
    {
        // Same as ResetForUpgrade, but for the shell cooldown and cooldownBetweenTwoShells.
        float ratio = shellCooldown.timerRatio;
        shellCooldown.timerTime = ratio * cooldownBetweenTwoShells;
        shellCooldown.TimerDuration = cooldownBetweenTwoShells;
    }
    public void Start()
    {
        magazineReloadCooldown.TimerDuration = reloadTime;
        magazineReloadCooldown.Init();

        magazineReloadCooldown.timerEndedEvent += Tick;
        shellCooldown.TimerDuration = cooldownBetweenTwoShells;
        shellCooldown.Init();

        magazineProperties.Reload();

        InGameScene.StartExitInGameSceneEvent += Destroy;

        _registeredOnExitScene = true;
    }

    public void Destroy()
    {
        InGameScene.StartExitInGameSceneEvent -= Destroy;
        _registeredOnExitScene = false;
    }

    public void Tick() {
        magazineProperties.currentNbShells++;

        // The equality test holds because shells are only added here, one at a time, and Reload
        // refuses to start on a full magazine.
        if (magazineProperties.currentNbShells == magazineProperties.maxShells)
        {
            //stop reloading !
            magazineReloadCooldown.Stop();
        }

    }

    public void Update()
    {
        if (InGameScene.Paused)
        {
            return;
        }
        shellCooldown.Update();
        magazineReloadCooldown.Update();
        
        // Listeners get a value on every unpaused frame, 0 whenever no shell cooldown is running.
        if (shellCooldown.inTimer) CooldownProgressEvent(shellCooldown.timerRatio);
        else CooldownProgressEvent(0);
    }

    /// <summary>
    /// Advances only the shell cooldown, so the reload loop stays frozen at its current point.
    /// </summary>
    public void UpdateShellCooldownOnly()
    {
        if (InGameScene.Paused)
        {
            return;
        }
        shellCooldown.Update();
    }

    private void StartShellCooldown()
    {
        shellCooldown.StartTimer();
    }

    private void StartMagazineCooldown()
    {
        magazineReloadCooldown.StartTimer();
    }

    public bool UseABullet()
    {
        // CanShoot already covers an empty magazine, so the Empty test below returns false in the
        // same cases.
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
        // Each shot calls StartTimer on the reload loop as well as on the shell cooldown.
        magazineReloadCooldown.StartTimer();

        StartShellCooldown();

        return true;
    }

    public void Reload()
    {
        // A full magazine has nothing to reload; a started loop would add shells past the maximum.
        if (!CanShoot() || magazineProperties.currentNbShells >= magazineProperties.maxShells)
        {
            return;
        }
        StartMagazineCooldown();
    }

    public bool CanShoot()
    {       
        return !shellCooldown.inTimer && !magazineProperties.Empty; 
    }

    public bool IsInMagazineCooldown()
    {
        return magazineReloadCooldown.inTimer;
    }
    public bool IsInShellCooldown()
    {
        return shellCooldown.inTimer;
    }
}
