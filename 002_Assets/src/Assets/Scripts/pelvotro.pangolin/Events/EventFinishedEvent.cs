/*
 * Payload that carries the event entry that finished.
 */
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
    public struct EventFinishedEvent
    {
        public EventEntryTO entry;
    }
}
