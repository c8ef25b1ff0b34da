// The save store's rules: missing keys, typed values across a save and a relaunch, sections kept apart.
using UnityEngine;
using Valbezo.Game;
using Xunit;

public class UserSettingsTests
{
	[Fact]
	public void AMissingKeyIsReportedAndGivesTheDefault()
	{
		using (new TestGame())
		{
			int value = 7;
			// The out value is overwritten with 0 even though it started at 7, so a caller cannot
			// rely on its own default surviving a miss.
			Assert.False(UserSettings.Instance.GetStoredValue(EEnvDict.Game, "neverStored", out value));
			Assert.Equal(0, value);
		}
	}

	[Fact]
	public void ValuesKeepTheirTypeAndSectionAcrossASaveAndARelaunch()
	{
		using (TestGame game = new TestGame())
		{
			UserSettings.Instance.SetStoredValue(EEnvDict.E_LOCAL, "count", 3);
			// The same key in another section is a separate entry.
			UserSettings.Instance.SetStoredValue(EEnvDict.Game, "count", 4);
			UserSettings.Instance.SetStoredValue(EEnvDict.E_LOCAL, "ratio", 0.75f);
			UserSettings.Instance.SetStoredValue(EEnvDict.E_LOCAL, "name", "yeti");
			UserSettings.Instance.SetStoredValue(EEnvDict.E_LOCAL, "flag", true);
			UserSettings.Instance.SetStoredValue(EEnvDict.E_LOCAL, "where", new Vector3(1f, 2f, 3f));
			// Synchronize writes the store to the save and should report no error.
			Assert.Equal(ESaveValbezoError.NoError, UserSettings.Instance.Synchronize());
			game.Launch();

			int local, other;
			float ratio, notAFloat;
			string name;
			bool flag;
			Vector3 where;
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_LOCAL, "count", out local));
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.Game, "count", out other));
			Assert.Equal(3, local);
			Assert.Equal(4, other);
			// "count" was stored as an int, so reading it as a float fails rather than converting
			// it.
			Assert.False(UserSettings.Instance.GetStoredValue(EEnvDict.E_LOCAL, "count", out notAFloat));
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_LOCAL, "ratio", out ratio));
			Assert.Equal(0.75f, ratio);
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_LOCAL, "name", out name));
			Assert.Equal("yeti", name);
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_LOCAL, "flag", out flag));
			Assert.True(flag);
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_LOCAL, "where", out where));
			// A Vector3 comes back with all three parts after the relaunch.
			Assert.Equal(new Vector3(1f, 2f, 3f), where);
		}
	}
}
