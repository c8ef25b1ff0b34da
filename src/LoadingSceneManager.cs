// Scene loading: records the level asked for; the engine stand-in has no scenes to load.
public static class LoadingSceneManager
{
	private static string _currentLevelName = string.Empty;

	public static string CurrentLevelName
	{
		get { return _currentLevelName; }
	}

	public static void StartLoadingLevel(string levelName)
	{
		ValbezoDebug.Log("[LoadingSceneManager] Loading level " + levelName);
		_currentLevelName = levelName;
	}
}
