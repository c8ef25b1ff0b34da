/*
 * A destructible barrel that, on death, hides its model and plays an explosion that damages
 * everything in a sphere. It then leaves a napalm area that damages targets in its radius at each
 * tick until its duration ends, and finally destroys itself. Death starts the explosion trigger,
 * and the end of the explosion effect starts the napalm timers and effect. The duration timer
 * stops the ticks and the napalm effect, and the end of the napalm effect destroys the object. A
 * single detector instance serves both phases by changing its radius.
 */
using UnityEngine;

public class ExplosiveBarrel : Hittable
{
    [SerializeField]
    private GameObject _barrel;

    [SerializeField]
    private GameObject _explosionPrefab;
    private SimpleFx _localExplosion;

    [SerializeField]
    private GameObject _napalmPrefab;
    private SimpleFx _localNapalm;

    [SerializeField]
    private GameObject _areaDetectionPrefab;
    private TriggersAreaDetection _localDetector;

    [SerializeField]
    private DamageProperties _explosionDamage = new DamageProperties();
    [SerializeField]
    private float _explosionRadius = 10f;

    [SerializeField]
    private DamageProperties _napalmDamage = new DamageProperties();
    [SerializeField]
    private float _napalmRadius = 10f;
    [SerializeField]
    private float _napalmDuration = 10f;
    [SerializeField]
    private float _napalmTickInterval = 0.5f;

    GameplayTimer _napalmDurationTimer = new GameplayTimer();
    GameplayLoopTimer _napalmTickloopTimer = new GameplayLoopTimer();

    /// <summary>
    /// The effects and the detector are created as children at the barrel's position; the effects
    /// stay hidden and both timers stay stopped until death.
    /// </summary>
    void Awake()
    {
        // Explosion
        _localExplosion = ((GameObject)GameObject.Instantiate(_explosionPrefab)).GetComponent<SimpleFx>();
        _localExplosion.transform.parent = this.transform;
        _localExplosion.transform.position = transform.position;
        _localExplosion.fXEndEvent += ExplosionFxHasEnded;
        _localExplosion.gameObject.SetActive(false);

        // Detection component
        _localDetector = ((GameObject)GameObject.Instantiate(_areaDetectionPrefab)).GetComponent<TriggersAreaDetection>();
        _localDetector.transform.parent = this.transform;
        _localDetector.transform.position = transform.position;

        // Napalm explo
        _localNapalm = ((GameObject)GameObject.Instantiate(_napalmPrefab)).GetComponent<SimpleFx>();
        _localNapalm.transform.parent = this.transform;
        _localNapalm.transform.position = transform.position;
        _localNapalm.fXEndEvent += NapalmFxHasEnded;
        _localNapalm.gameObject.SetActive(false);

        // Napalm details
        _napalmTickloopTimer.TimerDuration = _napalmTickInterval;
        _napalmTickloopTimer.timerEndedEvent += NapalmTick;
        _napalmTickloopTimer.Stop();
        _napalmDurationTimer.TimerDuration = _napalmDuration;
        _napalmDurationTimer.timerEndedEvent += NapalmEnd;
        _napalmDurationTimer.Stop();
    }

    void Update()
    {
        // The timers pause with the game, which also delays the napalm phase and the destruction.
        if (InGameScene.Paused)
            return;

        _napalmDurationTimer.Update();
        _napalmTickloopTimer.Update();
    }

    /// <summary>
    /// Ordinary hits have no extra effect here; everything happens on death.
    /// </summary>
    public override void SpecificHit(DamageProperties damage)
    { 
    }

    public override void SpecificDeath(DamageProperties damage)
    {
        _barrel.SetActive(false);
        _localExplosion.gameObject.SetActive(true);
        _localExplosion.StartFx();

        // The detector is raised 3 units above the barrel and keeps that position for the napalm
        // ticks.
        _localDetector.transform.position = transform.position + Vector3.up * 3;
        _localDetector.GetComponent<SphereCollider>().radius = _explosionRadius;
        _localDetector.StartTrigger(ExplosionDetectionDone);
    }

    private void ExplosionDetectionDone(TriggersAreaDetection sender)
    {
        foreach (Hittable hittable in _localDetector.Detect())
            hittable.Hit(_explosionDamage);

        // Switched to the napalm radius here, so every later tick uses it.
        _localDetector.GetComponent<SphereCollider>().radius = _napalmRadius;
        _localDetector.StopTrigger();
    }

    private void ExplosionFxHasEnded(GameObject localExplosionSender)
    {
        _localExplosion.gameObject.SetActive(false);
        
        _napalmDurationTimer.StartTimer();
        _napalmTickloopTimer.StartTimer();

        _localNapalm.gameObject.SetActive(true);
        _localNapalm.StartFx();
    }

    private void NapalmTick()
    {
        _localDetector.StartTrigger(NapalmDetectionDone);
    }

    private void NapalmDetectionDone(TriggersAreaDetection sender)
    {
        foreach (Hittable hittable in _localDetector.Detect())
            hittable.Hit(_napalmDamage);

        _localDetector.StopTrigger();
    }

    private void NapalmEnd()
    {
        // Only the ticks stop here; the object is destroyed when the napalm effect reports its
        // end.
        _localNapalm.StopFx();

        _napalmTickloopTimer.Stop();
    }

    private void NapalmFxHasEnded(GameObject napalmFx)
    {
        GameObject.Destroy(gameObject);
    }
}
