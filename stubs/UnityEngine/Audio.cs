// Stand-in for the Unity engine: AudioClip, AudioSource and AudioListener (playback state only, no sound).
namespace UnityEngine
{
	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop;
		public bool mute;
		public bool playOnAwake = true;
		bool _playing;
		bool _paused;
		public float time { get; set; }
		public bool isPlaying { get { return _playing; } }

		// Play on a paused source resumes where it was paused (as Unity does); otherwise it starts at the beginning.
		public void Play()
		{
			if (clip == null || !_engineEnableSent) return;
			if (!_paused) time = 0f;
			_paused = false;
			_playing = true;
		}
		public void Pause() { _paused = _playing; _playing = false; }
		public void Stop() { _playing = false; _paused = false; time = 0f; }
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }

		internal void Advance(float dt)
		{
			if (!_playing || clip == null) return;
			time += dt * System.Math.Abs(pitch);
			if (time < clip.length) return;
			if (loop) time = clip.length > 0f ? time % clip.length : 0f;
			else Stop();
		}

		internal override void OnEngineEnable(bool enabled)
		{
			if (!enabled) Stop();
			else if (playOnAwake) Play();
		}
	}

	public sealed class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}
}
