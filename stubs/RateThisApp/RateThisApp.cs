// Stand-in for the app-rating plug-in: always enabled; launching it only opens the store page URL.
using UnityEngine;

namespace Valbezo
{
	public class RateThisApp
	{
		private const string StoreUrl = "market://details?id=com.valbezo.game";

		private static RateThisApp _instance;

		public static RateThisApp Instance
		{
			get
			{
				if (_instance == null)
				{
					_instance = new RateThisApp();
				}
				return _instance;
			}
		}

		public bool IsEnable()
		{
			return true;
		}

		public void LaunchRateThisApp()
		{
			Debug.Log("[RateThisApp] Launch");
			Application.OpenURL(StoreUrl);
		}
	}
}
