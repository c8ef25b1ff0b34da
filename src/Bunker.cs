/*
 * Models the defended bunker as a Hittable whose hit points choose one of three child objects to
 * show: healthy, damaged or critical. Awake registers it with the in-game scene accessor so
 * Instance can reach it, subscribes to pause, resume, scene exit and crate reward events, and
 * matches the shown object to the current hit points. Each hit, death, resurrection or health
 * reward re-runs MatchStateWithCurrentHp, which swaps the active object and plays a destruction
 * sound on entering the damaged or critical state. GetRandomHitPosition gives attackers a point on
 * a truncated cone around the bunker, and the same cone is drawn as gizmos in the editor.
 */
using UnityEngine;
using System;

public class Bunker : Hittable
{

    [SerializeField]
    private GameObject healthyBunker;

    [SerializeField]
    private GameObject damagedBunker;

    [SerializeField]
    private GameObject criticalBunker;

    /// <summary>
    /// Holds the scene accessor between Awake and OnDestroy; Instance returns null outside that
    /// window.
    /// </summary>
    private static InGameScene.InGameSceneAccessor _accessor = null;
    public static Bunker Instance
    {
        get
        {
            if (_accessor == null) return null;
            return _accessor.InGameSceneInstance.BunkerInstance;
        }
    }

    /// <summary>
    /// Percent thresholds, both inclusive: with 50 and 20, 60% hit points is healthy, 50% is
    /// damaged and 20% is critical.
    /// </summary>
    public int healthyThresholdPercentage = 50;
    public int damagedThresholdPercentage = 20;

    /// <summary>
    /// Index of the shown state object: 0 healthy, 1 damaged, 2 critical. It starts at 0, which
    /// matches Awake hiding only the damaged and critical objects.
    /// </summary>
    private int currentState;

    public Transform __temporaryStartPoint;


    [SerializeField]
    private float _baseHeightHitPosition;

    /// <summary>
    /// Radius of the hit cone's base. Like _topRadiusHitPosition it is not serialized, so the
    /// inspector cannot change either radius.
    /// </summary>
    private float _radiusHitPosition = 13.5f;

    [SerializeField]
    private float _heightHitPosition = 10;
    private float _topRadiusHitPosition = 12;

    [SerializeField]
    private AudioClip destructionClip1;
    [SerializeField]
    private AudioClip destructionClip2;

    // Singleton utilities

    void OnDestroy()
    {
        // The flag skips a second unsubscribe when the scene exit has already run
        // OnStartExitScene.
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
        _accessor.DismissAccessor();
        _accessor = null;
    }

    private bool _registeredOnExitScene;

    void Awake()
    {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.BunkerInstance = this;


        InGameScene.PauseEvent += OnPause;
        InGameScene.ResumeEvent += OnResume;
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;

        Crate.RewardHasBeenEarnedEvent += HealBunker;

        if (damagedBunker != null)
        {
            damagedBunker.SetActive(false);
        }

        if (criticalBunker != null)
        {
            criticalBunker.SetActive(false);
        }

        // Brings the shown object in line with hit points that are already below a threshold at
        // spawn; a change here plays its destruction sound too.
        MatchStateWithCurrentHp();
    }

    /// <summary>
    /// Undoes every subscription made in Awake. It runs from the scene exit event or, if that never
    /// fired, from OnDestroy.
    /// </summary>
    private void OnStartExitScene()
    {
        InGameScene.PauseEvent -= OnPause;
        InGameScene.ResumeEvent -= OnResume;
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        Crate.RewardHasBeenEarnedEvent -= HealBunker;
        _registeredOnExitScene = false;
    }
    public override void SpecificHit(DamageProperties info)
    {
        MatchStateWithCurrentHp();
    }

    public override void SpecificDeath(DamageProperties info)
    {
        MatchStateWithCurrentHp();
    }

    public override void SpecificResurrect()
    {
        MatchStateWithCurrentHp();
    }

