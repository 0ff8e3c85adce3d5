/*
 * Payload that carries the event entry that was hidden.
 */
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
	public struct EventHiddenEvent
	{
		public EventEntryTO entry;
	}
}
