// Stage side of the in-game pause and exit. Play code checks InGameScene.Paused itself and MenuYeti sets the time scale
// every frame, so the stage changes are only logged.
namespace Valbezo
{
	public static class InGameStageHelper
	{
		public static void Pause()
		{
			ValbezoDebug.Log("[InGameStageHelper] Pause");
		}

		public static void Resume()
		{
			ValbezoDebug.Log("[InGameStageHelper] Resume");
		}

		public static void StartExit()
		{
			ValbezoDebug.Log("[InGameStageHelper] Start exit");
		}
	}
}
