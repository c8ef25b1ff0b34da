// The age gate (COPPA): met only when the user has given an age of 13 or more; no age given means not met.
using Valbezo.Game;

public class TermsCOPPA
{
	private const string AgeKey = "COPPAAge";
	private const int MinimumAge = 13;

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
		int age;
		return UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, AgeKey, out age) && age >= MinimumAge;
	}
}
