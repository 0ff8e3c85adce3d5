/*
 * Reads a drone's upgrade state from its profile's Upgrades array and prices its next upgrade
 * level from the drone template that game config holds. Each lookup finds the first entry whose
 * upgradeType matches the requested type. Level, star and max-level lookups return 0 when the
 * profile or template is null or has no such entry. GetUpgradeCost joins the profile's current
 * level with the template's max level and cost table.
 */
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;
using TorviNex.Linq;
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.Model.Profile {
    public static partial class VehicleExtensions {

        public static int GetStarLevel(this DroneProfileTO profile, pelvotro.pangolin.config.UpgradeType type) {
            var level = 0;
            if (profile == null) {
                return level;
            }

            var q = ArrayExtensions.Find(profile.Upgrades, s => s.upgradeType == type);
            if (q == null) {return level;}

            level = q.stars;
            return level;
        }

        public static int GetUpgradeLevel(this DroneProfileTO profile, pelvotro.pangolin.config.UpgradeType type) {
            var level = 0;
            if (profile == null) {
                return level;
            }
            
            var q = ArrayExtensions.Find(profile.Upgrades, s => s.upgradeType == type);
            if (q == null) {return level;}

            level = q.level;
            return level;
        }

        /// <summary>
        /// Returns null when the template is missing or no further level can be bought. The check
        /// is level + 1 &gt;= maxLevel, so with maxLevel 5 the levels 0 to 3 get a cost and level 4
        /// gets null. levelCost is indexed by the current level, so levelCost[0] is the price of
        /// the first upgrade. A type the profile lacks counts as level 0.
        /// </summary>
        public static Resource GetUpgradeCost(this DroneProfileTO profile, pelvotro.pangolin.config.UpgradeType type) {
            var level = profile.GetUpgradeLevel(type);
            
            var template = GameConfigHandler.Instance.Data.GetDroneDatabaseById(profile.Template);
            if (template == null) return null;
            var maxLevel = template.GetUpgradeMaxLevel(type);
            if (level + 1 >= maxLevel) return null;
            
            var q = ArrayExtensions.Find(template.upgradeOptions, s => s.upgradeType == type);
            if (q == null) return null;
            return q.levelCost[level];
        }

        /// <summary>
        /// An upgrade counts as unlocked when any entry of that type exists on the drone, whatever
        /// its level or stars.
        /// </summary>
        public static bool IsUpgradeUnlocked(this DroneProfileTO droneTO, pelvotro.pangolin.config.UpgradeType type) {
            if (droneTO == null) return false;
            var upgrade = ArrayExtensions.Find(droneTO.Upgrades, s => s.upgradeType == type);
            if (upgrade == null) return false;
            return true;
        }

        /// <summary>
        /// Returns 0 for an unknown type. GetUpgradeCost then sees 0 + 1 &gt;= 0 and returns null.
        /// </summary>
        public static int GetUpgradeMaxLevel(this DroneTemplate template, pelvotro.pangolin.config.UpgradeType type) {
            var level = 0;
            if (template == null) return level;
            var q = ArrayExtensions.Find(template.upgradeOptions, s => s.upgradeType == type);
            if (q == null) return level;
            return q.maxLevel;
        }
    }
}
