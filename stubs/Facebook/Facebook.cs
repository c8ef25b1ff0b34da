// Stand-in for the Facebook SDK: enabled, no network; login is never reached, so there is a session only when the host sets one.
using System;
using System.Collections.Generic;
using UnityEngine;

public class Facebook
{
	private static Facebook _instance;

	// Host only: a session the host gives (none by default) and the pages that session likes.
	public bool SessionValid;
	public readonly HashSet<string> LikedPages = new HashSet<string>();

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
		return true;
	}

	public bool IsSessionValid()
	{
		return SessionValid;
	}

	// A session has every permission it asks for.
	public bool IsPermissionAvailable(string permission)
	{
		return SessionValid;
	}

	public bool IsLiked(string pageId)
	{
		return SessionValid && LikedPages.Contains(pageId);
	}

	public void Login()
	{
		Debug.Log("[Facebook] Login: service not reachable");
	}

	public void Logout()
	{
		Debug.Log("[Facebook] Logout");
		SessionValid = false;
	}

	public void RequestLikes(Action<bool> completionAction, string firstPageId, string secondPageId)
	{
		Debug.Log("[Facebook] RequestLikes: " + (SessionValid ? "answered" : "service not reachable"));
		if (completionAction != null)
		{
			completionAction(SessionValid);
		}
	}
}
