/*
 * Payload of a ranked-up drone template and its star count.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
    public struct DroneRankedUpEvent
    {
        public DroneTemplate    DroneTemplate;
        public int              stars;
    }
}
