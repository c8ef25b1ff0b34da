// The studio's audio registry: the scene's audio manager, set when it wakes.
public static class AudioManagerHelper
{
	public static IAudioManager AudioManager { get; private set; }

	public static void SetAudioManager(IAudioManager audioManager)
	{
		AudioManager = audioManager;
	}
}
