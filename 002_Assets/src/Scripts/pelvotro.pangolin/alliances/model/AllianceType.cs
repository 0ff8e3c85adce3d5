namespace pelvotro.alliances.model
{
	// Who may join: anyone (Open), or those the leader accepts (Closed). The create screen names them Public and OnRequest.
	public enum AllianceType
	{
		Open = 0,
		Closed = 1,
		Public = Open,
		OnRequest = Closed
	}
}
