/*
 * Tracks which player upgrade types are unlocked, with their level and stars, as UpgradeItem
 * entries loaded from and written back to UserProfileTO. Limits and costs come from a
 * config.PlayerUpgrades template looked up by type, and progress comes from the entry list.
 * UnlockUpgrade adds an entry, Upgrade raises its level and UpgradeStars raises its stars, which
 * in turn cap the level. State changes, spending and the two commands happen only for
 * OpTypes.Real; other op types run the same checks and just return the result.
 */
using System;
using System.Collections.Generic;
using pelvotro.pangolin.events;
using pelvotro.pangolin.Util;
using TorviNex.Linq;

namespace pelvotro.pangolin.model.profile
{
	public class PlayerItemUpgrades : IProfileComponent, IDisposable
	{
		private PlayerProfile profile;
		private List<UpgradeItem> itemUpgrades = new List<UpgradeItem>();

		/// <summary>
		/// Fired after the level has risen and the resources are spent, so listeners read the new
		/// level.
		/// </summary>
		public readonly Command<config.PlayerUpgrades, config.UpgradeType> OnPlayerUpgraded = new Command<config.PlayerUpgrades, config.UpgradeType>();
		public readonly Command<config.PlayerUpgrades, config.UpgradeType> OnPlayerUpgradeUnlocked = new Command<config.PlayerUpgrades, config.UpgradeType>();

		public PlayerItemUpgrades(PlayerProfile playerProfile) {
			profile = playerProfile;
		}

		public void Dispose() {
		}
		public void PopulateFromTO(UserProfileTO userProfile) {
			itemUpgrades = new List<UpgradeItem>(userProfile.ItemUpgrades);
		}
		public void PopulateToTO(UserProfileTO userProfile) {
			userProfile.ItemUpgrades = itemUpgrades.ToArray();
		}

		public int GetUpgradeLevel(config.UpgradeType type) {
			return GetUpgradeLevel(itemUpgrades, type);
		}

		/// <summary>
		/// Returns 0 both for level 0 and for a type that was never unlocked; IsUpgradeUnlocked
		/// tells the two apart.
		/// </summary>
		public static int GetUpgradeLevel(List<UpgradeItem> itemUpgrades, config.UpgradeType type) {
			foreach (UpgradeItem itemUpgrade in itemUpgrades) {
				if (itemUpgrade.upgradeType == type) {
					return itemUpgrade.level;
				}
			}
			return 0;
		}
		/// <summary>
		/// Returns null when the template has no option for the type, otherwise the unmet
		/// requirement objects, which is empty when all are met or none are set.
		/// </summary>
		public List<object> CheckUnlockValidation(config.PlayerUpgrades template, config.UpgradeType type) {
			List<object> invalidRequirements = new List<object>();

			var upgradeOption = template.upgradeOptions.Find(s => s.upgradeType == type);
			if (upgradeOption == null) {
				return null;
			}

			var requireVehicle = upgradeOption.requireOtherVehicle;
			if (requireVehicle != null) {
				// Met by owning any garage vehicle whose Template equals vehicle_id.
				if (profile.Garage.Vehicles.Find(s => s.Template == requireVehicle.vehicle_id) == null) {
					invalidRequirements.Add(requireVehicle);
				}
			}

			var requirePlayerLevel = upgradeOption.requirePlayerLevel;
			if (requirePlayerLevel != null) {
				if (profile.Resources.Level < requirePlayerLevel.level) {
					invalidRequirements.Add(requirePlayerLevel);
				}
			}

			var requireStat = upgradeOption.requireStat;
			if (requireStat != null) {
				// Only the Permanent scope of the stat counts toward the requirement.
				var stat = profile.Stats.Get(requireStat.stat, config.StatScopeType.Permanent);
				if (stat < requireStat.value) {
					invalidRequirements.Add(requireStat);
				}
			}

			return invalidRequirements;
		}
		/// <summary>
		/// Gives levelCost at the current level, or null when no next level exists. Example: level
		/// 3 with maxLevel 10 gives levelCost[3]; at level 9, 9 + 1 &gt;= 10 gives null. A missing
		/// template or option makes the max 0, so null is returned before the option lookup, and a
		/// type never unlocked counts as level 0.
		/// </summary>
		public config.Resource GetUpgradeCost(config.PlayerUpgrades template, config.UpgradeType type) {
			var currentUpgradeLevel = GetUpgradeLevel(type);
			var maxUpgradeLevel = GetUpgradeMaxLevel(template, type);

			if (currentUpgradeLevel + 1 >= maxUpgradeLevel) {
				return null;
			}

			var upgradeOption = template.upgradeOptions.Find(s => s.upgradeType == type);
			if (upgradeOption == null) {
				return null;
			}
			var currentItemUpgrade = template.upgradeOptions.Find(s => s.upgradeType == type);
			if (currentItemUpgrade == null) {
				return null;
			}

			return upgradeOption.levelCost[currentUpgradeLevel];
		}

