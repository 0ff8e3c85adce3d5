/*
 * Contract with one method that reports how many times a given Reward was already claimed.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.model
{
    public interface IRewardCounter
    {
        int GetNumRewardsAlreadyClaimed(Reward reward);
    }
}
