// Boot, money on start and save on quit, through ValbezoGameInitializer/ValbezoGame as the start builds them.
using System.IO;
using UnityEngine;
using Valbezo;
using Valbezo.Game;
using Xunit;

public class StartupTests
{
	// The main menu, which loads after the start-up objects, gives the first start's coins.
	private const int StartCoins = 40;
	/// <summary>
	/// Sets the debug money-on-start variable. Each test puts its own value, a number or a word, in
	/// place of the @.
	/// </summary>
	private const string MoneyConfig = "{\"variables\": {\"com.valbezo.game.debug.moneyOnStart\": \"@\"}, \"plugins\": []}";

	[Fact]
	public void BootOnAFreshSaveInitialisesOnceAndStoresTheDefaults()
	{
		using (TestGame game = new TestGame())
		{
			Assert.Equal(1, game.Count("[ValbezoGame] Awake"));
			// Awake and the initialisation callback each run exactly once.
			Assert.Equal(1, game.Count("[ValbezoGame] Triggering onInitializationDone"));
			Assert.True(((Loader)Object.FindObjectOfType(typeof(Loader))).IsDone);
			// On a fresh save, notifications start on and register at boot.
			Assert.True(GoogleCloudMessaging.Instance.Registered);
			float music;
			// The default music volume, 0.5, is written to the store at boot.
			Assert.True(UserSettings.Instance.GetStoredValue(EEnvDict.E_SETTINGS, "MusicVolume", out music));
			Assert.Equal(0.5f, music);
			game.Host.Wait(3f);
			// After 3 s, the UI camera's source plays at that stored volume.
			Assert.Equal(0.5f, NavigationManager.Instance.GetComponentInChildren<UICamera>().GetComponent<AudioSource>().volume);
			// No age was given, so the ads are not initialised.
			Assert.Contains("[COPPA] User does not meet age criteria.", game.Log);
			Assert.True(UserGameCenter.Instance.IsInitialized());
			// On a fresh save the bubble stays off. After a save is read, the quit test expects it
			// on.
			Assert.False(ValbezoGame.CanDisplayBubble);

			// The no-ads item is hooked: owning it turns the ads off.
			Assert.True(Ads.IsEnable);
			// Owning the no-ads item turns ads off straight away.
			Shop.Instance.GetGameItem("NoAdvertisementItem").Give(1);
			Assert.False(Ads.IsEnable);
		}
	}

	[Fact]
	public void ASecondInitializerAddsNoSecondGame()
	{
		using (TestGame game = new TestGame())
		{
			ValbezoGameInitializer first = (ValbezoGameInitializer)Object.FindObjectOfType(typeof(ValbezoGameInitializer));
			// A second initializer with the same prefab, as a reloaded scene would add.
			new GameObject("Reloaded").AddComponent<ValbezoGameInitializer>().valbezoGamePrefab = first.valbezoGamePrefab;
			game.Host.Wait(0.1f);
			Assert.Single(Object.FindObjectsOfType<ValbezoGame>());
			Assert.Contains("ValbezoGame has already been instanciated", game.Log);
		}
	}

	[Fact]
	public void MoneyOnStartIsGivenOnce()
	{
		using (TestGame game = new TestGame(MoneyConfig.Replace("@", "500")))
		{
			// Worked through: 40 + 500 gives 540.
			Assert.Equal(StartCoins + 500, Shop.Instance.CurrentMoney);
			game.Host.Quit();
			game.Launch();
			// After the relaunch it is still 540, and the log says the coins were already given.
			Assert.Equal(StartCoins + 500, Shop.Instance.CurrentMoney);
			Assert.Contains("Has already got free coins.", game.Log);
		}
	}

	[Fact]
	public void AnUnparsableMoneyOnStartGivesNone()
	{
		using (TestGame game = new TestGame(MoneyConfig.Replace("@", "lots")))
		{
			Assert.Equal(StartCoins, Shop.Instance.CurrentMoney);
			// "lots" cannot be parsed, so only the 40 start coins are given.
			Assert.Contains("Can't parse value of \"com.valbezo.game.debug.moneyOnStart\"", game.Log);
		}
	}

	[Fact]
	public void QuitWritesTheSaveAndTheNextLaunchReadsItBack()
	{
		using (TestGame game = new TestGame())
		{
			// On a fresh save nothing has been loaded yet.
			Assert.Equal(ESaveValbezoError.E_SAVE_NOTINITIALIZED, UserSettings.Instance.ResLoadInfo);
			UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS, "MusicVolume", 0.25f);
			UserSettings.Instance.SetStoredValue(EEnvDict.E_SETTINGS, "AndroidNotification", false);
			// The quit command writes save.json into the save folder.
			game.Host.Execute("quit");
			Assert.True(File.Exists(Path.Combine(game.Options.SaveFolder, "save.json")));

			game.Launch();
			// The relaunch reads it back without error. The music at 0.25 and notifications off
			// both come from the file.
			Assert.Equal(ESaveValbezoError.NoError, UserSettings.Instance.ResLoadInfo);
			Assert.True(ValbezoGame.CanDisplayBubble);
			Assert.False(GoogleCloudMessaging.Instance.Registered);
			game.Host.Wait(3f);
			Assert.Equal(0.25f, NavigationManager.Instance.GetComponentInChildren<UICamera>().GetComponent<AudioSource>().volume);
		}
	}
}