		/// <summary>
		/// Returns 0 for a null template or a type without an option; the star cap used by Upgrade
		/// is not applied here.
		/// </summary>
		public int GetUpgradeMaxLevel(config.PlayerUpgrades template, config.UpgradeType type) {
			int maxLevel = 0;
			if (template == null) {
				return maxLevel;
			}

			var upgradeOption = template.upgradeOptions.Find(s => s.upgradeType == type);
			if (upgradeOption == null) {
				return maxLevel;
			}

			var currentItemUpgrade = template.upgradeOptions.Find(s => s.upgradeType == type);
			if (currentItemUpgrade == null) {
				return maxLevel;
			}

			maxLevel = upgradeOption.maxLevel;

			return maxLevel;
		}

		public bool IsUpgradeUnlocked(config.UpgradeType type) {
			return IsUpgradeUnlocked(itemUpgrades, type);
		}

		public static bool IsUpgradeUnlocked(List<UpgradeItem> upgradeItems, config.UpgradeType type) {
			foreach (var upgrade in upgradeItems) {
				if (upgrade.upgradeType == type) {
					return true;
				}
			}

			return false;
		}

		public enum UpgradeResult
		{
			Success = 0,
			Error_InvalidUpgradeType = 1,
			Error_UpgradeFeatureNotUnlocked = 2,
			Error_MaxLevelReached = 3,
			Error_InvalidLevelCostData = 4,
			Error_CantAffordUpgrade = 5,
			Error_InvalidTemplate = 6,
		}
		public UpgradeResult Upgrade(config.PlayerUpgrades template, config.UpgradeType type, OpTypes opType = OpTypes.Real) {
			if (template == null) {
				return UpgradeResult.Error_InvalidTemplate;
			}
			var upgradeOption = template.upgradeOptions.Find(s => s.upgradeType == type);
			if (upgradeOption == null) {
				return UpgradeResult.Error_InvalidUpgradeType;
			}

			var currentItemUpgrade = itemUpgrades.Find(s => s.upgradeType == type);
			if (currentItemUpgrade == null) {
				return UpgradeResult.Error_UpgradeFeatureNotUnlocked;
			}

			// With stars configured, the cap follows the entry's stars: 2 stars and levelsPerStar
			// 5 give 2 * 5 - 1 = 9, so level 8 and above are rejected and 8 is the highest level
			// reached. Without stars, maxLevel 10 rejects level 9 and above.
			int maxAllowedLevel = upgradeOption.stars > 0 ? (currentItemUpgrade.stars * upgradeOption.levelsPerStar - 1) : upgradeOption.maxLevel;
			if (currentItemUpgrade.level >= maxAllowedLevel - 1) {
				return UpgradeResult.Error_MaxLevelReached;
			}

			//calc cost
			if (upgradeOption.levelCost.Length <= currentItemUpgrade.level) {
				return UpgradeResult.Error_InvalidLevelCostData;
			}
			// The current level indexes the cost of the next step; the length check above keeps it
			// in range.
			var cost = upgradeOption.levelCost[currentItemUpgrade.level];
			if (cost == null) {
				return UpgradeResult.Error_InvalidLevelCostData;
			}

			if (!profile.Resources.CanAfford(cost)) {
				if (opType == OpTypes.Real) {
					// Analytics gets the shortfall, read against App.Instance.Profile's balance: a
					// cost of 100 with 40 held reports 60.
					int credits = cost.amount - App.Instance.Profile.Resources.Get(cost.type);
					PangolinAnalytics.TrackInGameInsufficientPurchase(template.id, cost, credits);
				}
				return UpgradeResult.Error_CantAffordUpgrade;
			}
			if (opType == OpTypes.Real) {
				profile.Resources.Spend(cost, config.RewardTerminal.Upgrade);
				currentItemUpgrade.level += 1;
				OnPlayerUpgraded.Fire(template, type);
				// Levels costing 0 play no sound and send no purchase analytics.
				if (cost.amount > 0) {
					if (upgradeOption != null && !string.IsNullOrEmpty(upgradeOption.sfx)) {
						App.Instance.Sound.Play(upgradeOption.sfx);
					}
					PangolinAnalytics.TrackIGPurchase(template.id, "Pickup", type, cost);
				}

				profile.MarkDirty();
			}
			return UpgradeResult.Success;
		}
		public enum UpgradeStarsResult
		{
			Success = 0,
			Error_InvalidTemplate = 1,
			Error_InvalidUpgradeType = 2,
			Error_UpgradeHasNoStarLimit = 3,
			Error_UpgradeNotUnlocked = 4,
			Error_AlreadyAtMaximumStars = 5,
		}
		/// <summary>
		/// Valid only for options with a star limit; each Real call adds one star until the
		/// option's stars count is reached, which raises the level cap that Upgrade computes.
		/// </summary>
		public UpgradeStarsResult UpgradeStars(config.PlayerUpgrades template, config.UpgradeType type, OpTypes opType = OpTypes.Real) {
			if (template == null) {
				return UpgradeStarsResult.Error_InvalidTemplate;
			}
			var upgradeOption = template.upgradeOptions.Find(s => s.upgradeType == type);
			if (upgradeOption == null) {
				return UpgradeStarsResult.Error_InvalidUpgradeType;
			}

			if (upgradeOption.stars == 0) {
				return UpgradeStarsResult.Error_UpgradeHasNoStarLimit;
			}

			var currentItemUpgrade = itemUpgrades.Find(s => s.upgradeType == type);
			if (currentItemUpgrade == null) {
				return UpgradeStarsResult.Error_UpgradeNotUnlocked;
			}

			if (currentItemUpgrade.stars >= upgradeOption.stars) {
				return UpgradeStarsResult.Error_AlreadyAtMaximumStars;
			}

			if (opType == OpTypes.Real) {
				currentItemUpgrade.stars += 1;
			}
			return UpgradeStarsResult.Success;
		}

