// Stand-in for the game-centre SDK's leaderboard row.
namespace Valbezo
{
	public struct RankingRow
	{
		public string username;
		public int rank;
		public string rating;
	}
}
