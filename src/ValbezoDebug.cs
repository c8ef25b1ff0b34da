// The studio's logging facade: every line goes to the engine's Debug log.
using UnityEngine;

public static class ValbezoDebug
{
	public static void Log(string message)
	{
		Debug.Log(message);
	}

	public static void LogWarning(string message)
	{
		Debug.LogWarning(message);
	}

	public static void LogError(string message)
	{
		Debug.LogError(message);
	}
}
