namespace pelvotro.cms.model
{
	/// <summary>State of an A/B test</summary>
	public enum ABTestState
	{
		ABTestDraft = 0,
	}
}
