/*
 * Holds walk and hit animation settings for a Character. It turns comma-separated inspector
 * strings into lists in Init, and also works out how fast the walk clip should play per unit of
 * speed. Init must run before the random name getters, because they index into lists that only
 * Init fills. AbstractCharacterController reads timePerMeterFrame and CurrentAnimationName each
 * frame, and calls HasFinishWalkCycle to pick a new random variant when a cycle ends.
 */
using System;
using System.Collections.Generic;
using Valbezo;
using UnityEngine;
using Valbezo.ValbezoCore;
using Plugins.Valbezo_Unity.EmbeddedTesting_T2T.Scripts.Runtime;

[System.Serializable]
public class WalkProperties
{
    #region inspector Fields

    [SerializeField]
    private string _walkAnimationNames = "Walk";
    [SerializeField]
    private string _hitAnimationNames = "Resist_Bullet01";

    [SerializeField]
    private float _distancePerFrame = 0.1875f; // ~ 3.75f / 20

    #endregion

    #region Properties

    public string WalkAnimationName
    {
        // Each read may return a different variant, since it picks at random from the list.
        get { return _walkAnimationNamesList[UnityEngine.Random.Range(0, _walkAnimationNamesList.Count)]; }
    }

    public string HitAnimationName(AmmoType eAmmoType)
    {
        // A tag matching the ammo type takes priority; otherwise an untagged hit name is chosen at
        // random.
        if( _hitAnimationNamesDictionary.ContainsKey(eAmmoType) )
            return _hitAnimationNamesDictionary[eAmmoType];
        return _hitAnimationNamesList[UnityEngine.Random.Range(0, _hitAnimationNamesList.Count)];
    }

    private void InitHitAnimation()
    {
        _hitAnimationNamesList.AddRange(_hitAnimationNames.Split(new char[] { ',' }));

        // An entry such as "[E_INCENDIARY]Burn" splits on ']' into the tag "[E_INCENDIARY" and the
        // clip "Burn". Any other tag is logged and dropped, and a second E_INCENDIARY entry would
        // make Dictionary.Add throw.
        List<string> conditions = _hitAnimationNamesList.FindAll(s => s.StartsWith("["));
        foreach( string condition in conditions )
        {
            string[] parts = condition.Split(new char[] { ']' });
            if( parts[0] == ("[" + AmmoType.E_INCENDIARY) )
            {
                _hitAnimationNamesDictionary.Add(AmmoType.E_INCENDIARY, parts[1]);
            }
            else
            {
                ValbezoDebug.LogError("Unknown Tag \"" + parts[0] + "\", ignoring");
            }
        }
        // Tagged entries are removed so the random fallback picks only from untagged names.
        _hitAnimationNamesList.RemoveAll(s => s.StartsWith("["));
    }

    public float distancePerFrame
    {
        get { return _distancePerFrame; }
    }

    public float timePerMeterFrame
    {
        get { return _timePerMeterFrame; }
    }

    public string CurrentAnimationName
    {
        get
        {
            return _currentWalkAnimationName;
        }
        set
        {
            // Outside the walking state, the assignment is ignored completely and the stored name
            // does not change.
            if (_character != null && _character.CharacterState == Character.ECharacterState.E_CHARACTER_STATE_WALKING)
            {
                Animation anim = _character.Child.animation;
                // A clip that is already playing is rewound instead of crossfaded into itself.
                if (anim.IsPlaying(value))
                {
                    anim.Rewind();
                }
                else
                {
                    anim.CrossFade(value, 0.1f);
                }
                _currentWalkAnimationName = value;
            }
        }
    }

    #endregion

    #region Fields

    private Character _character;
    [HideInInspector]
    public float _timePerMeterFrame;

    private string _currentWalkAnimationName = null;

    private List<string> _walkAnimationNamesList = new List<string>();
    private List<string> _hitAnimationNamesList = new List<string>();

    private Dictionary<AmmoType, string> _hitAnimationNamesDictionary = new Dictionary<AmmoType, string>();

#endregion

#region Constructor

    public string HasFinishWalkCycle()
    {
        // The new name is stored without a crossfade, because the caller restarts and plays that
        // clip itself.
        _currentWalkAnimationName = WalkAnimationName;
        return _currentWalkAnimationName;
    }

    public void Init(Character character)
    {
        _character = character;
        _walkAnimationNamesList.AddRange(_walkAnimationNames.Split(new char[]{','}));
        InitHitAnimation();

        _currentWalkAnimationName = WalkAnimationName;

        float localScale = character.transform.localScale.z;
        float frameRate = 30f;

        // If no clip state matches the chosen name, the frame rate stays at 30.
        AnimationState animHolder = character.Child.animation[character.walkProperties.CurrentAnimationName];

        if( animHolder != null )
        {
            frameRate = animHolder.clip.frameRate;

        }

        // timePerMeterFrame is the clip speed per metre per second. Example: 0.1875 per frame,
        // scale 1 and 30 fps give 1 / 5.625 ≈ 0.178, so a speed of 5.625 m/s plays the clip at
        // normal speed.
        _timePerMeterFrame = 1f / (distancePerFrame * localScale * frameRate);
    }
#endregion


}
