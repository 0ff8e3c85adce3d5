using System.Collections.Generic;
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.Logic
{
    /// <summary>
    /// Fires CrossedTierThreshold when the live score passes the score at the bottom rank of a
    /// reward tier the player is not already in.
    /// </summary>
    public class HolidayTierTracker : ITickable
    {
        private ScoreTracker scoreTracker;
        private GameSessionModel gameSession;
        private HolidayConfig holidayConfig;
        private ILeaderboardModel leaderboardModel;

        private long prevScore;
        
        /// <summary>
        /// Sorted ascending by score, so thresholds are reached in list order.
        /// </summary>
        private readonly List<TierThreshold> tierThresholds = new List<TierThreshold>(16);
        
        //index of the next tier threshold to be beaten (if index >= count then nothing to beat, end leaderboard is set in stone)
        private int nextTierThresholdToBeatIndex = -1;
        
        public readonly Command<TierThreshold> CrossedTierThreshold = new Command<TierThreshold>();
    
        public struct TierThreshold
        {
            public LeagueRoomEntryModel bottomEntry;
            public int tierIndex;
        }

        /// <summary>
        /// Skips tiers whose bottom rank is beyond the loaded entries. With no leaderboard or
        /// holiday config the list stays empty and Tick does nothing.
        /// </summary>
        internal void Init(ScoreTracker scoreTracker, ILeaderboardModel leaderboardModel_,
            HolidayConfig holidayConfig_, PlayerProfile player)
        {
            this.leaderboardModel = leaderboardModel_;
            this.holidayConfig = holidayConfig_;
            this.scoreTracker = scoreTracker;

            tierThresholds.Clear();
            // Baseline for the crossing test in Tick.
            prevScore = scoreTracker.TotalScore;

            if (leaderboardModel != null && holidayConfig != null)
            {
                //collect tier indexes that we can, snag the bottom leaderboard place for later,
                //  that will help to plot competitive times directly from the leaderboard score table
                var tiersCount = holidayConfig.mechanics.rewardTiers.Length;

                for (var tierIndex = 0; tierIndex < tiersCount; tierIndex++)
                {
                    HolidayRewardTier tier = holidayConfig.mechanics.rewardTiers[tierIndex];
                    var tierBottomIndex = tier.rankBottom - 1;
                    
                    //ensure the leaderboard entry is present
                    if (tierBottomIndex < leaderboardModel.Entries.Count)
                    {
                        //if we're not currently in this tier + that bottom tier has a score
                        var userPlace = player.Holidays.LeaderboardPosition + 1; //keep this one indexed in the rank word which uses human numbers
                        if (userPlace > tier.rankBottom)
                        {
                            LeagueRoomEntryModel bottomEntry = leaderboardModel.Entries[tierBottomIndex];
                            tierThresholds.Add(new TierThreshold(){tierIndex = tierIndex, bottomEntry = bottomEntry});
                        }
                    }
                }

                //order from low score to high score
                tierThresholds.Sort((a, b) => a.bottomEntry.Score.CompareTo(b.bottomEntry.Score));
            }

            nextTierThresholdToBeatIndex = 0;
        }
    
        public void Tick(float deltaTime)
        {
            var playerScore = scoreTracker.TotalScore;

            // Several thresholds can be passed in one tick. They are checked in order, stopping at
            // the first one not crossed.
            while (nextTierThresholdToBeatIndex < tierThresholds.Count)
            {
                TierThreshold tierThreshold = tierThresholds[nextTierThresholdToBeatIndex];
                long target = tierThreshold.bottomEntry.Score;

                // A crossing means moving from at or below the target to above it, e.g. 90 then
                // 110 crosses 100.
                if (playerScore > target && prevScore <= target)
                {
                    // Thresholds of zero or less advance the index without firing.
                    if (target > 0)
                    {
                        CrossedTierThreshold.Fire(tierThreshold);
                    }

                    nextTierThresholdToBeatIndex++;
                }
                else
                {
                    break;
                }
            }

            // Updated every tick, so each crossing is seen once.
            prevScore = playerScore;
        }
    }
}
