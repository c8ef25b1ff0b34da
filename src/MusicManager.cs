/*
 * Plays background music for the menu and the game, switching themes on menu state changes and
 * fading between them. Clips are queued as ClipEffect entries. FixedUpdate starts the next queued
 * clip only once the current one is cleared, and it moves fade-in and fade-out forward one step
 * per call. The single instance is registered on the in-game scene through a static accessor, and
 * the music volume is loaded from and saved to the settings store.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicManager : MonoBehaviour
{
    /// <summary>
    /// A queued clip, plus whether it fades in when it starts and fades out when it is stopped.
    /// </summary>
    public class ClipEffect
    {
        public bool fadeOnStart;
        public bool fadeOnStop;
        public AudioClip clipEffect;

        public ClipEffect(bool fadeOnStart, bool fadeOnStop, AudioClip clip)
        {
            this.fadeOnStart = fadeOnStart;
            this.fadeOnStop = fadeOnStop;
            clipEffect = clip;
        }
    }

    public AudioClip mainGameTheme;
    public AudioClip menuTheme;
    public float fadeDuration;

    /// <summary>
    /// Target music volume; fades ramp between 0 and this value.
    /// </summary>
    private float _volume;
    private bool _fadingOut;
    private bool _fadingIn;
    private Queue<ClipEffect> _clipQueue;
    private ClipEffect _currentEffect;
    /// <summary>
    /// Static so that Instance can reach the manager through the scene; it is null before Awake and
    /// after OnDestroy, and then Instance returns null.
    /// </summary>
    private static InGameScene.InGameSceneAccessor _accessor = null;

    private void OnDestroy()
    {
        _accessor.DismissAccessor();
        _accessor = null;
        MenuYeti.switchingStateEvent -= OnGameflowStateChange;
    }

    public static MusicManager Instance
    {
        get
        {
            if(_accessor == null) return null;
            return _accessor.InGameSceneInstance.MusicManagerInstance;
        }
    }

    void Awake()
	{
        this._clipQueue = new Queue<ClipEffect>();
        _accessor = InGameScene.GetInGameSceneAccessor();
        _accessor.InGameSceneInstance.MusicManagerInstance = this;
        // With no stored setting, the volume defaults to full (1).
        bool foundStoredValue = Valbezo.Game.UserSettings.Instance.GetStoredValue(Valbezo.Game.EEnvDict.E_SETTINGS, "MusicVolume", out _volume);
        if(!foundStoredValue)
        {
            _volume = 1f;
        }
		MenuYeti.switchingStateEvent += OnGameflowStateChange;
	}

    void FixedUpdate()
    {
        float deltaTime = Time.deltaTime;

		// Restarts the current clip whenever playback has stopped, so a clip loops until its
		// effect is cleared.
		if (!audio.isPlaying && this._currentEffect != null)
		{
			audio.clip = this._currentEffect.clipEffect;
			audio.Play();
		}

        // A queued clip starts only when no effect is current. The current effect is cleared when
        // a fade-out ends, or by StartSoundFX when it does not fade on stop.
        if(this._clipQueue.Count > 0 && _currentEffect == null)
        {
            this._currentEffect = this._clipQueue.Dequeue();

            audio.clip = _currentEffect.clipEffect;
            if(_currentEffect.fadeOnStart)
            {
                audio.volume = 0;
                _fadingIn = true;
            }
            audio.Play();
        }

        if(_fadingIn)
        {
            // Each step adds _volume * deltaTime / fadeDuration. For example, with volume 0.8,
            // fadeDuration 2 and a 0.02 step, each call moves the volume by 0.008 and reaches full
            // after about 100 calls, or 2 seconds.
            if(!this.Fade(true, _volume * deltaTime / fadeDuration))
            {
                audio.volume = _volume;
                _fadingIn = false;
            }
        }
        else if(_fadingOut)
        {
            // When the fade-out ends, the clip stops and the effect is cleared, which lets the
            // queued theme start on a later call.
            if(!this.Fade(false, _volume * deltaTime / fadeDuration))
            {
                audio.Stop();
                _fadingOut = false;
                _currentEffect = null;
            }
        }
    }

	/// <summary>
	/// Stops the music while leaving a scene and queues the next theme on arrival; other
	/// transitions are ignored.
	/// </summary>
	private void OnGameflowStateChange(MenuYeti.EState oldState, MenuYeti.EState newState)
	{
		if(oldState == MenuYeti.EState.IN_MENU && newState == MenuYeti.EState.GOING_TO_GAME)
		{
			this.StopSoundFX();
        }
		else if(oldState == MenuYeti.EState.GOING_TO_GAME && newState == MenuYeti.EState.IN_GAME)
		{
            this.StartSoundFX(true, true, mainGameTheme);
        }
		else if(oldState == MenuYeti.EState.IN_GAME && newState == MenuYeti.EState.GOING_TO_MENU)
		{
			this.StopSoundFX();
        }
		else if(oldState == MenuYeti.EState.GOING_TO_MENU && newState == MenuYeti.EState.IN_MENU)
		{
            this.StartSoundFX(true, true, menuTheme);
        }
	}

    public void SetVolume(float newVolume)
    {
		Valbezo.Game.UserSettings.Instance.SetStoredValue(Valbezo.Game.EEnvDict.E_SETTINGS, "MusicVolume", newVolume);
        this.audio.volume = newVolume;
        this._volume = newVolume;
    }

    /// <summary>
    /// Moves the volume by one step, clamped to the range 0 to _volume, and returns false once the
    /// unclamped value reaches or passes the end. For example, 0.798 + 0.008 = 0.806 is not below
    /// 0.8, so the fade stops.
    /// </summary>
    private bool Fade(bool fadeIn, float fadeSpeed)
    {
        float targetVolume = fadeIn ? (audio.volume + fadeSpeed) : (audio.volume - fadeSpeed);
        audio.volume = Mathf.Clamp(targetVolume, 0.0f, this._volume);
        return fadeIn ? targetVolume < this._volume : targetVolume > 0.0f;
    }

    /// <summary>
    /// Only effects that fade on stop are stopped here; others keep playing until they are
    /// replaced.
    /// </summary>
    private void StopSoundFX()
    {
        if(this._currentEffect == null) return;
        if(this._currentEffect.fadeOnStop)
        {
            this._fadingOut = true;
        }
    }

    /// <summary>
    /// Queues the clip and drops at once a current effect that does not fade on stop, so the queued
    /// clip starts on the next call.
    /// </summary>
    private void StartSoundFX(bool fadeOnStart, bool fadeOnStop, AudioClip clip)
    {
        this._clipQueue.Enqueue(new ClipEffect(true, true, clip));
        if(_currentEffect != null)
        {
            if(!_currentEffect.fadeOnStop)
            {
                _currentEffect = null;
            }
        }
    }

	/// <summary>
	/// Pauses when the application pauses; on resume, it restarts the current effect's clip with
	/// Play.
	/// </summary>
	private void OnApplicationPause(bool pause)
	{
		if(!pause)
		{
			if(this._currentEffect != null)
			{
				audio.clip = this._currentEffect.clipEffect;
				audio.Play();
			}
		}
		else
		{
			audio.Pause();
		}
	}
}
