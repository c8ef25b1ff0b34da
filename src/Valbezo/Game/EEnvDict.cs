// The save store's sections (UserSettings).
namespace Valbezo.Game
{
	// The game's files named one store under several names (a key written under one name and read
	// under another); each group became one member and every use in the tree was pointed at it:
	//   E_SETTINGS             <- E_SETTINGS, Settings, USER, E_ENV_USER_WIDE, General, NODE, FTUE, E_TUTO
	//                             (SoundVolume, MusicVolume, AndroidNotification, hasFinishedTutoShop,
	//                             hasFinishedTutoWinFirst join them)
	//   E_ENV_USER_PREFERENCES <- E_ENV_USER_PREFERENCES, E_USER, eEnvDict_Debug, E_ENV_USER, E_TYPE_CUSTOM,
	//                             GENERAL, ED_USER, E_ENV_DICT_PLAYER, E_ENV_DICT_MISSIONS, LydiaStorage,
	//                             Statistics, E_CHAR_SCREEN_DESIGN
	//                             (playerLevelIndex, totalXp, E_MISSION_EASYHighScore, ShouldLaunchRaterInMenu,
	//                             the rate-app tier flags, AcceptedRateThisApp, BestTime, NumberGamedPlayed,
	//                             NumberClimbersKilledMax, MissionsAchieved, CollectionsFinish, TotalScore,
	//                             ClimbersFreezeAchievement4 join them)
	//   E_LOCAL, E_ENV_DEVICE_WIDE, Game, ePlayer: no key joins them to another name.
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
