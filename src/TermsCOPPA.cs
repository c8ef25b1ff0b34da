// The age gate (COPPA): met only for a user who has given an age of 13 or more. This build has no age prompt, so no
// user has given one and the gate stays closed; no setting or saved value opens it.
public class TermsCOPPA
{
	private static TermsCOPPA _instance;

	public static TermsCOPPA Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new TermsCOPPA();
			}
			return _instance;
		}
	}

	public bool IsAgeCriteriaMet()
	{
		return false;
	}
}
