// The save store: typed values by key in each EEnvDict section, kept in a JSON file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

namespace Valbezo.Game
{
	public class UserSettings
	{
		private static UserSettings _instance;

		/// <summary>
		/// One key-value table per section, made on first use by Section; values are boxed int,
		/// float, string, bool or Vector3, the only types the setters accept.
		/// </summary>
		private readonly Dictionary<EEnvDict, Dictionary<string, object>> _sections = new Dictionary<EEnvDict, Dictionary<string, object>>();
		/// <summary>
		/// NOTINITIALIZED until Load finds a file; Load then sets NoError or E_SAVE_CORRUPTED, and
		/// Clear puts it back to NOTINITIALIZED.
		/// </summary>
		private ESaveValbezoError _resLoadInfo = ESaveValbezoError.E_SAVE_NOTINITIALIZED;

		public static UserSettings Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new UserSettings();
					// The file is read on first access, so stored values exist before any getter
					// runs.
					_instance.Load();
				}
				return _instance;
			}
		}

		public static string SaveFilePath
		{
			get { return Path.Combine(Application.persistentDataPath, "save.json"); }
		}

		public ESaveValbezoError ResLoadInfo
		{
			get { return _resLoadInfo; }
		}

		/// <summary>
		/// No conversion between types: a value stored as int, read through the float overload,
		/// gives false and 0.
		/// </summary>
		public bool GetStoredValue(EEnvDict dict, string key, out int value) { return Get(dict, key, out value); }
		public bool GetStoredValue(EEnvDict dict, string key, out float value) { return Get(dict, key, out value); }
		public bool GetStoredValue(EEnvDict dict, string key, out string value) { return Get(dict, key, out value); }
		public bool GetStoredValue(EEnvDict dict, string key, out bool value) { return Get(dict, key, out value); }
		public bool GetStoredValue(EEnvDict dict, string key, out Vector3 value) { return Get(dict, key, out value); }

		/// <summary>
		/// A set replaces whatever was under the key, even a value of another type, and stays in
		/// memory only until Synchronize writes the file.
		/// </summary>
		public void SetStoredValue(EEnvDict dict, string key, int value) { Section(dict)[key] = value; }
		public void SetStoredValue(EEnvDict dict, string key, float value) { Section(dict)[key] = value; }
		public void SetStoredValue(EEnvDict dict, string key, string value) { Section(dict)[key] = value; }
		public void SetStoredValue(EEnvDict dict, string key, bool value) { Section(dict)[key] = value; }
		public void SetStoredValue(EEnvDict dict, string key, Vector3 value) { Section(dict)[key] = value; }

		public ESaveValbezoError Synchronize()
		{
			try
			{
				string path = SaveFilePath;
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				File.WriteAllText(path, ToJson());
			}
			catch (Exception e)
			{
				// Any failure in creating the folder or writing the file ends here; the in-memory
				// values are kept, so a later Synchronize can still write them.
				ValbezoDebug.LogError("[UserSettings] Could not write the save file: " + e.Message);
				return ESaveValbezoError.E_SAVE_WRITE_FAILED;
			}
			return ESaveValbezoError.NoError;
		}

		public void Save()
		{
			// The result of Synchronize is dropped, so a failed write shows only in the log.
			Synchronize();
		}

		public void Restore()
		{
			// Rereads the file, dropping every change not yet written.
			Load();
		}

		// No cloud service exists: every cloud request ends at once, not reached.
		public void SaveOnCloud(Action<ESaveValbezoError> onFinished, Action<SaveDataReadOnlyWrapper, SaveDataReadOnlyWrapper, AConflictIdentity> onConflict)
		{
			CloudNotReached(onFinished);
		}

		public void LoadFromCloud(Action<ESaveValbezoError> onFinished, Action<SaveDataReadOnlyWrapper, SaveDataReadOnlyWrapper, AConflictIdentity> onConflict)
		{
			CloudNotReached(onFinished);
		}

		public void ResolveCloudConflict(SaveDataReadOnlyWrapper kept, AConflictIdentity conflict, Action<ESaveValbezoError> onFinished, Action<SaveDataReadOnlyWrapper, SaveDataReadOnlyWrapper, AConflictIdentity> onConflict)
		{
			CloudNotReached(onFinished);
		}

		// Empties the store (the save file is gone: UserSettingsSerialization.CleanSave).
		public void Clear()
		{
			// Only memory is emptied; a Synchronize after this writes a file with no sections.
			_sections.Clear();
			_resLoadInfo = ESaveValbezoError.E_SAVE_NOTINITIALIZED;
		}

		private void CloudNotReached(Action<ESaveValbezoError> onFinished)
		{
			ValbezoDebug.Log("[UserSettings] Cloud save not reached");
			// A null callback is allowed; the result is then only logged.
			if (onFinished != null)
			{
				onFinished(ESaveValbezoError.E_CLOUD_NOT_REACHED);
			}
		}

		private Dictionary<string, object> Section(EEnvDict dict)
		{
			Dictionary<string, object> section;
			// Reads come through here too, so a lookup in an unused section adds an empty one,
			// which ToJson then writes as an empty object.
			if (!_sections.TryGetValue(dict, out section))
			{
				section = new Dictionary<string, object>();
				_sections[dict] = section;
			}
			return section;
		}

		// True only when the key holds a value of the asked type.
		private bool Get<T>(EEnvDict dict, string key, out T value)
		{
			object stored;
			// A null key gives false instead of reaching the dictionary, which would throw; a
			// stored null string also gives false, as null never passes the type test.
			if (key != null && Section(dict).TryGetValue(key, out stored) && stored is T)
			{
				value = (T)stored;
				return true;
			}
			value = default(T);
			return false;
		}

		private void Load()
		{
			// Emptied first, so a missing or unreadable file leaves an empty store, not the
			// previous values.
			_sections.Clear();
			string path = SaveFilePath;
			if (!File.Exists(path))
			{
				_resLoadInfo = ESaveValbezoError.E_SAVE_NOTINITIALIZED;
				return;
			}
			try
			{
				JsonData root = JsonMapper.ToObject(File.ReadAllText(path));
				foreach (string sectionName in root.Keys)
				{
					// Section names must spell an EEnvDict member exactly; an unknown name throws,
					// and the whole file counts as corrupted.
					EEnvDict dict = (EEnvDict)Enum.Parse(typeof(EEnvDict), sectionName);
					JsonData entries = root[sectionName];
					foreach (string key in entries.Keys)
					{
						Section(dict)[key] = FromJson(entries[key]);
					}
				}
				_resLoadInfo = ESaveValbezoError.NoError;
			}
			catch (Exception e)
			{
				ValbezoDebug.LogError("[UserSettings] Could not read the save file: " + e.Message);
				// Drops the sections read before the failure, so nothing half-loaded remains.
				_sections.Clear();
				_resLoadInfo = ESaveValbezoError.E_SAVE_CORRUPTED;
			}
		}

		// Each value is an object naming its type: {"int": 3}, {"float": 0.5}, {"string": "a"}, {"bool": true},
		// {"Vector3": {"x": 1, "y": 2, "z": 3}}.
		private string ToJson()
		{
			JsonWriter writer = new JsonWriter();
			writer.PrettyPrint = true;
			writer.WriteObjectStart();
			foreach (KeyValuePair<EEnvDict, Dictionary<string, object>> section in _sections)
			{
				writer.WritePropertyName(section.Key.ToString());
				writer.WriteObjectStart();
				foreach (KeyValuePair<string, object> entry in section.Value)
				{
					writer.WritePropertyName(entry.Key);
					writer.WriteObjectStart();
					object v = entry.Value;
					if (v is int)
					{
						writer.WritePropertyName("int");
						writer.Write((int)v);
					}
					else if (v is float)
					{
						writer.WritePropertyName("float");
						writer.Write((double)(float)v);
					}
					else if (v is bool)
					{
						writer.WritePropertyName("bool");
						writer.Write((bool)v);
					}
					else if (v is Vector3)
					{
						Vector3 vec = (Vector3)v;
						writer.WritePropertyName("Vector3");
						writer.WriteObjectStart();
						writer.WritePropertyName("x");
						writer.Write((double)vec.x);
						writer.WritePropertyName("y");
						writer.Write((double)vec.y);
						writer.WritePropertyName("z");
						writer.Write((double)vec.z);
						writer.WriteObjectEnd();
					}
					else
					{
						// Every other value is written as a string; through the setters only
						// strings reach here.
						writer.WritePropertyName("string");
						writer.Write((string)v);
					}
					writer.WriteObjectEnd();
				}
				writer.WriteObjectEnd();
			}
			writer.WriteObjectEnd();
			return writer.ToString();
		}

		private static object FromJson(JsonData entry)
		{
			if (entry.ContainsKey("int"))
			{
				return (int)entry["int"];
			}
			if (entry.ContainsKey("float"))
			{
				return (float)ToDouble(entry["float"]);
			}
			if (entry.ContainsKey("bool"))
			{
				return (bool)entry["bool"];
			}
			if (entry.ContainsKey("Vector3"))
			{
				JsonData vec = entry["Vector3"];
				return new Vector3((float)ToDouble(vec["x"]), (float)ToDouble(vec["y"]), (float)ToDouble(vec["z"]));
			}
			JsonData text = entry["string"];
			// A JSON null under "string" comes back as null, which Get then treats as absent.
			return text == null ? null : (string)text;
		}

		private static double ToDouble(JsonData number)
		{
			// LitJson holds a number as int, long or double by how it was written, and each cast
			// matches only the held kind, so a hand-written 2 reads as int and widens to 2.0.
			if (number.IsInt)
			{
				return (int)number;
			}
			if (number.IsLong)
			{
				return (long)number;
			}
			return (double)number;
		}
	}
}
