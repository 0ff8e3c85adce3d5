/*
 * Keeps a player's timed subscriptions, copies them to and from the profile transfer object,
 * grants a tagged player buff when one is added, and awards chests for each redeem period a
 * subscription covers. New subscriptions come in through AddSubscription after validation. Expired
 * ones are pruned after serialization and when a game session terminates, and are also dropped
 * once a sent profile is seen to contain them. Claiming walks each subscription from its next
 * unconsumed period up to the current one, while a temporary listener records every awarded chest
 * on the subscription. The constructor registers two event bus listeners that Dispose removes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using UnityEngine;

namespace pelvotro.pangolin.model
{
    public class PlayerSubscriptions : IProfileComponent, IDisposable
    {
        private readonly PlayerProfile profile;
        /// <summary>
        /// Can hold several entries with the same config id, because AddSubscription rejects
        /// duplicates only by order id.
        /// </summary>
        private readonly List<CurrentSubscription> currentSubscriptions = new List<CurrentSubscription>();

        public PlayerSubscriptions(PlayerProfile playerProfile)
        {
            profile = playerProfile;

            // Each listener added here is removed in Dispose, so the two methods must stay paired
            // when listeners are added or changed.
            profile.EventBus.AddListener<UserProfileSent>(HandleUserProfileSent);
            profile.EventBus.AddListener<GameStateChange>(HandleGameEnded);
        }
        
        public void Dispose()
        {
            profile.EventBus.RemoveListener<GameStateChange>(HandleGameEnded);
            profile.EventBus.RemoveListener<UserProfileSent>(HandleUserProfileSent);
        }

        public void PopulateFromTO(UserProfileTO userProfile)
        {
            // Replaces the in-memory list with the transfer object's list rather than merging the
            // two.
            currentSubscriptions.Clear();
            currentSubscriptions.AddRange(userProfile.CurrentSubscriptions);
        }

        public void PopulateToTO(UserProfileTO userProfile)
        {
            // The snapshot is taken before pruning, so the serialized profile still carries
            // expired entries. Pruning then trims only the in-memory list.
            userProfile.CurrentSubscriptions = currentSubscriptions.ToArray();

            PruneSubscriptions();
        }

        public bool DoesSubscriptionExist(string orderId)
        {
            return currentSubscriptions.Exists(sub => sub.orderId == orderId);
        }

        private void PruneSubscriptions()
        {
            var now = ServerTime.Instance.GetCurrentTimeLongMs();
            // A subscription whose expiry equals the current time counts as expired.
            RemoveSubscriptions(sub => now >= sub.subscriptionExpiryTimestamp);
        }

        public void RemoveSubscriptions(Predicate<CurrentSubscription> shouldRemove)
        {
            // Walks backwards so that RemoveAt does not shift the indices of entries still to be
            // visited.
            for (var i = currentSubscriptions.Count - 1; i >= 0; --i)
            {
                var sub = currentSubscriptions[i];
            
                if (shouldRemove(sub))
                {
                    currentSubscriptions.RemoveAt(i);
                    profile.MarkDirty();

                    // The entry has already been removed, so this check sees only the remaining
                    // subscriptions. With two subscriptions of config X, removing one leaves the
                    // buff in place, and removing the second strips it.
                    if (!IsSubscriptionConfigActive(sub.subscriptionConfigId))
                    {
                        var config = GameConfigHandler.Instance.Data.GetSubscriptionConfigById(sub.subscriptionConfigId);
                        if (config != null)
                            SubscriptionRemoved(config);
                    }
                }
            }
        }

        private void SubscriptionRemoved(SubscriptionConfig config)
        {
            if (config.playerBuff != null && config.playerBuff.Tag != null)
            {
                // Copied to an array first so that removing buffs does not disturb the sequence
                // being enumerated.
                var buffsToRemove = profile.Buffs.FindByTag(config.playerBuff.Tag).ToArray();

                foreach (var buff in buffsToRemove)
                {
                    profile.Buffs.RemoveBuff(buff);
                }
            }

            // Fires whenever a config was found and no subscription of that config remains, even
            // if the config has no buff.
            profile.EventBus.Fire(new SubscriptionRemovedEvent());
        }

        public void AddSubscription(SubscriptionReward subscriptionReward)
        {
            // The checks run in order and only the first failure is logged. The duplicate order id
            // check runs before the config check, so a duplicate with a bad config is reported as
            // a duplicate.
            if(subscriptionReward.subscriptionStartTimestamp <= 0 || subscriptionReward.subscriptionExpiryTimestamp <= 0)
            {
                Logger.WarnCh("subscription", "Not adding subscription", subscriptionReward.subscriptionConfig_id,
                    subscriptionReward.subscriptionStartTimestamp.UnixMsToDateTime(), "to",
                    subscriptionReward.subscriptionExpiryTimestamp.UnixMsToDateTime(), "because times invalid");
            }
            else if (string.IsNullOrEmpty(subscriptionReward.orderId))
            {
                Logger.WarnCh("subscription", "Not adding subscription", subscriptionReward.subscriptionConfig_id,
                    subscriptionReward.subscriptionStartTimestamp.UnixMsToDateTime(), "to",
                    subscriptionReward.subscriptionExpiryTimestamp.UnixMsToDateTime(), "because null order id");
            }
            else if (DoesSubscriptionExist(subscriptionReward.orderId))
            {
                Logger.WarnCh("subscription", "Not adding subscription", subscriptionReward.orderId, subscriptionReward.subscriptionConfig_id,
                    subscriptionReward.subscriptionStartTimestamp.UnixMsToDateTime(), "to",
                    subscriptionReward.subscriptionExpiryTimestamp.UnixMsToDateTime(), "because it already exists");
            }
            else if (subscriptionReward.subscriptionConfig == null)
            {
                Logger.WarnCh("subscription", "Not adding subscription",  subscriptionReward.orderId, subscriptionReward.subscriptionConfig_id, "Config id not valid");
            }
            else
            {
                currentSubscriptions.Add(new CurrentSubscription
                {
                    subscriptionConfigId = subscriptionReward.subscriptionConfig_id,
                    subscriptionStartTimestamp = subscriptionReward.subscriptionStartTimestamp,
                    subscriptionExpiryTimestamp = subscriptionReward.subscriptionExpiryTimestamp,
                    orderId = subscriptionReward.orderId
                });

                // The buff is applied before the added event fires, so listeners already see it.
                TryApplyPlayerBuff(subscriptionReward);
                profile.EventBus.Fire(new SubscriptionAddedEvent());
                profile.MarkDirty();
            }

            // Runs whether or not the add succeeded, so chests still pending on existing
            // subscriptions are awarded either way.
            TryClaimAnyReward();
        }

        private void TryApplyPlayerBuff(SubscriptionReward subscriptionReward)
        {
            var buffTemplate = subscriptionReward.subscriptionConfig.playerBuff;
            if (buffTemplate != null && buffTemplate.Tag != null)
            {
                var existing = profile.Buffs.FindByTag(buffTemplate.Tag);
                // This is the time left until expiry, measured from now rather than from the
                // start. For example, an expiry 10 minutes away gives 600000 ms, and AddBuff
                // receives 600 seconds.
                long totalDurationMs = subscriptionReward.subscriptionExpiryTimestamp - ServerTime.Instance.GetCurrentTimeLongMs();
                var newEndTime = ServerTime.Instance.GetCurrentTime().AddMilliseconds(totalDurationMs);
                bool noPreExistingSubBuff = true;
                if(existing != null)
                {
                    foreach (var playerBuff in existing.ToArray())
                    {
                        // Timed buffs with this tag that end before the new end time are removed.
                        // Any other tagged buff (non-timed, or ending later) blocks the new buff,
                        // even if other buffs were removed in the same loop.
                        if(playerBuff.BuffType == PlayerBuff.PlayerBuffType.Timed && playerBuff.EndTime < newEndTime)
                        {
                            //any items that are buffing, dont allow alongside subscription. Only the subscription buff is allowed to buff in this case,
                            profile.Buffs.RemoveBuff(playerBuff);
                        }
                        else
                        {
                            noPreExistingSubBuff = false;
                            Logger.InfoCh("subscription", "There was already a subscription buff with the id ", subscriptionReward.subscriptionConfig_id, "ending at",
                                existing.First().EndTime, "so not adding a new one ending at ", newEndTime);
                        }
                    }   
                }

                if(noPreExistingSubBuff)
                    profile.Buffs.AddBuff(buffTemplate, (int)(totalDurationMs / 1000));
            }
        }

        private void HandleGameEnded(GameStateChange obj)
        {
            // Acts only when the session reaches Terminated. Pruning comes first, so subscriptions
            // already past expiry are removed before claiming and their unclaimed periods are not
            // awarded here.
            if(obj.newState == GameSessionModel.GameState.Terminated)
            {
                PruneSubscriptions();
                TryClaimAnyReward();
            }
        }

        public void TryClaimAnyReward()
        {
            var anyClaimed = false;
            foreach (var sub in currentSubscriptions)
            {
                if (DoTryClaimAward(sub))
                    anyClaimed = true;
            }

            // Fires a single RewardClaimedEvent however many subscriptions or chests were claimed.
            if(anyClaimed)
                profile.EventBus.Fire(new RewardClaimedEvent());
        }

        public void TryClaimReward(string subscriptionConfigId)
        {
            var anyClaimed = false;
            foreach (var sub in currentSubscriptions)
            {
                // The && short-circuits, so subscriptions with another config id are never
                // claimed.
                if(sub.subscriptionConfigId == subscriptionConfigId && DoTryClaimAward(sub))
                    anyClaimed = true;
            }

            if(anyClaimed)
                profile.EventBus.Fire(new RewardClaimedEvent());
        }

        private bool DoTryClaimAward(CurrentSubscription sub)
        {
            bool claimed = false;
            var config = GameConfigHandler.Instance.Data.GetSubscriptionConfigById(sub.subscriptionConfigId);
            // redeemPeriod is in seconds and is converted to milliseconds with int arithmetic. For
            // example, 86400 becomes 86,400,000.
            int periodLength = config.redeemPeriod * 1_000;
            var now = ServerTime.Instance.GetCurrentTimeLongMs();
            var consumedChests = sub.consumedChests;

            if (now < sub.subscriptionStartTimestamp)
                return false;

            // Periods are epoch-aligned buckets: a timestamp divided by the period length. Capping
            // at expiry means periods after the subscription ends are never counted.
            var currentPeriod = Math.Min(now, sub.subscriptionExpiryTimestamp) / periodLength;
            long earliestPeriodToConsume;
            // Resumes at the period after the latest consume timestamp, or at the start period if
            // nothing has been consumed yet. For example, starting in period 100 with now in
            // period 102 and nothing consumed, periods 100, 101 and 102 are each awarded.
            if (consumedChests.Length > 0)
                earliestPeriodToConsume = consumedChests.Max(cc => cc.consumeTimestamp) / periodLength + 1;
            else
                earliestPeriodToConsume = sub.subscriptionStartTimestamp / periodLength;

            if (earliestPeriodToConsume <= currentPeriod)
            {
                // Every ChestAwardingEvent fired while this listener is attached is recorded with
                // the captured now. The latest consume period then equals the current period, so
                // the next claim begins one period later.
                Action<ChestAwardingEvent> chestAwardedHandler = (@event) =>
                    {
                        ArrayUtils.AddToArray(ref sub.consumedChests, new ConsumedChest
                        {
                            consumeTimestamp = now,
                            rewards = @event.Rewards
                        });
                    };
                profile.EventBus.AddListener(chestAwardedHandler);
            
                // The finally block detaches the listener even if AwardChest throws, so later
                // chest awards are not recorded against this subscription.
                try
                {
                    while (earliestPeriodToConsume <= currentPeriod)
                    {

                        // Awards periodRedeemLimit chests per period. If the limit is zero,
                        // nothing is awarded or recorded, and claimed stays false.
                        for (var i = 0; i < config.periodRedeemLimit; ++i)
                        {
                            Logger.InfoCh("subscription", "Awarding ", sub.orderId, config.id, "chest",
                                config.periodChest_id, " consumePeriod",
                                earliestPeriodToConsume, "/", currentPeriod, "(remaining", (currentPeriod - earliestPeriodToConsume), ") number", i);
                            profile.AwardChest(config.periodChest, "Subscription", RewardTerminal.Subscription, true, false);
                            claimed = true;
                        }
                        
                        ++earliestPeriodToConsume;
                    }
                }
                finally
                {
                    profile.EventBus.RemoveListener(chestAwardedHandler);
                }
            }

            return claimed;
        }

        private void HandleUserProfileSent(UserProfileSent @event)
        {
            var sentSubscriptions = @event.profileTo.CurrentSubscriptions;
            var now = ServerTime.Instance.GetCurrentTimeLongMs();
            // Removes only entries that are both expired and present, by order id, in the profile
            // that was sent. Expired entries that were not sent are kept.
            var removed = currentSubscriptions.RemoveAll(current =>
                now >= current.subscriptionExpiryTimestamp && sentSubscriptions.Exists(sent => sent.orderId == current.orderId));

            if (removed > 0)
                profile.MarkDirty();
        }

        public bool IsReadyToClaim(string subscriptionConfigId)
        {
            var now = ServerTime.Instance.GetCurrentTimeLongMs();
            foreach (var sub in currentSubscriptions)
            {
                // Only unexpired subscriptions of the requested config are considered, and the
                // first one that qualifies returns true.
                if (sub.subscriptionConfigId == subscriptionConfigId && now < sub.subscriptionExpiryTimestamp)
                {
                    var awardConfig = GameConfigHandler.Instance.Data.GetSubscriptionConfigById(sub.subscriptionConfigId);
                    int periodLength = awardConfig.redeemPeriod * 1_000;
                    // Uses the same epoch-aligned period buckets as DoTryClaimAward, without the
                    // expiry cap, since expired entries were already skipped.
                    var currentPeriod = now / periodLength;

                    if (sub.consumedChests.Length == 0)
                        return true;
                    
                    var lastConsumedPeriod = sub.consumedChests.Max(cc => cc.consumeTimestamp / periodLength);

                    if (lastConsumedPeriod < currentPeriod)
                        return true;
                }
            }

            return false;
        }

        public bool IsSubscriptionConfigActive(string subscriptionId)
        {
            // Also counts entries that have expired but have not yet been pruned.
            return currentSubscriptions.Exists(cs => cs.subscriptionConfigId == subscriptionId);
        }

    }

}
