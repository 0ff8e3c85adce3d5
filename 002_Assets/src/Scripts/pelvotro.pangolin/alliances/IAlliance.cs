/*
 * Contract for the client's copy of one alliance: Load takes an AllianceTO, while LoadMembers and
 * LoadMembershipRequests take the server's member and request arrays, the latter with a next-page
 * token.
 */
using System.Collections.Generic;
using pelvotro.alliances.model;

namespace pelvotro.alliances
{
	public interface IAlliance
	{
		string Id { get; }
		AllianceDataTO Data { get; }
		AllianceDataTO Info { get; }
		AllianceType Type { get; }
		string MembershipRequestsNextPageToken { get; }

		void Load(AllianceTO to);
		void AddMember(IAllianceMember member);
		IEnumerable<IAllianceMember> GetMembers();
		void LoadMembers(AllianceMemberTO[] members);
		IEnumerable<IAllianceMembershipRequest> GetMembershipRequests();
		void LoadMembershipRequests(AllianceMemberTO[] requests, string nextPageToken);
	}
}
