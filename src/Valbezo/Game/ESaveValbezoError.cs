// Result of a save store load, write or cloud request (UserSettings).
namespace Valbezo.Game
{
	public enum ESaveValbezoError
	{
		NoError,
		E_SAVE_NOTINITIALIZED,
		E_SAVE_CORRUPTED,
		E_SAVE_WRITE_FAILED,
		E_CLOUD_NOT_REACHED,
	}
}
