/*
 * Payload that carries the mission rank template that started.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
	public struct MissionRankStarted
	{
		public MissionRankTemplate missionRank;
	}
}
