namespace pelvotro.pangolin.commands
{
	/// <summary>Whether the final position of a holiday leaderboard group could be given (Unknown: no answer).</summary>
	public enum FinalHolidayLeaderboardPositionResult
	{
		Unknown = 0,
		Success = 1,
		AlreadyApplied = 2,
	}
}
