/*
 * Carries no data; only the type tells listeners what happened.
 */
namespace pelvotro.pangolin.events
{
	public struct SubscriptionRemovedEvent
	{
	}
}
