/*
 * Event value that wraps the PlayerMissions entry of a mission that was updated.
 */
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
	public struct MissionUpdated
	{
		public PlayerMissions.MissionEntry mission;
	}
}
