// The bridge to the native platform: which plug-ins the build enables and its config variables (the build config).
public class PlatformBridge
{
	private static PlatformBridge _instance;

	public static PlatformBridge Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new PlatformBridge();
			}
			return _instance;
		}
	}

	public bool IsPluginEnabled(string pluginId)
	{
		BuildConfigVariables config = BuildConfigVariables.Instance;
		return config != null && config.IsPluginEnabled(pluginId);
	}

	public string GetBuildConfigVariable(string name)
	{
		BuildConfigVariables config = BuildConfigVariables.Instance;
		return config == null ? null : config.GetVariable(name);
	}
}
