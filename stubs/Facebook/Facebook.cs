// Stand-in for the Facebook SDK: no network; there is never a session, so login and likes are never reached.
using System;
using UnityEngine;

public class Facebook
{
	private static Facebook _instance;

	public static Facebook Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new Facebook();
			}
			return _instance;
		}
	}

	public bool IsEnabled()
	{
		return false;
	}

	public bool IsSessionValid()
	{
		return false;
	}

	public bool IsPermissionAvailable(string permission)
	{
		return false;
	}

	public bool IsLiked(string pageId)
	{
		return false;
	}

	public void Login()
	{
		Debug.Log("[Facebook] Login: service not reachable");
	}

	public void Logout()
	{
		Debug.Log("[Facebook] Logout");
	}

	public void RequestLikes(Action<bool> completionAction, string firstPageId, string secondPageId)
	{
		Debug.Log("[Facebook] RequestLikes: service not reachable");
		if (completionAction != null)
		{
			completionAction(false);
		}
	}
}
