// The save store's sections (UserSettings).
namespace Valbezo.Game
{
	// Keys that several classes read and write, by section:
	//   E_SETTINGS             the settings and tutorial flags (SoundVolume, MusicVolume, AndroidNotification,
	//                          hasFinishedTutoShop, hasFinishedTutoWinFirst)
	//   E_ENV_USER_PREFERENCES the player's progress and statistics (playerLevelIndex, totalXp, E_MISSION_EASYHighScore,
	//                          ShouldLaunchRaterInMenu, the rate-app tier flags, AcceptedRateThisApp, BestTime,
	//                          NumberGamedPlayed, NumberClimbersKilledMax, MissionsAchieved, CollectionsFinish, TotalScore,
	//                          ClimbersFreezeAchievement4)
	public enum EEnvDict
	{
		E_LOCAL,
		E_SETTINGS,
		E_ENV_USER_PREFERENCES,
		E_ENV_DEVICE_WIDE,
		Game,
		ePlayer,
	}
}
