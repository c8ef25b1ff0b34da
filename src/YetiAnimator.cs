/*
 * Drives the yeti's legacy Animation component. It runs a loop of idle clips, specific animations
 * that override the idle by priority, and an additive hit overlay, each with its sounds. Awake
 * registers the component through a static scene accessor; Start subscribes to the scene's pause,
 * resume and exit events and starts the first idle. Each Update ticks delayed actions, then
 * switches to the next clip when the current one nears its end. One sound source is tracked at a
 * time so pause and resume can act on it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[RequireComponent(typeof(UnityEngine.Animation))]
public class YetiAnimator : MonoBehaviour {

    #region Constantes
    /// <summary>
    /// Seconds used for three things: every cross-fade, the lead time before a clip's end that
    /// triggers the next clip, and the default delay of DoItAfterTime.
    /// </summary>
    private const float CROSS_FADE_TIME = 0.3f;
    #endregion

    #region Internal Classes
    /// <summary>
    /// Order matters: a running specific animation is only replaced by a lower value, so
    /// DEFEAT_TO_IDLE outranks all others and FLAG outranks none.
    /// </summary>
    public enum EYetiAnimation {
        DEFEAT_TO_IDLE,
        DEFEAT,
        TRIANGLE,
        SNEEZE,
        TRIANGLE_SHORT,
        SNEEZE_SHORT,
        FLAG
    };
    /// <summary>
    /// One editor-filled idle entry: the clip name, candidate sounds, and the delay before the
    /// sound starts after the cross-fade begins.
    /// </summary>
    [Serializable]
    private class AnimationInfo {
        public string animationName = string.Empty;
        public List<AudioClip> animationSound = new List<AudioClip>();
        public float soundTimeOffset = 0f;
    };
    private class DoItAfterTime {
        public Action action;
        public float time = CROSS_FADE_TIME;
        private float _currentTime = 0f;

        /// <summary>
        /// Accumulates frame time and fires once it strictly exceeds time, then returns true so
        /// RemoveAll in Update drops it. With time 0.5 and 0.2 s frames, it fires on the third
        /// tick.
        /// </summary>
        public bool Update() {
            _currentTime += Time.deltaTime;
            if (_currentTime > time) {
                action();
                return true;
            }
            return false;
        }
    }
    #endregion

    #region Public Members
    /// <summary>
    /// Update keeps the specific state for DEFEAT, so this stays true until DEFEAT_TO_IDLE, the
    /// only lower value, replaces it.
    /// </summary>
    public bool IsDefeated {
        get {
            return _playingSpecificAnimation && _currentSpecificAnimation == EYetiAnimation.DEFEAT;
        }
    }
    /// <summary>
    /// Resolved through the static accessor, so it is null before any YetiAnimator wakes and after
    /// OnDestroy.
    /// </summary>
    public static YetiAnimator Instance {
        get {
            return _accessor == null ? null : _accessor.InGameSceneInstance.YetiAnimatorInstance;
        }
    }
    #endregion

    #region Serialized Fields
    [SerializeField]
    private List<AnimationInfo> _idleAnimationInfo = new List<AnimationInfo>();
    /// <summary>
    /// Not serialized. Start puts this clip on layer 1 with additive blending, so hits overlay
    /// whatever plays on the base layer.
    /// </summary>
    private string _hitAnimationName = "Hit";
    [SerializeField]
    private List<AudioClip> _defeatSounds = new List<AudioClip>();
    [SerializeField]
    private AudioClip _defeatSoundsClimbers;
    [SerializeField]
    private List<AudioClip> _defeatToIdleSounds = new List<AudioClip>();
    [SerializeField]
    private List<AudioClip> _hitSounds = new List<AudioClip>();
    [SerializeField]
    private List<AudioClip> _triangleSounds = new List<AudioClip>();
    [SerializeField]
    private List<AudioClip> _sneezeSounds = new List<AudioClip>();
    [SerializeField]
    private Animation _animation;
    [SerializeField]
    private Animation _triangleAnimation;
    #endregion

    #region Private Members
    /// <summary>
    /// Counts Idle01 runs in a row and is reset when another idle starts. While it is 0, the next
    /// idle pick takes the first list entry instead of a random one.
    /// </summary>
    private int _idle01Count;
    private bool _playingSpecificAnimation = false;
    private string _lastIdleAnimationNameDifferentFromIdle01 = string.Empty;
    private string _currentAnimationName = string.Empty;
    private EYetiAnimation _currentSpecificAnimation = EYetiAnimation.DEFEAT;
    /// <summary>
    /// Set when Idle01 is picked while it is already current. Instead of cross-fading into itself,
    /// Update waits for the clip to stop and restarts it with Play.
    /// </summary>
    private bool _playingSameAnim = false;
    private AudioSource _currentlyPlayingSound;
    private List<DoItAfterTime> _pendingActions = new List<DoItAfterTime>();

    private bool _registeredOnExitScene = false;
    private static InGameScene.InGameSceneAccessor _accessor = null;
    #endregion

    /// <summary>
    /// Without this, the static events would keep calling into a destroyed component. The accessor
    /// is then released and cleared, so Instance returns null.
    /// </summary>
    void OnDestroy() {
        if (_registeredOnExitScene) {
            // Unregister Pause/Resume events
            StartExitInGameScene();
        }

        _accessor.DismissAccessor();
        _accessor = null;
    }

    void Awake() {
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.YetiAnimatorInstance = this;
    }

    // Use this for initialization
    void Start() {
        // Registering on Pause/Resume
        InGameScene.PauseEvent += OnPause;
        InGameScene.ResumeEvent += OnResume;
        InGameScene.StartExitInGameSceneEvent += StartExitInGameScene;
        _registeredOnExitScene = true;

        _triangleAnimation.gameObject.SetActive(false);

        _animation = GetComponent<Animation>();
        _animation[_hitAnimationName].blendMode = AnimationBlendMode.Additive;
        _animation[_hitAnimationName].layer = 1;
        PlayRandomIdleAnimation();
    }

    // Update is called once per frame
    void Update() {
        if (InGameScene.Paused && MenuYeti.Instance.InGame)
            return; // Let the animator update on focus lost with this condition only

        // Dropping a finished source keeps OnPause and OnResume from acting on it.
        if (_currentlyPlayingSound != null && !_currentlyPlayingSound.isPlaying)
            _currentlyPlayingSound = null;

        // Each pending action ticks once per frame and is removed on the frame it fires.
        _pendingActions.RemoveAll((DoItAfterTime doItAfterTime) => {
            return doItAfterTime.Update();
        });

        if (_playingSameAnim) {
            if (!_animation.IsPlaying(_currentAnimationName)) {
                _playingSameAnim = false;
                _animation.Play(_currentAnimationName);
            }
        } else if (_animation[_currentAnimationName].time >= _animation[_currentAnimationName].length - CROSS_FADE_TIME) {
            if (_playingSpecificAnimation) {
                switch (_currentSpecificAnimation) {
                    case EYetiAnimation.DEFEAT_TO_IDLE:
                        _animation.CrossFade("Defeat01_To_Idle", CROSS_FADE_TIME);
                        break;
                    // Returns before the state is cleared, so the defeat stays the specific
                    // animation and no idle starts.
                    case EYetiAnimation.DEFEAT:
                        _animation.CrossFade("Defeat01_Loop", CROSS_FADE_TIME);
                        return;
                    case EYetiAnimation.TRIANGLE:
                    case EYetiAnimation.TRIANGLE_SHORT:
                        // The triangle animation finished after.
                        DoItAfterTime doItAfterTime = new DoItAfterTime();
                        doItAfterTime.action = () => {
                            _triangleAnimation.gameObject.SetActive(false);
                        };
                        // Keeps the default delay of CROSS_FADE_TIME, so the prop hides once the
                        // cross-fade to the next idle has run.
                        _pendingActions.Add(doItAfterTime);
                        break;
                    case EYetiAnimation.SNEEZE:
                        // do nothing
                        break;
                }
            }
            // Every other specific animation ends here, and the idle loop resumes.
            _playingSpecificAnimation = false;
            PlayRandomIdleAnimation();
        } else if (!_animation.isPlaying) {
            PlayRandomIdleAnimation();
        }
    }

    void OnPause() {
        // While going to the menu, the pause leaves animations and sound running.
        if (!MenuYeti.Instance.GoingToMenu) {
            // Pause main animation
            foreach (AnimationState state in _animation) {
                state.speed = 0f;
            }
            if (_triangleAnimation.gameObject.activeSelf) {
                // Pause triangle animation
                foreach (AnimationState state in _triangleAnimation) {
                    state.speed = 0f;
                }
            }
            if (_currentlyPlayingSound != null) {
                if (_currentlyPlayingSound.isPlaying) {
                    // Pause sound
                    _currentlyPlayingSound.Pause();
                } else {
                    // A finished source is dropped so OnResume does not play it again.
                    _currentlyPlayingSound = null;
                }
            }
        }
    }

    /// <summary>
    /// Runs regardless of GoingToMenu and sets every state to speed 1.
    /// </summary>
    void OnResume() {
        // Resume main animation
        foreach (AnimationState state in _animation) {
            state.speed = 1f;
        }
        if (_triangleAnimation.gameObject.activeSelf) {
            // Resume triangle animation
            foreach (AnimationState state in _triangleAnimation) {
                state.speed = 1f;
            }
        }

        if (_currentlyPlayingSound != null) {
            // Resume sound
            _currentlyPlayingSound.Play();
        }
    }

    void StartExitInGameScene() {
        // Unregister Pause/Resume events
        InGameScene.PauseEvent -= OnPause;
        InGameScene.ResumeEvent -= OnResume;
        InGameScene.StartExitInGameSceneEvent -= StartExitInGameScene;
        _registeredOnExitScene = false;
    }

    /// <summary>
    /// Accepted when no specific animation runs or the new one has a lower value; otherwise the
    /// call is ignored. TRIANGLE (2) may cut into a running SNEEZE (3), but FLAG (6) interrupts
    /// nothing. Each case sets _currentAnimationName so Update can time the hand-over on that clip.
    /// </summary>
    public void PlaySpecificAnimation(EYetiAnimation eAnimation) {
        if (!_playingSpecificAnimation || eAnimation < _currentSpecificAnimation) {
            _playingSameAnim = false;
            _playingSpecificAnimation = true;
            _currentSpecificAnimation = eAnimation;
            switch (eAnimation) {
                case EYetiAnimation.DEFEAT_TO_IDLE:
                    _animation.CrossFade("Defeat01_To_Idle", CROSS_FADE_TIME);
                    _currentAnimationName = "Defeat01_To_Idle";
                    PlaySound(_defeatToIdleSounds);
                    break;
                case EYetiAnimation.DEFEAT:
                    _animation.CrossFade("Defeat01", CROSS_FADE_TIME);
                    _currentAnimationName = "Defeat01";
                    PlaySound(_defeatSounds);
                    // This extra defeat sound is not kept as the tracked source, so pause and
                    // resume do not touch it.
                    AudioManager.Instance.PlaySoundAtPos(_defeatSoundsClimbers, transform.position + 70 * Vector3.up);
                    break;
                case EYetiAnimation.TRIANGLE:
                    _animation.CrossFade("Triangle", CROSS_FADE_TIME);
                    _currentAnimationName = "Triangle";
                    PlaySound(_triangleSounds);
                    _triangleAnimation.gameObject.SetActive(true);
                    _triangleAnimation.Play();
                    // The full variants also unzoom and run a camera cutscene; the _SHORT variants
                    // play the same clip and sound without them.
                    MenuYeti.Instance.ForceUnZooming();
                    
                    CameraController.Instance.PlayCutscene("TriangleCam");
                    break;
                case EYetiAnimation.SNEEZE:
                    _animation.CrossFade("Sneeze", CROSS_FADE_TIME);
                    _currentAnimationName = "Sneeze";
                    PlaySound(_sneezeSounds);
                    
                    MenuYeti.Instance.ForceUnZooming();
                    CameraController.Instance.PlayCutscene("Sneeze");
                    break;
                case EYetiAnimation.TRIANGLE_SHORT:
                    _animation.CrossFade("Triangle", CROSS_FADE_TIME);
                    _currentAnimationName = "Triangle";
                    PlaySound(_triangleSounds);
                    _triangleAnimation.gameObject.SetActive(true);
                    _triangleAnimation.Play();
                    break;
                case EYetiAnimation.SNEEZE_SHORT:
                    _animation.CrossFade("Sneeze", CROSS_FADE_TIME);
                    _currentAnimationName = "Sneeze";
                    PlaySound(_sneezeSounds);
                    break;
                case EYetiAnimation.FLAG:
                    _animation.CrossFade("Flag", CROSS_FADE_TIME);
                    _currentAnimationName = "Flag";
                    break;
            }
        }
    }

    /// <summary>
    /// Stops the previous tracked sound so at most one tracked sound plays, and keeps the new
    /// source for pause and resume.
    /// </summary>
    private void PlaySound(List<AudioClip> clips) {
        if (_currentlyPlayingSound != null && _currentlyPlayingSound.isPlaying) {
            _currentlyPlayingSound.Stop();
        }
        _currentlyPlayingSound = AudioManager.Instance.PlaySoundAtPos(clips, transform.position + 70 * Vector3.up);
    }

    private void PlayRandomIdleAnimation() {
        // While _idle01Count is 0, at start and after every other idle, the first entry is taken.
        // Otherwise any entry is drawn with equal chance.
        AnimationInfo anim = _idle01Count == 0 ? _idleAnimationInfo[0] : _idleAnimationInfo[UnityEngine.Random.Range(0, _idleAnimationInfo.Count)];
        if (anim.animationName == "Idle01") {
            // Caps Idle01 at three in a row: a fourth draw of it is redrawn, so after three runs
            // another idle must follow.
            if (_idle01Count >= 3) {
                PlayRandomIdleAnimation();
            } else {
                if (anim.animationName == _currentAnimationName) {
                    _playingSameAnim = true;
                } else {
                    _currentAnimationName = "Idle01";
                    _animation.CrossFade(_currentAnimationName, CROSS_FADE_TIME);
                    if (anim.animationSound != null && anim.animationSound.Count > 0) {
                        DoItAfterTime doItAfterTimeSound = new DoItAfterTime();
                        doItAfterTimeSound.action = () => {
                            PlaySound(anim.animationSound);
                        };
                        doItAfterTimeSound.time = anim.soundTimeOffset;
                        _pendingActions.Add(doItAfterTimeSound);
                    }
                }
                // Counts the restart case too, so a repeated Idle01 still moves toward the cap.
                ++_idle01Count;
            }
        } else {
            // Never plays the same non-Idle01 idle twice between Idle01 runs, unless it is the only
            // other idle: Idle01 may already be at its cap, and then nothing else is left to draw.
            if (anim.animationName == _lastIdleAnimationNameDifferentFromIdle01 && _idleAnimationInfo.Count > 2) {
                PlayRandomIdleAnimation();
            } else {             
                // Resets the run so that the next pick takes the first list entry again.
                _idle01Count = 0;
                _lastIdleAnimationNameDifferentFromIdle01 = anim.animationName;
                _currentAnimationName = anim.animationName;
                _animation.CrossFade(_currentAnimationName, CROSS_FADE_TIME);
                if (anim.animationSound != null && anim.animationSound.Count > 0) {
                    DoItAfterTime doItAfterTimeSound = new DoItAfterTime();
                    doItAfterTimeSound.action = () => {
                        PlaySound(anim.animationSound);
                    };
                    doItAfterTimeSound.time = anim.soundTimeOffset;
                    _pendingActions.Add(doItAfterTimeSound);
                }
            }
        }
    }

    /// <summary>
    /// Turns on the additive hit clip at full weight on top of the base layer. It is ignored during
    /// any specific animation other than Flag, and its sound is not tracked.
    /// </summary>
    public void PlayAdditionalHitAnimation() {
        if (!_playingSpecificAnimation || _currentAnimationName == "Flag") {
            _animation[_hitAnimationName].weight = 1f;
            _animation[_hitAnimationName].enabled = true;
            AudioManager.Instance.PlaySoundAtPos(_hitSounds, transform.position + 70 * Vector3.up);
        }
    }
}
