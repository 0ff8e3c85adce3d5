/*
 * Value-type event payload carrying a single alliance reference.
 */
using pelvotro.alliances;
using UnityEngine;

namespace pelvotro.pangolin.alliances.events
{
	public struct AllianceJoined{
		public IAlliance alliance;
	}
}
