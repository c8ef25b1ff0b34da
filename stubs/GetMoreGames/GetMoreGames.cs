// Stand-in for the cross-promotion ("get more games") plug-in: enabled; displaying it only logs.
using UnityEngine;

public class GetMoreGames
{
	private static GetMoreGames _instance;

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
		return true;
	}

	public void DisplayGMG()
	{
		Debug.Log("[GetMoreGames] DisplayGMG");
	}
}
