/*
 * Payload of a chest template, its rewards, and whether the user started it.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
    public struct ChestAwardingEvent
    {
        public ChestTemplate ChestTemplate;
        public Reward[] Rewards;
        public bool UserInitiated;
    }
}
