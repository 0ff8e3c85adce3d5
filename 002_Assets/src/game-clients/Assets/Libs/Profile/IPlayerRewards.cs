/*
 * Grants rewards to a player's profile. A reward can come as a chest, a single reward proxy, a
 * resource collection, one resource type with an amount, or rewards sent by the server.
 * WouldHaveAnyEffect checks a set of rewards beforehand.
 */
using System.Collections.Generic;
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.model.profile
{
	public interface IPlayerRewards
	{
		/// <summary>
		/// addToPurchaseStats and userInitiated default to false, so callers that leave them out
		/// get neither behaviour.
		/// </summary>
		PlayerRewards.AwardChestResult AwardChest(ChestTemplate chest, string source, RewardTerminal rewardSource, bool addToPurchaseStats = false, bool userInitiated = false);
		void ApplyReward(IRewardProxy reward, string source, RewardTerminal rewardSource, bool addToPurchaseStats);
		void ApplyResources(ResourcesCollection resources, bool addToPurchaseStats, bool autoUpdateUI, bool applyPermanentBuffModifiers, RewardTerminal source);
		void ApplyResource(ResourceType type, int amount, bool addToPurchaseStats, bool autoUpdateUI, bool applyPermanentBuffModifiers, RewardTerminal source);
		void ApplyServerRewards(Reward[] rewards);
		bool WouldHaveAnyEffect(Reward[] rewards);
		/// <summary>
		/// One overload takes server Reward arrays, the other config RewardTemplate lists.
		/// </summary>
		bool WouldHaveAnyEffect(IList<RewardTemplate> rewards);
	}
}
