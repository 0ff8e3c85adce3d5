/*
 * Payload that carries the event entry that was shown.
 */
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
    public struct EventShownEvent
    {
        public EventEntryTO entry;
    }
}
