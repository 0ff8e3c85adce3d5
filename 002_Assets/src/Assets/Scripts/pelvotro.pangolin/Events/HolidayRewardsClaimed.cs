/*
 * An event payload holding a holiday's config, a tier index and a HolidayRewardTier.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
    public struct HolidayRewardsClaimed
    {
        public HolidayConfig holiday;
        public int tierIndex;
        public HolidayRewardTier rewardTier;
    }
}
