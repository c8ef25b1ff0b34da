// The build's configuration variables, read from the build config (Resources "BuildConfig": {"variables": {...}, "plugins": [...]}).
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class BuildConfigVariables
{
	/// <summary>
	/// Set once the config loads; while the file is missing it stays null, so every Instance read
	/// retries Resources.Load and logs the error again.
	/// </summary>
	private static BuildConfigVariables _instance;

	private readonly Dictionary<string, string> _variables = new Dictionary<string, string>();
	private readonly List<string> _plugins = new List<string>();

	// Null only when no config file is found.
	public static BuildConfigVariables Instance
	{
		get
		{
			if (_instance == null)
			{
				TextAsset file = Resources.Load("BuildConfig") as TextAsset;
				if (file == null)
				{
					ValbezoDebug.LogError("[BuildConfig] No build config found");
					return null;
				}
				_instance = new BuildConfigVariables(file.text);
			}
			return _instance;
		}
	}

	private BuildConfigVariables(string json)
	{
		// Both a "variables" object and a "plugins" array must be at the root, as they are read
		// here with no check.
		JsonData root = JsonMapper.ToObject(json);
		JsonData variables = root["variables"];
		foreach (string name in variables.Keys)
		{
			// Each value is kept as the text JsonData.ToString gives for it, so a JSON 3 is stored
			// as "3".
			_variables[name] = variables[name].ToString();
		}
		JsonData plugins = root["plugins"];
		for (int i = 0; i < plugins.Count; i++)
		{
			// The cast requires every plugin entry to be a JSON string.
			_plugins.Add((string)plugins[i]);
		}
	}

	public string this[string name]
	{
		get { return GetVariable(name); }
	}

	public bool ContainsVariable(string name)
	{
		return _variables.ContainsKey(name);
	}

	// Null when the variable is absent.
	public string GetVariable(string name)
	{
		string value;
		return _variables.TryGetValue(name, out value) ? value : null;
	}

	public bool GetVariableAsBool(string name)
	{
		string value = GetVariable(name);
		// Only the exact texts "true" and "1" count; a missing variable (null) or "yes" gives
		// false.
		return value == "true" || value == "1";
	}

	public bool IsPluginEnabled(string pluginId)
	{
		// Exact, case-sensitive match against the listed ids.
		return _plugins.Contains(pluginId);
	}
}
