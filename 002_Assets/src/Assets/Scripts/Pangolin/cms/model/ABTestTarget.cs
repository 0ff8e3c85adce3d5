namespace pelvotro.cms.model
{
	/// <summary>Which players an A/B test allocates</summary>
	public enum ABTestTarget
	{
		ABTestNewUsers = 0,
	}
}
