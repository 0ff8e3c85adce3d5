/*
 * Read-only contract for a player's pending request to join an alliance.
 */
using pelvotro.alliances.model;

namespace pelvotro.alliances
{
	public interface IAllianceMembershipRequest
	{
		string AllianceId { get; }
		string Clide { get; }
		AllianceMembershipRequestState State { get; }
	}
}
