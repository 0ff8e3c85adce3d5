/*
 * An empty struct whose type alone signals the event.
 */
namespace pelvotro.pangolin.events
{
	public struct SubscriptionAddedEvent
	{
	}
}