    private void MatchStateWithCurrentHp()
    {
        int stateAccordingToHp = GetStateAccordingToCurrentHp();
        // Nothing happens while the state stays the same, so sounds play only on a change. The
        // check works in both directions: healing from critical to damaged also plays
        // destructionClip1.
        if (stateAccordingToHp != currentState)
        {
            if (stateAccordingToHp == 1)
            {
                AudioManager.Instance.PlaySoundAtPos(destructionClip1, this.transform.position);
            }
            if (stateAccordingToHp == 2)
            {
                AudioManager.Instance.PlaySoundAtPos(destructionClip2, this.transform.position);
            }
            // Hides the old object before showing the new one. A missing object is only logged,
            // and currentState still moves on.
            GameObject objectToDesativate = GetStateObjectFromState(currentState);
            if (objectToDesativate)
            {
                objectToDesativate.SetActive(false);
            }
            else
            {
                ValbezoDebug.LogError("A state of the bunker is not defined!!!");
            }

            GameObject objectToActivate = GetStateObjectFromState(stateAccordingToHp);
            if (objectToActivate)
            {
                objectToActivate.SetActive(true);
            }
            else
            {
                ValbezoDebug.LogError("A state of the bunker is not defined!!!");
            }
            currentState = stateAccordingToHp;
        }
    }

    private int GetStateAccordingToCurrentHp()
    {
        // The damaged threshold is tested inside the healthy branch, so any value at or below
        // damagedThresholdPercentage yields 2.
        float currentPercentage = hitPointProperties.hitPoint * 100 / hitPointProperties.maxHitPoint;
        if (currentPercentage <= healthyThresholdPercentage)
        {
            if (currentPercentage <= damagedThresholdPercentage)
            {
                return 2;
            }
            return 1;
        }
        return 0;
    }

    private GameObject GetStateObjectFromState(int state)
    {

        switch (state)
        {
            case 0:
                return healthyBunker;
            case 1:
                return damagedBunker;
            case 2:
                return criticalBunker;
            default:
                ValbezoDebug.LogError("Trying to access a non existing bunker state " + state);
                return null;
        }
    }

    /// <summary>
    /// Crate reward handler: only health rewards count, and the amount goes through Heal before the
    /// shown state is checked again.
    /// </summary>
    private void HealBunker(Crate sender, CratePattern.ERewardType eRewardType, int amount)
    {
        if (eRewardType == CratePattern.ERewardType.REWARD_TYPE_HEALTH)
        {
            Heal(amount);
            MatchStateWithCurrentHp();
        }
    }

    public Vector3 GetStartPoint()
    {
        return __temporaryStartPoint.position;
    }

    /// <summary>
    /// Picks a random point on the hit cone and moves it onto the side facing vFrom. pourcentage
    /// blends height and radius: 0 gives the base at radius 13.5, 1 gives the top at
    /// _heightHitPosition with radius 12, and 0.5 with a height of 10 gives height 5 at radius
    /// 12.75.
    /// </summary>
    public Vector3 GetRandomHitPosition(Vector3 vFrom)
    {
        float theta = UnityEngine.Random.Range(0, 2 * Mathf.PI);


        Vector3 center = this.transform.position + _baseHeightHitPosition * Vector3.up;
        float pourcentage = UnityEngine.Random.Range(0, 1f);
        float heightHitPosition = pourcentage * _heightHitPosition;
        float radiusHitPosition = pourcentage * _topRadiusHitPosition + (1 - pourcentage) * _radiusHitPosition;


        Vector3 vTo = center + new Vector3(radiusHitPosition * Mathf.Cos(theta), heightHitPosition, radiusHitPosition * Mathf.Sin(theta));

        // Solves |CA + t·AB| = r in the horizontal plane only, a quadratic in t along the line
        // from vFrom through vTo; the random height of vTo is kept.
        Vector3 AB = vTo - vFrom;
        Vector3 CA = vFrom - center;

        float A = AB.x * AB.x + AB.z * AB.z;
        float B = 2f * (AB.x * CA.x + AB.z * CA.z);
        float C = CA.x * CA.x + CA.z * CA.z - radiusHitPosition * radiusHitPosition;


        float sqrtContent = B * B - 4 * A * C;

        float sqrtContentCalculated = Mathf.Sqrt(sqrtContent);
        // A is a sum of squares and so never negative, which means the smaller root is taken: the
        // first crossing seen from vFrom. Example with the center at the origin, r 13.5, vFrom
        // (30,0,0) and vTo on the far side at (-13.5,0,0): A 1892.25, B -2610, C 717.75, root
        // 1174.5, t ≈ 0.379, so x becomes 13.5 on the near side.
        sqrtContentCalculated = A >= 0 ? -sqrtContentCalculated : sqrtContentCalculated;
        float t = (-B + sqrtContentCalculated) / (2 * A);

        vTo.x = t * AB.x + vFrom.x;
        vTo.z = t * AB.z + vFrom.z;
        return vTo;
    }

