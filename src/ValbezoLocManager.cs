// Localisation: texts by key from the current language's table (Resources "Localization/<language>", JSON key -> text).
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public static class ValbezoLocManager
{
	public enum AvailableLanguages
	{
		eEN = 10,
		eFR = 14,
		eDE = 15,
		eIT = 21,
		eBR = 28,
		eRU = 30,
		eES = 34,
	}

	private static AvailableLanguages _currentLanguage = AvailableLanguages.eEN;
	private static Dictionary<string, string> _table;

	// The text for the key, or the key itself when the table lacks it.
	public static string GetLocalisation(string key)
	{
		if (_table == null)
		{
			LoadTable();
		}
		string text;
		return key != null && _table.TryGetValue(key, out text) ? text : key;
	}

	// reloadNow: load the new language's table at once rather than at the next text asked for.
	public static void ForceCurrentLanguage(AvailableLanguages language, bool reloadNow)
	{
		ValbezoDebug.Log("[Loc] Language forced to " + language);
		_currentLanguage = language;
		_table = null;
		if (reloadNow)
		{
			LoadTable();
		}
	}

	public static AvailableLanguages GetCurrentLanguage()
	{
		return _currentLanguage;
	}

	// A language without a table shows the English texts.
	private static void LoadTable()
	{
		_table = new Dictionary<string, string>();
		TextAsset file = Resources.Load("Localization/" + _currentLanguage) as TextAsset;
		if (file == null)
		{
			file = Resources.Load("Localization/" + AvailableLanguages.eEN) as TextAsset;
		}
		if (file == null)
		{
			ValbezoDebug.LogError("[Loc] No localisation table found");
			return;
		}
		JsonData texts = JsonMapper.ToObject(file.text);
		foreach (string key in texts.Keys)
		{
			_table[key] = (string)texts[key];
		}
	}
}
