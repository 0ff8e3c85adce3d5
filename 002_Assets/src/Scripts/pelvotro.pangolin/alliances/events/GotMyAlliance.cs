/*
 * Value-type event payload wrapping a single alliance reference.
 */
using pelvotro.alliances;
using UnityEngine;

namespace pelvotro.pangolin.alliances.events
{
	public struct GotMyAlliance {
		public IAlliance alliance;
	}
}
