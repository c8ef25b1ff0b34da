/*
 * Holds a character's serialized firing settings and turns its comma-separated animation name
 * strings into lists that the name getters pick from at random. Init must run first: it stores the
 * character, fills the fire and stand lists, moves bracket-tagged hit entries into a per-ammo-type
 * dictionary, then picks a starting idle name. The CurrentAnimationName setter changes the
 * character's Animation only while that character is shooting.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Valbezo;
using UnityEngine;
using System.Linq;
using Valbezo.ValbezoCore;
using Plugins.Valbezo_Unity.EmbeddedTesting_T2T.Scripts.Runtime;
using UnityEngine.Serialization;

/// <summary>
/// Firing settings for a character: damage, cooldown, fire effect, shooting spots, and the fire,
/// idle and hit animations.
/// </summary>
[Serializable]
public class ShootProperties
{
    #region inspector Fields

    [SerializeField]
    private DamageProperties _damage = new DamageProperties();

    [SerializeField]
    private float _shootCooldown = 5f;

    [SerializeField]
    private GameObject _fireFxPrefab;

    [SerializeField]
    private Vector3 _fireFxOffset = Vector3.zero;
    [SerializeField]
    private float _timeOffsetSinceAnimationStart = 0;


    [HideInInspector]
    public int shootSpot = -1;

    [HideInInspector]
    public int noStopShootSpot = -1;

    [HideInInspector]
    public NoStopShootZone noStopShootZone;
    public DestinationZone shootZoneDestination;

    /// <summary>
    /// Split only on commas with no trimming, so "Fire01, Fire02" keeps a leading space in the
    /// second name.
    /// </summary>
    [SerializeField]
    private string _fireAnimationNames = "Fire01,Fire02";
    [SerializeField]
    private string _standAnimationNames = "Idle01";
    /// <summary>
    /// An entry such as "[E_INCENDIARY]Resist_Fire" becomes the incendiary hit clip, while untagged
    /// entries like Resist_Bullet02 stay in the random pool.
    /// </summary>
    [SerializeField]
    private string _hitAnimationNames = "Resist_Bullet02";

    #endregion

    #region Properties

    public DamageProperties DamageProperties
    {
        get { return _damage; }
    }

    public float ShootCooldown
    {
        get { return _shootCooldown; }
    }

    public GameObject FireFxPrefab
    {
        get { return _fireFxPrefab; }
    }

    public Vector3 FireFxOffset
    {
        get { return _fireFxOffset; }
    }

    public float TimeOffsetSinceAnimationStart
    {
        get { return _timeOffsetSinceAnimationStart; }
    }

    public string FireAnimationName
    {
        // Throws when the list is empty, so Init must run before this is used.
        get { return _fireAnimationNamesList[UnityEngine.Random.Range(0, _fireAnimationNamesList.Count)]; }
    }

    public string StandAnimationName
    {
        // Random.Range with ints excludes the upper bound, so every listed name can be picked.
        get { return _standAnimationNamesList[UnityEngine.Random.Range(0, _standAnimationNamesList.Count)]; }
    }

    /// <summary>
    /// The tagged clip for this ammo type wins; otherwise a random untagged name is used, which
    /// needs at least one untagged entry.
    /// </summary>
    public string HitAnimationName(AmmoType eAmmoType)
    {
        if( _hitAnimationNamesDictionary.ContainsKey(eAmmoType) )
            return _hitAnimationNamesDictionary[eAmmoType];

        return _hitAnimationNamesList[UnityEngine.Random.Range(0, _hitAnimationNamesList.Count)];
    }

    private void InitHitAnimation()
    {
        _hitAnimationNamesList.AddRange(_hitAnimationNames.Split(new char[] { ',' }));

        List<string> conditions = _hitAnimationNamesList.FindAll(s => s.StartsWith("["));
        foreach( string condition in conditions )
        {
            // With "[E_INCENDIARY]Resist_Fire", parts[0] is "[E_INCENDIARY" and parts[1] is
            // "Resist_Fire".
            string[] parts = condition.Split(new char[] { ']' });
            // Only the incendiary tag maps to a dedicated animation; others are logged and
            // dropped.
            if( parts[0] == ("[" + AmmoType.E_INCENDIARY) )
            {
                // A second incendiary entry makes Dictionary.Add throw.
                _hitAnimationNamesDictionary.Add(AmmoType.E_INCENDIARY, parts[1]);
            }
            else
            {
                ValbezoDebug.LogError("Unknown Tag \"" + parts[0] + "\", ignoring");
            }
        }
        // Removing the tagged entries keeps them out of the random fallback choice.
        _hitAnimationNamesList.RemoveAll(s => s.StartsWith("["));
    }

    public string CurrentAnimationName
    {
        get
        {
            return _currentStandAnimationName;
        }
        set
        {
            // Only applied while shooting; otherwise the assignment is silently ignored.
            if (_character != null && _character.CharacterState == Character.ECharacterState.E_CHARACTER_STATE_SHOOTING)
            {
                Animation anim = _character.Child.animation;
                if (anim.IsPlaying(value))
                {
                    // The clip already playing is restarted instead of crossfaded into itself.
                    anim.Rewind();
                }
                else
                {
                    // Blends over 0.1 seconds from whatever is playing.
                    anim.CrossFade(value, 0.1f);
                }
                _currentStandAnimationName = value;
            }
        }
    }

    #endregion

    #region Fields

    private Character _character;

    private List<string> _fireAnimationNamesList = new List<string>();
    private List<string> _standAnimationNamesList = new List<string>();
    private List<string> _hitAnimationNamesList = new List<string>();

    private Dictionary<AmmoType, string> _hitAnimationNamesDictionary = new Dictionary<AmmoType, string>();

    private string _currentStandAnimationName = "Idle01";

    #endregion

    #region Constructor
    /// <summary>
    /// Picks the next random idle variant for the next idle cycle.
    /// </summary>
    public void HasFinishStandCycle()
    {
        _currentStandAnimationName = StandAnimationName;
    }

    public void Init(Character character)
    {
        // Each Init resets both spot indexes to -1.
        shootSpot = -1;
        noStopShootSpot = -1;

        _character = character;
        // Appends to the lists, so a second Init call doubles the entries.
        _fireAnimationNamesList.AddRange(_fireAnimationNames.Split(new char[] { ',' }));
        _standAnimationNamesList.AddRange(_standAnimationNames.Split(new char[] { ',' }));

        InitHitAnimation();

        // Runs after the lists are filled, because the getter indexes the stand list.
        _currentStandAnimationName = StandAnimationName;
    }
#endregion


}
