namespace pelvotro.alliances.rpc
{
	// JOINED an open alliance, REQUESTED_TO_JOIN a closed one (the leader answers), or refused: FULL, or FAILED otherwise.
	public enum JoinAllianceResult
	{
		FAILED = 0,
		JOINED = 1,
		REQUESTED_TO_JOIN = 2,
		FULL = 3
	}
}
