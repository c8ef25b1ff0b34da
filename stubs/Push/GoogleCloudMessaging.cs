// Stand-in for the push-notification SDK (Google Cloud Messaging): remembers and logs the registration; nothing is sent.
using UnityEngine;

public class GoogleCloudMessaging
{
	private static GoogleCloudMessaging _instance;

	public static GoogleCloudMessaging Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GoogleCloudMessaging();
			}
			return _instance;
		}
	}

	// Host only: whether the last Register call asked for notifications.
	public bool Registered { get; private set; }

	public void Register(bool register)
	{
		Registered = register;
		Debug.Log("[Push] Register: " + register);
	}
}
