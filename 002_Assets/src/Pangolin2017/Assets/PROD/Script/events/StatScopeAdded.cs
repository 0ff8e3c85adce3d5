/*
 * Event value that names the StatScopeType of a stat scope that was added.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
	public struct StatScopeAdded {
		public StatScopeType scope;
	}
}
