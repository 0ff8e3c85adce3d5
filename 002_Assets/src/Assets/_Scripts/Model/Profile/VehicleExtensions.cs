/*
 * Gives vehicle profiles the same upgrade queries the drone overloads give drones, in the same
 * partial class. A linear scan returns the first upgrade entry that matches the type. The current
 * level is then checked against the VehicleTemplate that GameConfigHandler returns for the
 * profile's Template. A missing profile, template or entry yields false, 0 or null.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using TorviNex.Linq;

namespace pelvotro.pangolin.Model.Profile
{
    public static partial class VehicleExtensions {

        /// <summary>
        /// The first entry with a matching type makes this true, and its level is not checked.
        /// </summary>
        public static bool IsUpgradeUnlocked(this VehicleProfileTO vehicleTO, pelvotro.pangolin.config.UpgradeType type)
        {
            if (vehicleTO == null) return false;
            foreach (pelvotro.pangolin.model.UpgradeItem upgrade in vehicleTO.Upgrades) {
                if (upgrade.upgradeType == type) return true;
            }
            return false;
        }

        /// <summary>
        /// Returns the level of the first matching entry, or 0 when the profile is null or lacks
        /// the type.
        /// </summary>
        public static int GetUpgradeLevel(this VehicleProfileTO profile, pelvotro.pangolin.config.UpgradeType type)
        {
            var level = 0;
            if (profile == null) return level;
            foreach (pelvotro.pangolin.model.UpgradeItem upgrade in profile.Upgrades) {
                if (upgrade.upgradeType == type) return upgrade.level;
            }
            return 0;
        }

        /// <summary>
        /// Like the drone version, a purchasable level needs level + 1 below the template's
        /// maxLevel. The cost for the next step is levelCost at the current level, so a vehicle at
        /// level 2 pays levelCost[2].
        /// </summary>
        public static Resource GetUpgradeCost(this VehicleProfileTO profile,
            pelvotro.pangolin.config.UpgradeType type) {
            var level = profile.GetUpgradeLevel(type);
            var template = GameConfigHandler.Instance.GetVehicleById(profile.Template);
            if (template == null) return null;
            var maxLevel = template.GetUpgradeMaxLevel(type);
            if (level + 1 >= maxLevel) return null;
            var q = ArrayExtensions.Find(template.upgradeOptions, s => s.upgradeType == type);
            if (q == null) return null;

            var t = ArrayExtensions.Find(template.upgradeOptions, s => s.upgradeType == type);
            if (t == null) return null;
            return q.levelCost[level];
        }

        /// <summary>
        /// A template with no option for this type reports max level 0, which makes GetUpgradeCost
        /// return null.
        /// </summary>
        public static int GetUpgradeMaxLevel(this VehicleTemplate template, pelvotro.pangolin.config.UpgradeType type) {
            int maxLevel = 0;
            if (template == null) return maxLevel;
            var item = ArrayExtensions.Find(template.upgradeOptions, s => s.upgradeType == type);
            if (item == null) return maxLevel;
            maxLevel = item.maxLevel;
            return maxLevel;
        }
    }
}
