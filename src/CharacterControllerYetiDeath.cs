/*
 * Plays a character's death, using a clip picked at random by weight from an inspector list. On
 * first enable the list drops entries whose clip is missing from the model and the weights are
 * totalled. Each enable then picks a clip, can turn the character to world forward and spawn a
 * pooled effect, marks the character as dying and disables its collider. Update raises the died
 * events once the clip has stopped, and pause and resume freeze and restart it.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class CharacterControllerYetiDeath : AbstractCharacterController
{
    private Animation _cachedAnimation;
    [SerializeField]
    private List<DeathAnimationData> _deathAnimations = new List<DeathAnimationData>();

    private float _totalProbability;
    private int _animationIndex = -1;
    private string _currentAnimationName;

    private bool started = false;
    private void StartIfNecessary()
    {
        if (!started)
        {
            _cachedAnimation = character.Child.animation;
            // Runs only once, so clips removed here stay out for every later death.
            _deathAnimations.RemoveAll(data => { return _cachedAnimation[data.animationName] == null; });
            _totalProbability = 0;
            foreach (DeathAnimationData deathData in _deathAnimations)
            {
                _totalProbability += deathData.probability;
            }
            started = true;
        }
    }
    // Use this for initialization
    void OnEnable()
    {
        StartIfNecessary();
        // With no death clip left on the model there is nothing to pick: the character dies at once,
        // as Update finds no animation playing.
        if (_deathAnimations.Count == 0)
        {
            character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_DYING;
            this.gameObject.collider.enabled = false;
            return;
        }

        // Example with weights 10, 30 and 60: a value of 35 passes 10, stops at 40 and picks index
        // 1; the top value of 100 stops at the last entry.
        float random = UnityEngine.Random.Range(0, _totalProbability);
        float probabilityWalker = 0;
        _animationIndex = -1;
        // Walks the cumulative weights until they pass the random value, taking at least the first
        // entry (a random value of exactly 0).
        while (_animationIndex < 0 || random > probabilityWalker)
        {
            ++_animationIndex;
            probabilityWalker += _deathAnimations[_animationIndex].probability;

        }

        DeathAnimationData animationData = _deathAnimations[_animationIndex];
        _currentAnimationName = animationData.animationName;
        if (animationData.lookCamera)
        {
            // lookCamera turns the character to face world forward.
            transform.forward = Vector3.forward;
        }
        if (animationData.simpleFxInFxManager != null)
        {
            GameObject fxExplode = FXManager.Instance.GetInstanceByPrefab(animationData.simpleFxInFxManager);
            if (fxExplode != null)
            {
                fxExplode.transform.position = transform.position;
                fxExplode.GetComponent<SimpleFx>().StartFx(
                (go) =>
                {
                    // Returns the effect to its pool when it ends.
                    go.GetComponent<AutoDisposablePooledObject>().AutoDispose();
                });
            }
        }

        // Speed is reset because a pause may have left this clip at 0.
        _cachedAnimation[_currentAnimationName].speed = 1;
        _cachedAnimation.CrossFade(_currentAnimationName, 0.1f);
        character.CharacterState = Character.ECharacterState.E_CHARACTER_STATE_DYING;
        this.gameObject.collider.enabled = false;


    }

    private void OnDisable()
    {
        // Clears the pick so the next enable chooses a clip again.
        _animationIndex = -1;
        _currentAnimationName = null;
    }

    // Update is called once per frame
    void Update()
    {

        // Reached once the chosen clip has finished. DIED is raised before REALLY_DIED, and
        // resetting the index keeps pause and resume from touching the clip.
        if (!_cachedAnimation.IsPlaying(_currentAnimationName))
        {
            _animationIndex = -1;
            character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_DIED);
			character.FireCharacterEvent(Character.ECharacterEventType.E_CHARACTER_EVENT_REALLY_DIED);

        }

    }

    public override void SpecificOnPause()
    {
        if (_animationIndex >= 0 && _cachedAnimation.IsPlaying(_currentAnimationName))
        {
            _cachedAnimation[_currentAnimationName].speed = 0;
        }
    }

    public override void SpecificOnResume()
    {
        if (_animationIndex >= 0 && _cachedAnimation.IsPlaying(_currentAnimationName))
        {
            _cachedAnimation[_currentAnimationName].speed = 1;
        }
    }

    [Serializable]
    private class DeathAnimationData
    {
        public string animationName = "Die_Standard";
        /// <summary>
        /// A relative weight, not a percent: only its share of the total matters.
        /// </summary>
        public float probability = 10;
        public bool lookCamera;
        public GameObject simpleFxInFxManager;
    }
}
