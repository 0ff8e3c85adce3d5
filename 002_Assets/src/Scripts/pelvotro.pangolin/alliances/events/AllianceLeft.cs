/*
 * Value-type event payload pairing an alliance with an alliance member.
 */
using pelvotro.alliances;
using pelvotro.pangolin.alliances;
using UnityEngine;

namespace pelvotro.pangolin.alliances.events
{
	public struct AllianceLeft{
		public IAlliance alliance;
		public IAllianceMember allianceMember;
	}
}
