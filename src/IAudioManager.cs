// The studio's audio manager contract: an audio manager the audio registry can hold.
public interface IAudioManager
{
}
