/*
 * Payload that names the drone template that was unlocked.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
    public struct DroneUnlockedEvent
    {
        public DroneTemplate DroneTemplate;

    }
}
