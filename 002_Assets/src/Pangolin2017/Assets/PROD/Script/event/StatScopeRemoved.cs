/*
 * Event value that names the StatScopeType of a removed stat scope.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
	public struct StatScopeRemoved {
		public StatScopeType scope;
	}
}
