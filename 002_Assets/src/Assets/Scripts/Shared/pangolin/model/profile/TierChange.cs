namespace pelvotro.pangolin.common
{
	/// <summary>
	/// Fired on the profile's bus when the player's league tier changes.
	/// </summary>
	public struct TierChange
	{
		public long TierDelta;
	}
}
