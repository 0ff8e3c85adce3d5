/*
 * Keeps one BoxedGachaRecordTO per SpecifiedIndex chest, each holding a count per reward id,
 * loaded from and saved back to the profile. It listens on the bus from construction until
 * Dispose, and each awarding of such a chest adds one to each awarded reward's count.
 * CanConsumeChest is true for any other chest type. For a boxed chest it is true only while some
 * reward's quantity exceeds its claimed count.
 */
using System.Collections.Generic;
using pelvotro.eventbus;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;

namespace pelvotro.pangolin.model
{
    /// <summary>
    /// Counts the rewards drawn from boxed (SpecifiedIndex) chests: each reward of such a chest can be drawn as
    /// many times as its quantity, after which the chest has nothing left to give.
    /// </summary>
    public class RewardCounter : IRewardCounter, IProfileComponent
    {
        private readonly IEventBus bus;
        private readonly List<BoxedGachaRecordTO> records = new List<BoxedGachaRecordTO>();

        public RewardCounter(IEventBus eventBus)
        {
            bus = eventBus;
            bus.AddListener<ChestAwardingEvent>(HandleChestAwarding);
        }

        public void Dispose()
        {
            bus.RemoveListener<ChestAwardingEvent>(HandleChestAwarding);
        }

        public void PopulateFromTO(UserProfileTO userProfile)
        {
            records.Clear();
            records.AddRange(userProfile.BoxedGachaRecords);
        }

        public void PopulateToTO(UserProfileTO userProfile)
        {
            userProfile.BoxedGachaRecords = records.ToArray();
        }

        private void HandleChestAwarding(ChestAwardingEvent awarding)
        {
            if (awarding.ChestTemplate == null || awarding.ChestTemplate.chestType != ChestType.SpecifiedIndex)
                return;

            // The first awarding of a chest creates its record.
            var record = records.Find(r => r.chestId == awarding.ChestTemplate.id);
            if (record == null)
            {
                record = new BoxedGachaRecordTO { chestId = awarding.ChestTemplate.id };
                records.Add(record);
            }

            foreach (var reward in awarding.Rewards)
            {
                var keyCount = System.Array.Find(record.openedBoxKeys, k => k.boxKey == reward.Id);
                if (keyCount == null)
                {
                    keyCount = new BoxedGachaRecordKeyCountTO { boxKey = reward.Id };
                    // The openedBoxKeys array is rebuilt one longer for each new reward id, since
                    // an array cannot grow in place.
                    var keys = new List<BoxedGachaRecordKeyCountTO>(record.openedBoxKeys) { keyCount };
                    record.openedBoxKeys = keys.ToArray();
                }
                // A reward listed twice in one awarding is counted twice.
                keyCount.count++;
            }
        }

        /// <summary>
        /// Sums the counts for this reward id across every chest's record, not only the chest being
        /// checked, so two chests that share a reward id draw on one tally.
        /// </summary>
        public int GetNumRewardsAlreadyClaimed(Reward reward)
        {
            int count = 0;
            foreach (var record in records)
            {
                foreach (var keyCount in record.openedBoxKeys)
                {
                    if (keyCount.boxKey == reward.Id)
                        count += keyCount.count;
                }
            }
            return count;
        }

        public bool CanConsumeChest(ChestTemplate chest)
        {
            if (chest == null)
                return false;
            if (chest.chestType != ChestType.SpecifiedIndex)
                return true;

            foreach (var reward in chest.GetRewards())
            {
                // With quantity 3 and 3 already claimed the result is 0 and the loop moves on; one
                // reward with any left is enough for true.
                if (reward.quantity - GetNumRewardsAlreadyClaimed(reward) > 0)
                    return true;
            }
            return false;
        }
    }
}
