/*
 * Result codes for accepting a join request; 0 is the only one.
 */
namespace pelvotro.alliances.rpc
{
	public enum AcceptJoinAllianceResult
	{
		ACCEPTED = 0
	}
}
