/*
 * Turns rewards and chests into changes on the owning PlayerProfile and keeps no state of its own,
 * so the TO methods have nothing to copy. AwardChest chooses rewards from a chest by its type,
 * announces them with ChestAwardingEvent, applies them through ApplyReward or ApplySingleReward,
 * and fires BoxedGachaCountUpdatedEvent when a claim counter moved. ApplySingleReward sends each
 * reward to the profile subsystem for its kind and reports it to analytics. ApplyResource adds
 * currency and can mirror it into purchase stats.
 */
using System;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.Util;
using UnityEngine;
using Random = UnityEngine.Random;

namespace pelvotro.pangolin.model.profile
{
	public class PlayerRewards : IProfileComponent, IPlayerRewards, IDisposable
	{
		private PlayerProfile profile;

		public PlayerRewards(PlayerProfile playerProfile) {
			profile = playerProfile;
		}

		public void Dispose() {
		}

		public void PopulateFromTO(UserProfileTO userProfile) {
			
		}

		public void PopulateToTO(UserProfileTO userProfile) {
			
		}

		public enum AwardChestResult
		{
			Success = 0,
			Error_InvalidChest = 1,
			Error_NoRewards = 2,
		}

		/// <summary>
		/// Returns Error_InvalidChest for a null chest or an Invalid or unknown type, and
		/// Error_NoRewards when nothing was chosen; in both cases no event fires and the profile is
		/// untouched.
		/// </summary>
		public AwardChestResult AwardChest(ChestTemplate chest, string source, RewardTerminal rewardSource, bool addToPurchaseStats = false, bool userInitiated = false) {
			if(chest == null) {
				return AwardChestResult.Error_InvalidChest;
			}

			var rewardsToAward = new List<Reward>();

			var rewardPool = chest.GetRewards();
			switch(chest.chestType) {
				case ChestType.ApplyAll:
					rewardsToAward.AddRange(rewardPool);
					break;
				case ChestType.WeightedRandom:
					// One entry is drawn with weight Weighting times quantity, so Weighting 2 with
					// quantity 3 weighs 6.
					var reward = ArrayRandom.SelectWeighted(rewardPool, r => r.Weighting * r.quantity);
					if (reward != null) {
						rewardsToAward.Add(reward);
					}
					break;
				case ChestType.SpecifiedIndex:
					// Only claims left carry weight: Weighting 2, quantity 3 and one claim already
					// made give 2 * (3 - 1) = 4. Once claims reach the quantity, Mathf.Max holds
					// the weight at 0, so exhausted entries are not drawn.
					var remainingReward = ArrayRandom.SelectWeighted(rewardPool, r => r.Weighting * Mathf.Max(0, r.quantity - profile.RewardCounter.GetNumRewardsAlreadyClaimed(r)));
					if (remainingReward != null) {
						rewardsToAward.Add(remainingReward);
					}
					break;
				case ChestType.Invalid:
				default:
					return AwardChestResult.Error_InvalidChest;
			}

			if (rewardsToAward.Count == 0) {
				return AwardChestResult.Error_NoRewards;
			}

			// Fired before any reward is applied, so listeners get the chosen rewards while the
			// profile still holds its old values.
			profile.EventBus.Fire<ChestAwardingEvent>( new ChestAwardingEvent {
				ChestTemplate = chest,
				Rewards = rewardsToAward.ToArray(),
				UserInitiated = userInitiated
			});

			bool gachaCountUpdated = false;

			for (int i = 0; i < rewardsToAward.Count; i++) {

				Reward reward = rewardsToAward[i];

				int claimedBefore = profile.RewardCounter.GetNumRewardsAlreadyClaimed(reward);

				// ApplyAll chests apply each reward Quantity times; the single drawn reward of the
				// other types is applied once, whatever its quantity.
				if (chest.chestType == ChestType.ApplyAll) {
					ApplyReward(reward, source, rewardSource, addToPurchaseStats);
				}
				else { 
					ApplySingleReward(reward, source, rewardSource, addToPurchaseStats);
				}

				// Claim counts are compared before and after each reward only until the first
				// change, so the gacha event fires at most once per chest.
				if (!gachaCountUpdated) {
					int claimedAfter = profile.RewardCounter.GetNumRewardsAlreadyClaimed(reward);

					// Would be better to specify which caps we want to listen to and fire off events for,
					// but there's no support for that in the existing data structures - can change later if needed.
					if (claimedBefore != claimedAfter) {
						gachaCountUpdated = true;
					}
				}
			}

			if (gachaCountUpdated) {
				profile.EventBus.Fire<BoxedGachaCountUpdatedEvent>(new BoxedGachaCountUpdatedEvent());
			}

			// Dirty the profile, AFTER the BoxedGachaCount event since applying rewards can awards other chests.
			profile.MarkDirty();
			return AwardChestResult.Success;
		}

		/// <summary>
		/// Applies the reward Quantity times; a Quantity of zero or less applies nothing.
		/// </summary>
		public void ApplyReward( IRewardProxy reward, string source, RewardTerminal rewardSource, bool addToPurchaseStats) {
			for (int i = 0; i < reward.Quantity; i++) {
				ApplySingleReward(reward, source, rewardSource, addToPurchaseStats);
			}
		}

