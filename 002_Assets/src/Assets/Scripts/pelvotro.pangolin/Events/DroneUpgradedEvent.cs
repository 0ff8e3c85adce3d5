/*
 * Payload that gives the upgraded drone template and the upgrade type.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
    public struct DroneUpgraded
    {
        public DroneTemplate template;
        public UpgradeType type;
    }
}
