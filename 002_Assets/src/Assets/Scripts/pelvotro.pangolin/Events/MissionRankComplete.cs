/*
 * Payload that carries the mission rank template that completed.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
	public struct MissionRankComplete
	{
		public MissionRankTemplate missionRank;
	}
}