		/// <summary>
		/// Reward kinds are tried in a fixed order and only the first match is applied. trackedName
		/// and trackedQuantity start as "Reward" and the raw quantity and are overwritten only
		/// where a branch sets them, so vault unlocks and unmatched rewards are tracked under those
		/// defaults.
		/// </summary>
		internal void ApplySingleReward(IRewardProxy reward, string source, RewardTerminal rewardSource, bool addToPurchaseStats = false) {
			string trackedName = "Reward";
			long trackedQuantity = reward.Quantity;

			var currencyReward = reward.AsCurrencyReward();
			if (currencyReward != null) {
				Logger.InfoCh("reward","PlayerProfile.ApplySingleReward currency ",currencyReward.Currency);
				if (currencyReward.Currency != null) {
					// The amount is adjusted for the current level before it is added, with
					// permanent buff modifiers on and no automatic UI update.
					int amount = RewardUtil.GetModifiedRewardAmountAtCurrentLevel(currencyReward);

					ApplyResource(currencyReward.Currency.type, amount, addToPurchaseStats, false, true, rewardSource);

					trackedName = currencyReward.Currency.type.ToString();
					trackedQuantity = amount;

					if (currencyReward.Currency.type == ResourceType.Tickets) {
						// A ticket reward also grants energy: the gap to the energy cap, but never
						// less than the ticket amount. Energy 3 with cap 10 and 5 tickets gives 7;
						// energy 9 gives 1, raised to 5; energy at or over the cap gives 5.
						int qty = 0;
						if (profile.Resources.Get(ResourceType.Energy) < profile.Resources.GetCap(ResourceType.Energy)) {
							qty = profile.Resources.GetCap(ResourceType.Energy) - profile.Resources.Get(ResourceType.Energy);
						}

						if (qty < amount) {
							qty = amount;
						}

						ApplyResource(ResourceType.Energy, qty, addToPurchaseStats, true, true, rewardSource);
						
						trackedQuantity = qty;
					}
				}
			}
			else if (reward.AsPlayerBuffReward() != null) {
				var playerBuffReward = reward.AsPlayerBuffReward();
				Logger.InfoCh("reward", "PlayerProfile.ApplySingleReward buff ", playerBuffReward.PlayerBuffId);
				profile.Buffs.AddBuff(playerBuffReward.PlayerBuff);
				trackedName = playerBuffReward.PlayerBuffId;
			}
			else if (reward.AsDroneReward() != null) {
				config.IDroneReward droneReward = reward.AsDroneReward();
				// An already unlocked drone is turned into one more star; any other result is only
				// logged.
				var result = profile.Garage.UnlockDrone(droneReward.Drone, OpTypes.Real);
				Logger.InfoCh("reward", "PlayerProfile.ApplySingleReward getting drone", droneReward.DroneId, "from database", droneReward.GetDb<GameConfig>().GetHashCode(), ":", droneReward.Drone.GetHashCode());
				switch (result) {
					case PlayerGarage.UnlockDroneResult.Success:
						break;
					case PlayerGarage.UnlockDroneResult.Error_AlreadyUnlocked:
						var upgradeResult = profile.Garage.UpgradeDroneStars(droneReward.Drone, OpTypes.Real);
						if (upgradeResult != PlayerGarage.UpgradeDroneStarsResult.Success) {
							Logger.WarnCh("Gacha", "Error upgrading drone", droneReward.DroneId);
						}
						break;
					default:
						Logger.WarnCh("Gacha", "Error unlocking drone", droneReward.DroneId, result);
						break;
				}
				trackedName = droneReward.DroneId;
			}
			else if (reward.AsSkinReward() != null) {
				config.ISkinReward skinReward = reward.AsSkinReward();
				Logger.InfoCh("reward", "PlayerProfile.ApplySingleReward skin", skinReward.SkinId);
				profile.Skins.UnlockSkin(skinReward.Skin, true, OpTypes.Real);
				trackedName = skinReward.SkinId.ToString();
			}
			else if (reward.AsSubscriptionReward() != null) {
				config.ISubscriptionReward subscriptionReward = reward.AsSubscriptionReward();
				Logger.InfoCh("reward", "PlayerProfile.ApplySingleReward subscription", subscriptionReward.SubscriptionConfig, subscriptionReward.OrderId);
				profile.Subscriptions.AddSubscription((SubscriptionReward)subscriptionReward);
				trackedName = subscriptionReward.SubscriptionConfigId;
			}
			else if (reward.AsStatReward() != null) {
				config.IStatReward statReward = reward.AsStatReward();
				//Hack for onboarding to allow a WR as a reward without adding a new StatType
				if (statReward.Stat != config.StatType.EventWins2023) {
					// Award types other than Set and Add leave stats unchanged; the EventWins2023
					// stat skips this block but is still tracked with its amount below.
					switch (statReward.AwardType) {
						case config.StatAwardType.Set:
							profile.Stats.Set(statReward.Stat, statReward.Amount);
							break;
						case config.StatAwardType.Add:
							profile.Stats.Add(statReward.Stat, statReward.Amount);
							break;
					}
					profile.MarkDirty();
				}

				trackedName = statReward.Stat.ToString();
				trackedQuantity = statReward.Amount;
			}
			else if (reward.AsVaultUnlockReward() != null) {
				profile.Vault.ProcessVaultUnlock(reward.AsVaultUnlockReward(), source);
			}
			else if (reward.AsVehicleBodyReward() != null) {
				config.IVehicleBodyReward rewardBody = reward.AsVehicleBodyReward();
				var result = profile.Bodies.UnlockBody(rewardBody.Body, OpTypes.Real);
				// A failed unlock is logged and keeps the default tracked name; on success the
				// tracked name is body_ plus the id, or plus the id's default when it has no
				// value.
				if (result != PlayerBodies.UnlockBodyResult.Success) {
					Logger.WarnCh("reward", "Failed to apply reward", rewardBody, "from", source, result.ToString());
				}
				else {
					trackedName = "body_" + rewardBody.BodyId.GetValueOrDefault();
				}
			}

			// This is to avoid awarding "offer bundle" items are awarded (like gold rush offers). 
			// Analytics offerings are tracked separately when offerings are claimed 
			if (profile == App.Instance.Profile) {
				PangolinAnalytics.TrackReward(reward as Reward, source, trackedName, trackedQuantity);
			}
		}

