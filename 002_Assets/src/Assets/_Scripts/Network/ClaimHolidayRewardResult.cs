namespace pelvotro.pangolin.commands
{
	/// <summary>How a holiday reward claim went (Unknown: no answer).</summary>
	public enum ClaimHolidayRewardResult
	{
		Unknown = 0,
		Success = 1,
		AlreadyClaimed = 2,
		MismatchedProfile = 3,
	}
}
