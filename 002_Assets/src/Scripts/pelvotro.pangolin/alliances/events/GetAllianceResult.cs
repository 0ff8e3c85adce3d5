/*
 * Value-type result payload wrapping a single alliance reference.
 */
using pelvotro.alliances;
using UnityEngine;

namespace pelvotro.pangolin.alliances.events
{
	public struct GetAllianceResult {
		public IAlliance alliance;
	}
}