		/// <summary>
		/// Each entry of ResourcesByType goes through ApplyResource with the same flags.
		/// </summary>
		public void ApplyResources(ResourcesCollection resources, bool addToPurchaseStats, bool autoUpdateUI, bool applyPermanentBuffModifiers, RewardTerminal source) {
			foreach (var resourceValue in resources.ResourcesByType) {
				ApplyResource(resourceValue.Key, resourceValue.Value, addToPurchaseStats, autoUpdateUI, applyPermanentBuffModifiers, source);
			}
		}


		public void ApplyResource(ResourceType type, int amount, bool addToPurchaseStats, bool autoUpdateUI, bool applyPermanentBuffModifiers, RewardTerminal source) {
			profile.Resources.Add(type, amount, autoUpdateUI, applyPermanentBuffModifiers, source);

			// Purchase stats mirror four currencies, Energy under ts_tickets and Bubs under
			// ts_gems; any other resource type is added without a stat.
			if (addToPurchaseStats) {
				switch (type) {
					case ResourceType.Credits:
						profile.Stats.Add(StatType.ts_credits, amount);
						break;
					case ResourceType.Coins:
						profile.Stats.Add(StatType.ts_coins, amount);
						break;
					case ResourceType.Energy:
						profile.Stats.Add(StatType.ts_tickets, amount);
						break;
					case ResourceType.Bubs:
						profile.Stats.Add(StatType.ts_gems, amount);
						break;
				}
			}
		}

		/// <summary>
		/// Every server reward is applied Quantity times and counted in purchase stats, with one
		/// MarkDirty after the loop.
		/// </summary>
		public void ApplyServerRewards(Reward[] rewards) {
			foreach (var reward in rewards) {
				ApplyReward(reward, "Server", RewardTerminal.Server_Unspecified, true);
			}
			profile.MarkDirty();
		}

		/// <summary>
		/// False for a null or empty array; otherwise true as soon as one reward would change
		/// something.
		/// </summary>
		public bool WouldHaveAnyEffect(Reward[] rewards) {
			if(rewards == null || rewards.Length == 0) {
				return false;
			}

			foreach (var reward in rewards) {
				if(DoesRewardHaveEffect(reward)) {
					return true;
				}
			}

			return false;
		}

		public bool WouldHaveAnyEffect(IList<RewardTemplate> rewards) {
			if(rewards == null || rewards.Count == 0) {
				return false;
			}

			foreach(var reward in rewards) {
				if(DoesRewardHaveEffect(reward)) {
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Only subscription rewards can be without effect, and only while their subscription
		/// config is already active; every other kind counts as effective.
		/// </summary>
		bool DoesRewardHaveEffect( IRewardProxy rewardProxy) {

			var subscriptionReward = rewardProxy.AsSubscriptionReward();
			if(subscriptionReward == null) {
				return true;
			}
			if (!profile.Subscriptions.IsSubscriptionConfigActive(subscriptionReward.SubscriptionConfigId) ) {
				return true;
			}
			return false;
		}

		public Coroutine ProcessReward(RewardEffects rewardEffects, RewardEffects.RewardEffectParameters rewardEffectParameters) {
			// BonusAmount is filled from the permanent buffs for that resource and amount before
			// the parameters reach AddResource, whose Coroutine is returned to the caller.
			rewardEffectParameters.BonusAmount = profile.Buffs.GetPermanentBonusResourceAmount(rewardEffectParameters.ResourceType, rewardEffectParameters.Amount);
			return rewardEffects.AddResource(rewardEffectParameters);
		}
	}
}
