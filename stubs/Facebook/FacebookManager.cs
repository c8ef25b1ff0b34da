// Stand-in for the Facebook SDK's session events: declared for listeners, never raised (no session here).
using System;

public class FacebookManager
{
	public static event Action loginSucceededEvent;
	public static event Action loggedOutEvent;
}
