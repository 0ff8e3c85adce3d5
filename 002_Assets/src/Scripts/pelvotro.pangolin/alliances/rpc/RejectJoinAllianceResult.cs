/*
 * Result codes for rejecting a join request; 0 is the only one.
 */
namespace pelvotro.alliances.rpc
{
	public enum RejectJoinAllianceResult
	{
		REJECTED = 0
	}
}
