// Stand-in for the Unity engine: Application, Screen, SystemInfo, QualitySettings and their enums.
using System.IO;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13,
		MetroPlayerX86 = 18, MetroPlayerX64 = 19, MetroPlayerARM = 20, WP8Player = 21
	}

	public enum SystemLanguage { English = 10, French = 14, German = 15, Italian = 21, Japanese = 22, Portuguese = 28, Russian = 30, Spanish = 34, Unknown = 42 }

	public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }

	public static class Application
	{
		public static RuntimePlatform platform { get { return Engine.Platform; } }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		/// <summary>
		/// Always NotReachable here, whatever the network; Unity reports the device's actual
		/// connection state.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.NotReachable; } }
		public static string dataPath { get { return System.AppContext.BaseDirectory; } }
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(Engine.PersistentDataPath); return Engine.PersistentDataPath; }
		}
		/// <summary>
		/// Only logs the URL; Unity hands it to the system to open.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("[Application] OpenURL " + url); }
		/// <summary>
		/// Sends OnApplicationQuit through Engine and sets Engine.QuitRequested, but the process
		/// goes on running; Unity closes the player.
		/// </summary>
		public static void Quit()
		{
			Debug.Log("[Application] Quit");
			Engine.ApplicationQuit();
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; }
		public static int height { get; internal set; }
		public static float dpi { get { return 326f; } }
		public static int sleepTimeout { get; set; }
		public static bool fullScreen { get; set; }
		static Screen() { width = 1280; height = 720; sleepTimeout = SleepTimeout.SystemSetting; }
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class SystemInfo
	{
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string deviceName { get { return "Stand-in"; } }
		public static string deviceUniqueIdentifier { get { return "stand-in-device-id"; } }
		public static string operatingSystem { get { return "Stand-in OS"; } }
		public static string graphicsDeviceName { get { return "Stand-in GPU"; } }
		public static int graphicsShaderLevel { get { return 30; } }
		public static int graphicsPixelFillrate { get { return -1; } }
		public static int graphicsMemorySize { get { return 512; } }
		public static int systemMemorySize { get { return 1024; } }
		public static int processorCount { get { return 4; } }
	}

	public static class QualitySettings
	{
		public static int masterTextureLimit { get; set; }
	}
}
