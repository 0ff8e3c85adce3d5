/*
 * Event value for a finished reward claim; copying the struct shares the same Rewards array.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
	public struct ServerRewardClaimCompleteEvent
	{
		public Reward[] Rewards;
		public bool UserInitiated;
			
	}
}