		public enum UnlockUpgradeResult
		{
			Success = 0,
			Error_InvalidUpgradeType = 1,
			Error_NotOwned = 2,
			Error_UpgradeFeatureAlreadyUnlocked = 3,
			Error_CantAffordUnlock = 4,
			Error_InvalidTemplate = 5,
			Error_RequirementNotMet = 6,
		}

		/// <summary>
		/// Requirements are checked before the already-unlocked test, so an unlocked type whose
		/// requirements fail reports Error_RequirementNotMet; because the option was found above,
		/// CheckUnlockValidation cannot return null here.
		/// </summary>
		public UnlockUpgradeResult UnlockUpgrade(config.PlayerUpgrades template, config.UpgradeType type, OpTypes opType = OpTypes.Real) {
			if (template == null) {
				return UnlockUpgradeResult.Error_InvalidTemplate;
			}
			var upgradeOption = template.upgradeOptions.Find(s => s.upgradeType == type);
			if (upgradeOption == null) {
				return UnlockUpgradeResult.Error_InvalidUpgradeType;
			}

			List<object> invalidRequirements = CheckUnlockValidation(template, type);
			if (invalidRequirements.Count > 0) {
				return UnlockUpgradeResult.Error_RequirementNotMet;
			}

			var currentItemUpgrade = itemUpgrades.Find(s => s.upgradeType == type);
			if (currentItemUpgrade != null) {
				return UnlockUpgradeResult.Error_UpgradeFeatureAlreadyUnlocked;
			}

			var unlockCost = upgradeOption.unlockCost;
			// A null unlockCost makes the unlock free.
			if (unlockCost != null && !profile.Resources.CanAfford(unlockCost)) {
				return UnlockUpgradeResult.Error_CantAffordUnlock;
			}
			if (opType == OpTypes.Real) {
				if (unlockCost != null) {
					profile.Resources.Spend(unlockCost, config.RewardTerminal.Upgrade);
				}
				// A new entry starts at level 0 with one star, so a starred option's first cap is
				// levelsPerStar - 1.
				itemUpgrades.Add(new UpgradeItem
				{
					level = 0,
					upgradeType = type,
					stars = 1
				});
				OnPlayerUpgradeUnlocked.Fire(template, type);

				profile.MarkDirty();
			}
			return UnlockUpgradeResult.Success;
		}
	}
}
