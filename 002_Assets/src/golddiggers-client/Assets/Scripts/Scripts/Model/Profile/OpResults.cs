namespace pelvotro.pangolin.model
{
	/// <summary>
	/// The value every profile operation's result enum gives to Success (0), to test any of them against.
	/// </summary>
	public static class OpResults
	{
		public const int Success = 0;
	}
}
