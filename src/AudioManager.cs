/*
 * Plays clips through a pool of reusable AudioSource objects, setting each volume to a global
 * sound volume times an optional per-clip modifier. Awake publishes the instance through the
 * in-game scene accessor. Start loads the stored volume, starts the pool and fills the clip
 * lookup, so playback needs Start to have run. Each LateUpdate hands pooled sources to
 * UpdateSource. The static SetVolume stores a new volume and reapplies it to pooled sources.
 */
using Valbezo;
using Valbezo.Game;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class AudioParam {
	public float volumeModifier = 1.0f;
}

[System.Serializable]
public class AudioConfiguration {
	public AudioClip audioClip;
	public AudioParam audioParam;
}

public class AudioManager : MonoBehaviour, IAudioManager {
	[SerializeField] private Pool audioSourcePool;
	[SerializeField] private List<AudioConfiguration> _audioConfig;
	private GameObject audioSourcePoolObject;

	private Dictionary<AudioClip, AudioParam> _audioConfigDic = new Dictionary<AudioClip, AudioParam>();
	private float _soundVolume = 1.0f;

	// Accessor to the InGameScene object

	private static InGameScene.InGameSceneAccessor _accessor = null;

	/// <summary>
	/// Clearing the static accessor makes Instance return null once this manager is destroyed.
	/// </summary>
	void OnDestroy() {
		_accessor.DismissAccessor();
		_accessor = null;
	}

	public static AudioManager Instance {
		get {
			return _accessor == null ? null : _accessor.InGameSceneInstance.AudioManagerInstance;
		}
	}

	private void Awake() {
		_accessor = InGameScene.GetInGameSceneAccessor ();
		_accessor.InGameSceneInstance.AudioManagerInstance = this;

		// Register this instance (should be the only one).
		AudioManagerHelper.SetAudioManager(this);
	}

	void Start() {
		float fVolume;
		bool bHasVolume = UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, "SoundVolume", out fVolume);
		if (bHasVolume) {
 			_soundVolume = fVolume;
		}
		audioSourcePoolObject = new GameObject("Audio Sources Pool");
		audioSourcePoolObject.transform.parent = transform;
		audioSourcePoolObject.transform.position = transform.position;
		audioSourcePool.Start(audioSourcePoolObject, Pool.DeactivateBasicFunction, Pool.ActivateBasicFunction, DisposeAudioSource);

		foreach (AudioConfiguration hash in _audioConfig) {
			// Each clip may appear only once and must not be null, since Dictionary.Add throws on
			// a repeated or null key.
			_audioConfigDic.Add(hash.audioClip, hash.audioParam);
		}
	}

	public AudioSource PlaySoundAtPos(List<AudioClip> clipList, Vector3 position) {
		// Random.Range with int bounds excludes the maximum, so a list of 3 clips picks index 0, 1
		// or 2; an empty list plays nothing and returns null.
		if (clipList.Count > 0) {
			return PlaySoundAtPos(clipList[Random.Range(0, clipList.Count)], position, false);
		}
		return null;
	}

	public AudioSource PlaySoundAtPos(List<AudioClip> clipList, Vector3 position, bool loop) {
		if (clipList.Count > 0) {
			return PlaySoundAtPos(clipList[Random.Range(0, clipList.Count)], position, loop);
		}
		return null;
	}

	public AudioSource PlaySoundAtPos(AudioClip clip, Vector3 position, bool loop) {
		GameObject go = audioSourcePool.GetInstance();

		if(go) {
			AudioSource src = go.GetComponent<AudioSource>();
			go.transform.position = position;
			src.clip = clip;
			src.loop = loop;
			// Volume depends on the clip, so it is refreshed only after the clip is assigned.
			RefreshVolume(src.gameObject);
			src.Play();
			return src;
		}
		return null;
	}

	public AudioSource PlaySoundAtPos(AudioClip clip, Vector3 position) {
		return PlaySoundAtPos(clip, position, false);
	}

	private void DisposeAudioSource(GameObject go) {
		go.transform.parent = audioSourcePoolObject.transform;
		Pool.DeactivateBasicFunction(go);
	}

	private void LateUpdate() {
		audioSourcePool.DisposeAll(UpdateSource);
	}

	private bool UpdateSource(GameObject go) {
		// Returns false for a source still playing, after setting its pitch to the time scale (0.5
		// in slow motion gives pitch 0.5), and true for one that is missing or has stopped.
		if (go != null && go.audio != null && go.audio.isPlaying)
		{
			go.audio.pitch = Time.timeScale;
			return false;
		}
		return true;
	}

	public void RetrieveAllSources() {
		if (!audioSourcePool.Started) {
			return;
		}

		audioSourcePool.DisposeAll((go) => {
			go.audio.Stop();
			return true;
		});
	}
	
	// Static method to set the global sound volume
	public static void SetVolume(float newVal) {
		UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS, "SoundVolume", newVal);
		NGUITools.soundVolume = newVal;
		// The setting and the NGUI volume are updated even when no manager exists, so a later
		// Start reads the stored value.
		if (Instance != null) {
			Instance._soundVolume = newVal;
			Instance.SetVolumeInternal(newVal);
		}
	}

	private void SetVolumeInternal(float newVolume) {
		audioSourcePool.ApplyOnAll(RefreshVolume);
	}

	private void RefreshVolume(GameObject go) {
		AudioSource goAudioSource = go.audio;
		// Clip Specific volume defined +  global volume defined
		if (goAudioSource.clip != null && _audioConfigDic.ContainsKey(goAudioSource.clip)) {
			// For example, a modifier of 0.5 with a sound volume of 0.8 gives 0.4; clips absent
			// from the lookup use the sound volume alone.
			goAudioSource.volume = _audioConfigDic[goAudioSource.clip].volumeModifier * _soundVolume;
		}
		else {
			goAudioSource.volume = _soundVolume;
		}
	}
}
