/*
 * Payload that carries the event entry that started.
 */
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
    public struct EventStartedEvent
    {
        public EventEntryTO entry;
    }
}
