/*
 * Holds no fields; only its type tells listeners something happened.
 */
namespace pelvotro.pangolin.events
{
	public struct BuffsChangedEvent
	{
	}
}
