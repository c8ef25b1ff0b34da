// Stand-in for the game-centre SDK's enums: call results, native UIs and the ranking population filter.
namespace Valbezo
{
	public enum EUserGameCenterResult
	{
		E_USER_GAME_CENTER_RESULT_OK,
		E_USER_GAME_CENTER_RESULT_FAILED,
	}

	public enum EUserGameCenterSytemUI
	{
		E_USER_GAME_CENTER_SYSTEM_UI_ACHIEVEMENTS,
		E_USER_GAME_CENTER_SYSTEM_UI_LEADERBOARDS,
		E_USER_GAME_CENTER_SYSTEM_UI_SWITCHOVER,
	}

	public enum ERankingPopulationFilter
	{
		E_NONE,
	}
}
