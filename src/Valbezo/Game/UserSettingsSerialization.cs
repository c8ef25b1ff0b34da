// Save file housekeeping for the debug console.
using System.IO;

namespace Valbezo.Game
{
	/// <summary>
	/// Deletes the save file at UserSettings' path when one exists, then calls Clear on the loaded
	/// UserSettings instance and logs the path.
	/// </summary>
	public static class UserSettingsSerialization
	{
		public static void CleanSave()
		{
			string path = UserSettings.SaveFilePath;
			if (File.Exists(path))
			{
				File.Delete(path);
			}
			UserSettings.Instance.Clear();
			ValbezoDebug.Log("[UserSettings] Save file deleted: " + path);
		}
	}
}
