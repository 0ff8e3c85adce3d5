/*
 * Carries no data; listeners react to the event's type alone.
 */
namespace pelvotro.pangolin.events
{
	public struct BoxedGachaCountUpdatedEvent
	{
	}
}