    /// <summary>
    /// Draws the hit cone of the selected bunker: base and top circles plus four side lines, from
    /// the same fields GetRandomHitPosition uses.
    /// </summary>
    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Vector3 center = this.transform.position + new Vector3(0, _baseHeightHitPosition, 0);
        DrawCircle(center, _radiusHitPosition);
        DrawCircle(center + new Vector3(0, _heightHitPosition, 0), _topRadiusHitPosition);

        Vector3 v1, v2;
        v1 = center + new Vector3(_radiusHitPosition, 0, 0);
        v2 = center + new Vector3(_topRadiusHitPosition, _heightHitPosition, 0);
        Gizmos.DrawLine(v1, v2);
        v1 = center + new Vector3(-_radiusHitPosition, 0, 0);
        v2 = center + new Vector3(-_topRadiusHitPosition, _heightHitPosition, 0);
        Gizmos.DrawLine(v1, v2);

        v1 = center + new Vector3(0, 0, _radiusHitPosition);
        v2 = center + new Vector3(0, _heightHitPosition, _topRadiusHitPosition);
        Gizmos.DrawLine(v1, v2);
        v1 = center + new Vector3(0, 0, -_radiusHitPosition);
        v2 = center + new Vector3(0, _heightHitPosition, -_topRadiusHitPosition);
        Gizmos.DrawLine(v1, v2);
    }

    private void DrawCircle(Vector3 center, float radius)
    {
        Vector3 lastPosition = center + new Vector3(radius, 0, 0);

        // Uses 32 segments. The closing line after the loop joins the last point back to the
        // start, whatever the float steps add up to.
        float tetaStep = 2 * Mathf.PI / 32f;

        for (float teta = tetaStep; teta < 2 * Mathf.PI; teta += tetaStep)
        {
            Vector3 newPosition = center + new Vector3(radius * Mathf.Cos(teta), 0, radius * Mathf.Sin(teta));
            Gizmos.DrawLine(lastPosition, newPosition);
            lastPosition = newPosition;
        }
        Gizmos.DrawLine(lastPosition, center + new Vector3(radius, 0, 0));
    }

    public void PlayFireFX()
    {
    }

    public void OnPause()
    {
        // includeInactive is false, so particle systems under hidden state objects are skipped,
        // and one shown later during a pause is not slowed.
        foreach (ParticleSystem particleSystem in this.gameObject.GetComponentsInChildren(typeof(ParticleSystem), false))
        {
            particleSystem.playbackSpeed = 0;
        }
    }

    public void OnResume()
    {
        foreach (ParticleSystem particleSystem in this.gameObject.GetComponentsInChildren(typeof(ParticleSystem), false))
        {
            particleSystem.playbackSpeed = 1;
        }
    }
}
