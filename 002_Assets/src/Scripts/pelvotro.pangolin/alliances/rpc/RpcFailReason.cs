namespace pelvotro.alliances.rpc
{
	// Error codes of alliance commands that fail on the client's side (AllianceErrorDisplay shows "alliance-error-<code>").
	public enum RpcFailReason
	{
		ALLIANCE_FULL = 1,
		ALLIANCE_JOIN_FAILED = 2,
		ALLIANCE_JOIN_CANCEL_FAILED = 3
	}
}
