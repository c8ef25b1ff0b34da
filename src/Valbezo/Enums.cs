/*
 * Identifier enums for two achievement and leaderboard sets. The BFF leaderboards cover easy
 * campaign, hard campaign and survival, while the Yeti set has only survival. Each set numbers
 * twelve achievements, with ordinals starting at zero.
 */
namespace Valbezo
{
	public enum ELeaderboardsBFF
	{
		E_LEADERBOARD_CAMPAIGN_EASY,
		E_LEADERBOARD_CAMPAIGN_HARD,
		E_LEADERBOARD_SURVIVAL
	}
	
	public enum EAchievementsBFF
	{
		E_ACHIEVEMENT_01,
		E_ACHIEVEMENT_02,
		E_ACHIEVEMENT_03,
		E_ACHIEVEMENT_04,
		E_ACHIEVEMENT_05,
		E_ACHIEVEMENT_06,
		E_ACHIEVEMENT_07,
		E_ACHIEVEMENT_08,
		E_ACHIEVEMENT_09,
		E_ACHIEVEMENT_10,
		E_ACHIEVEMENT_11,
		E_ACHIEVEMENT_12,
	}
	
	public enum ELeaderboardsYeti
	{
		E_LEADERBOARD_SURVIVAL
	}
	
	public enum EAchievementsYeti
	{
		E_ACHIEVEMENT_01,
		E_ACHIEVEMENT_02,
		E_ACHIEVEMENT_03,
		E_ACHIEVEMENT_04,
		E_ACHIEVEMENT_05,
		E_ACHIEVEMENT_06,
		E_ACHIEVEMENT_07,
		E_ACHIEVEMENT_08,
		E_ACHIEVEMENT_09,
		E_ACHIEVEMENT_10,
		E_ACHIEVEMENT_11,
		E_ACHIEVEMENT_12,
	}
}
