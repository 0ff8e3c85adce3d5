/*
 * Lists leaderboard kinds; Global is the only member and is also the default value.
 */
namespace pelvotro.pangolin.model
{
	public enum LeaderboardType
	{
		Global
	}
}
