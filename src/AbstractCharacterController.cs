/*
 * Drives a character's walk animation from how far it actually moved each frame, and pauses and
 * resumes a slope clip with the game. Awake takes the Character component from the same
 * GameObject, caches the current walk clip and the "Walk_Slope" clip, and subscribes to the static
 * InGameScene pause, resume and exit events. Subclasses call ProcessWalkAnimation each frame with
 * their position from before the move, and they supply their own pause and resume behaviour. The
 * exit-scene handler removes the subscriptions, and OnDestroy runs it only if that has not already
 * happened.
 */
using Valbezo;
using UnityEngine;

public abstract class AbstractCharacterController : MonoBehaviour
{
    #region PublicMethods

    public abstract void SpecificOnPause();

    public abstract void SpecificOnResume();

    #endregion

    #region Private Variables

    private Character _character;

    /// <summary>
    /// Rise-over-run ratio at which the slope clip takes full weight in ProcessWalkAnimation; a
    /// smaller ratio gives a share of it.
    /// </summary>
    private float _walkSlopeAnimSlope = 0.79658604f;

    #endregion

    #region Public Variables

    public Character character
    {
        get { return _character; }
    }

    private AnimationState _walkAnimCache = null;
    private AnimationState _walkSlopeAnimCache = null;

    private bool _registeredOnExitScene;
    private void OnDestroy()
    {
        // The flag keeps the static events from being unsubscribed twice when the scene exit
        // already did it.
        if (_registeredOnExitScene)
        {
            OnStartExitScene();
        }
    }

    private void Awake()
    {
        InGameScene.PauseEvent += OnPause;
        InGameScene.ResumeEvent += OnResume;
        InGameScene.StartExitInGameSceneEvent += OnStartExitScene;
        _registeredOnExitScene = true;

        _character = GetComponent<Character>();
        // If no clip state matches the current walk name, the cache stays null and
        // ProcessWalkAnimation does nothing for the life of this component.
        _walkAnimCache = character.Child.animation[character.walkProperties.CurrentAnimationName];
        _walkSlopeAnimCache = character.Child.animation["Walk_Slope"];
    }

    private void OnStartExitScene()
    {
        InGameScene.PauseEvent -= OnPause;
        InGameScene.ResumeEvent -= OnResume;
        InGameScene.StartExitInGameSceneEvent -= OnStartExitScene;
        _registeredOnExitScene = false;
    }
    
    #endregion

    #region Protected Methods

    /// <summary>
    /// Clip playback speed is horizontal speed times timePerMeterFrame, so the feet keep pace with
    /// the ground. Example: at 5.625 m/s with timePerMeterFrame 0.1778, both clips play at about
    /// speed 1.
    /// </summary>
    protected void ProcessWalkAnimation(Vector3 oldPosition)
    {
        if (_walkAnimCache != null)
        {
            float dt = Time.deltaTime;
            Vector3 newPosition = transform.position;

            Vector3 deplacement = newPosition - oldPosition;

            float bottomSpeed = deplacement.XZ().magnitude / dt;

            float timePerFrame = character.walkProperties.timePerMeterFrame * bottomSpeed;

            // When the walk clip has stopped, HasFinishWalkCycle picks a random variant, which
            // restarts from time 0.
            if (!character.Child.animation.IsPlaying(character.walkProperties.CurrentAnimationName))
            {
                // That's not the best solution, but the only one ATM
                
                string newAnim= character.walkProperties.HasFinishWalkCycle();
                character.Child.animation[newAnim].time = 0f;
                character.Child.animation.Play(newAnim);
            }
            // Follows the variant now playing, whichever controller picked it.
            _walkAnimCache = character.Child.animation[character.walkProperties.CurrentAnimationName];

            _walkSlopeAnimCache.speed = timePerFrame;
            _walkSlopeAnimCache.enabled = true;

            // Blends toward the slope clip in proportion to the climb; with no horizontal movement
            // the slope clip takes full weight only for a rise.
            float cacheWeight = Mathf.Clamp01(deplacement.y / Mathf.Max(deplacement.XZ().magnitude, Mathf.Epsilon) / _walkSlopeAnimSlope); // This shouldn't be computed for each frame (costly), but better to let the ocasional 0 byte allocation

            _walkSlopeAnimCache.weight = cacheWeight;
            _walkAnimCache.weight = 1f - cacheWeight;

            _walkAnimCache.speed = timePerFrame;
        }
    }

    #endregion

    //_______________________ LIFE CYCLE & EVENTS

    #region LifeCycle and Events

    public virtual void Init()
    {

    }

    public void OnPause()
    {
        // The slope clip is re-enabled every frame by ProcessWalkAnimation, so OnResume has to
        // turn it back on as well.
        _walkSlopeAnimCache.enabled = false;
        SpecificOnPause();
    }

    public void OnResume()
    {
        _walkSlopeAnimCache.enabled = true;
        SpecificOnResume();
    }

    #endregion



	
	
}
