/*
 * Event payload that pairs a video entry with its video event template.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
    public struct AdEventEvent
    {
        public VideoEntryTO VideoEntry;
        public VideoEventTemplate VideoEvent;
    }
}
