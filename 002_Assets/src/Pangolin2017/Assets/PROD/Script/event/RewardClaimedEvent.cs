/*
 * Carries no data; the event's type is all listeners get.
 */
namespace pelvotro.pangolin.events
{
	public struct RewardClaimedEvent
	{
	}
}
