using pelvotro.alliances;
using UnityEngine;

namespace pelvotro.pangolin.alliances.events
{
	public struct GetAllianceMembershipResult {
		public IAllianceMember allianceMember;
	}
}
