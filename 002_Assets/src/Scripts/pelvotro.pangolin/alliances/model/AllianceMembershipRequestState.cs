namespace pelvotro.alliances.model
{
	// A request to join that the leader hasn't answered yet; the screens name it Pending and Active.
	public enum AllianceMembershipRequestState
	{
		Pending = 0,
		Active = Pending
	}
}
