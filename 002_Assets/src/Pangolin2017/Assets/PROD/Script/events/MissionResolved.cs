/*
 * Event value that wraps the PlayerMissions entry of a mission that was resolved.
 */
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
	public struct MissionResolved
	{
		public PlayerMissions.MissionEntry mission;
	}
}
