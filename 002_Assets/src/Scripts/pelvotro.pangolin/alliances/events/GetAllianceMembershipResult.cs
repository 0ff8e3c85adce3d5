/*
 * Value-type result payload wrapping a single alliance member reference.
 */
using pelvotro.alliances;
using UnityEngine;

namespace pelvotro.pangolin.events
{
	public struct GetAllianceMembershipResult {
		public IAllianceMember allianceMember;
	}
}
