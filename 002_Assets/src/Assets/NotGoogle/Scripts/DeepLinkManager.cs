/*
 * Grants configured deep-link rewards at most once per link and keeps the first referral ref it is
 * given. AwardDeepLinkReward looks up the link by scheme ref in game config and checks it. On a
 * real op it awards the chest and records the link's config id in RedeemedDeepLinkRewards.
 * PopulateFromTO and PopulateToTO copy that list and the ref between this object and the saved
 * profile.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin.config;
using DG.Tweening;
using TorviNex.Linq;
using UnityEngine;

#endregion

namespace pelvotro.pangolin.model.profile
{
    public class PlayerDeepLink : IProfileComponent
    {
        public enum AwardDeepLinkRewardResult
        {
            Success,
            Failed_InvalidRefID,
            Failed_InvalidDeepLink,
            Failed_InvalidDeepLinkReward,
            Failed_DeepLinkAlreadyAwarded,
        }

        private readonly PlayerProfile profile;

        public List<string> RedeemedDeepLinkRewards = new List<string>();

        public string DeeplinkRef;

        public PlayerDeepLink(PlayerProfile profile)
        {
            this.profile = profile;
        }

        public void Dispose()
        {
        }

        public void PopulateFromTO(UserProfileTO userProfile)
        {
            // A new list is built from the profile array, so later adds do not touch the transfer
            // object.
            this.RedeemedDeepLinkRewards = new List<string>(userProfile.RedeemedDeepLinkRewards);
            this.DeeplinkRef = userProfile.DeeplinkRef;
        }

        public void PopulateToTO(UserProfileTO userProfile)
        {
            userProfile.RedeemedDeepLinkRewards = this.RedeemedDeepLinkRewards.ToArray();
            userProfile.DeeplinkRef = DeeplinkRef;
        }

        public AwardDeepLinkRewardResult AwardDeepLinkReward(string refID, OpTypes op = OpTypes.Real)
        {
            if (string.IsNullOrEmpty(refID))
            {
                return AwardDeepLinkRewardResult.Failed_InvalidRefID;
            }
            
            // Find returns the first configured link whose schemeRef equals refID, or null if none
            // matches.
            var deepLink = GameConfigHandler.Instance.Data.DeeplinkRewards.Find(s => s.schemeRef == refID);

            if (deepLink == null)
            {
                return AwardDeepLinkRewardResult.Failed_InvalidDeepLink;
            }
            else if (deepLink.reward == null)
            {
                return AwardDeepLinkRewardResult.Failed_InvalidDeepLinkReward;
            }
            else if (RedeemedDeepLinkRewards.Contains(deepLink.id))
            {
                return AwardDeepLinkRewardResult.Failed_DeepLinkAlreadyAwarded;
            }
            else
            {
                // Any other op only validates: it returns Success without awarding, recording or
                // marking the profile dirty.
                if (op == OpTypes.Real)
                {
                    var awarded = this.profile.Rewards.AwardChest(deepLink.reward, "DeepLink", RewardTerminal.DeepLink);
                    // If AwardChest fails, the id is not recorded and the link can be tried again.
                    // The method still returns Success and marks the profile dirty.
                    if (awarded == PlayerRewards.AwardChestResult.Success)
                    {
                        RedeemedDeepLinkRewards.Add(deepLink.id);
                    }
                    this.profile.MarkDirty();
                }

                return AwardDeepLinkRewardResult.Success;
            }
        }

        public void SetDeeplinkRef(string refId)
        {
            // Only the first non-empty ref is kept and later calls are ignored. A null or empty
            // ref leaves the field open for a later one.
            if (string.IsNullOrEmpty(DeeplinkRef))
            {
                DeeplinkRef = refId;
            }
        }
    }
}
