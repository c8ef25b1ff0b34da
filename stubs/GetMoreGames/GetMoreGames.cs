// Stand-in for the cross-promotion ("get more games") plug-in: disabled unless the host enables it; displaying it only logs.
using UnityEngine;

public class GetMoreGames
{
	private static GetMoreGames _instance;

	// Host only.
	public bool Enabled;

	public static GetMoreGames instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new GetMoreGames();
			}
			return _instance;
		}
	}

	public bool IsEnabled()
	{
		return Enabled;
	}

	public void DisplayGMG()
	{
		Debug.Log("[GetMoreGames] DisplayGMG");
	}
}
