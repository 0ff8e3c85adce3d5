/*
 * Event value for a started reward claim, with the rewards and a user-initiated flag.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
	public struct ServerRewardClaimStartEvent
	{
		public Reward[] Rewards;
		public bool UserInitiated;
	}
}
