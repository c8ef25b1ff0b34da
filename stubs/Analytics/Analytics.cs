// Stand-in for the analytics SDK: logs each event and keeps them in memory; nothing is sent.
using System.Collections.Generic;
using UnityEngine;

namespace Valbezo
{
	public class Analytics
	{
		private static Analytics _instance;

		// Host only: every event logged, in order (name, parameters).
		public readonly List<KeyValuePair<string, Dictionary<string, string>>> Events = new List<KeyValuePair<string, Dictionary<string, string>>>();

		public static Analytics instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new Analytics();
				}
				return _instance;
			}
		}

		public void LogEvent(string eventName, Dictionary<string, string> parameters)
		{
			Dictionary<string, string> copy = parameters != null ? new Dictionary<string, string>(parameters) : new Dictionary<string, string>();
			Events.Add(new KeyValuePair<string, Dictionary<string, string>>(eventName, copy));

			List<string> pairs = new List<string>();
			foreach (KeyValuePair<string, string> pair in copy)
			{
				pairs.Add(pair.Key + "=" + pair.Value);
			}
			Debug.Log("[Analytics] " + eventName + " {" + string.Join(", ", pairs.ToArray()) + "}");
		}
	}
}
