/*
 * Event value for a vault unlock, with its template and rewards.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
    public struct VaultUnlockEvent
    {
        public Reward[] rewards;
        public VaultTemplate template;
    }
}
