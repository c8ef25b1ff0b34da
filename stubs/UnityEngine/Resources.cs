// Stand-in for the Unity engine: Resources.Load from Engine.ResourceFolders (text files as TextAsset, JSON as ScriptableObject) and TextAsset.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using LitJson;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		readonly byte[] _bytes;
		public TextAsset(string text) { _bytes = Encoding.UTF8.GetBytes(text); }
		internal TextAsset(byte[] bytes) { _bytes = bytes; }
		public string text { get { return Encoding.UTF8.GetString(_bytes); } }
		public byte[] bytes { get { return (byte[])_bytes.Clone(); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		static readonly string[] _extensions = { ".txt", ".xml", ".bytes", ".json" };
		static readonly Dictionary<string, Object> _cache = new Dictionary<string, Object>();

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			foreach (string folder in Engine.ResourceFolders)
				foreach (string ext in _extensions)
				{
					string file = Path.Combine(folder, path + ext);
					if (!File.Exists(file)) continue;
					Object asset;
					if (!_cache.TryGetValue(file, out asset))
					{
						// A .json file loads as a ScriptableObject here, while Unity loads a .json
						// file under Resources as a TextAsset.
						asset = ext == ".json" ? (Object)Serializer.ReadScriptableObject(File.ReadAllText(file)) : new TextAsset(File.ReadAllBytes(file));
						asset.name = Path.GetFileName(path);
						_cache[file] = asset;
					}
					if (systemTypeInstance.IsInstanceOfType(asset)) return asset;
				}
			return null;
		}
		/// <summary>
		/// This method does nothing in this stub and returns void, while Unity unloads assets that
		/// are no longer referenced and returns an AsyncOperation.
		/// </summary>
		public static void UnloadUnusedAssets() { }
		internal static void ClearCache() { _cache.Clear(); }
	}
}
