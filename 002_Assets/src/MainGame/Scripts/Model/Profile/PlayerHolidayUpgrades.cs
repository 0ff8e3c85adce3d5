/*
 * Keeps the player's holiday-event vehicle and its upgrade levels apart from the normal garage. It
 * rebuilds that vehicle from the profile's saved holiday model or from the holiday config when
 * HolidayStateChange events arrive on the profile bus. Upgrade purchases go through BuyUpgrade. It
 * checks the config, the vehicle, the holiday state, ownership and cost in a fixed order, and with
 * OpTypes.Real it spends resources, edits the vehicle's upgrade array and fires VehicleUpgraded.
 * HowManyGarageUpgradesCanIDo reuses the same checks with OpTypes.Fake to count what could be
 * bought without changing anything.
 */
using System;
using pelvotro.eventbus;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pangolin;
using TorviNex.Linq;

namespace pelvotro.pangolin.model.profile
{
    public class PlayerHolidayUpgrades : IProfileComponent, IVehicleProfileProvider, IDisposable
    {
        /// <summary>
        /// Results of BuyUpgrade. The checks run in the order invalid holiday, invalid upgrade,
        /// vehicle not set up, not in holiday, not running, stars downgrade or already purchased,
        /// then cannot afford, and the first failure is returned.
        /// </summary>
        public enum BuyUpgradeResult
        {
            Error_StarsDowngrade,
            Error_AlreadyPurchased,
            Error_CannotAfford,
            Error_InvalidHoliday,
            Error_InvalidUpgrade,
            Error_UpgradeNotInHoliday,
            Error_HolidayNotRunning,
            Error_VehicleNotSetUp,
            Success,
        }
        
        /// <summary>
        /// The bus this object fires VehicleUpgraded on, exposed through UpgradeBus.
        /// </summary>
        private EventBus bus;
        private IPlayerProfile profile;
        /// <summary>
        /// The holiday vehicle. It stays null until PopulateFromTO finds a known holiday or a
        /// handled state change arrives; BuyUpgrade reports Error_VehicleNotSetUp while it is null.
        /// </summary>
        private VehicleProfileTO currentVehicle;

        public PlayerHolidayUpgrades(IPlayerProfile playerProfile)
        {
            this.profile = playerProfile;
            bus = new EventBus("PlayerHolidayUpgrades");
            bus.AddChildBusListener(playerProfile.EventBus);
            // Dispose removes this listener, so the profile bus keeps calling this object until
            // Dispose runs.
            profile.EventBus.AddListener<HolidayStateChange>(HandleHolidayStateChange);
        }

        public VehicleProfileTO CurrentVehicle
        {
            get { return currentVehicle; }
        }

        public EventBus UpgradeBus
        {
            get { return bus; }
        }

        public void Dispose()
        {
            profile.EventBus.RemoveListener<HolidayStateChange>(HandleHolidayStateChange);
        }

        private void HandleHolidayStateChange(HolidayStateChange change)
        {
            // Visible, Registration, RegisteredAwaitingStart and Running each replace the vehicle
            // with the free-upgrade set from the config, dropping upgrades bought before. The
            // other known states leave the vehicle as it is. A state value outside the enum
            // throws.
            switch (change.newState)
            {
                case HolidayState.Unknown:
                    break;
                case HolidayState.Inactive:
                    break;
                case HolidayState.Visible:
                case HolidayState.Registration:
                    ResetWithHoliday(change.holiday);
                    break;
                case HolidayState.RegisteredAwaitingStart:
                    ResetWithHoliday(change.holiday);
                    break;
                case HolidayState.RegistrationClosed:
                    break;
                case HolidayState.Running:
                    ResetWithHoliday(change.holiday);
                    break;
                case HolidayState.CompleteProcessing:
                    break;
                case HolidayState.CompleteResults:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public void PopulateFromTO(UserProfileTO userProfile)
        {
            if (userProfile.holidayModel != null)
            {
                // The holiday is looked up by the saved id. If the config no longer has it,
                // currentVehicle keeps whatever it held before.
                HolidayConfig holidayConfig = GameConfigHandler.Instance.Data.GetHolidayById(userProfile.holidayModel.holidayId);
                if (holidayConfig != null)
                {
                    currentVehicle = new VehicleProfileTO
                    {
                        Template = holidayConfig.mechanics.playerVehicle_id,
                        CurrentSkin = holidayConfig.flavour.playerVehicleSkin_id.GetValueOrDefault(0U),
                        CurrentLivery = holidayConfig.flavour.playerVehicleLivery,
                        CurrentBody = holidayConfig.flavour.playerVehicleBody_id.GetValueOrDefault(0U),
                        Upgrades = AddMissingFreeUpgrades(holidayConfig.mechanics.GetVehicleUpgrades(), userProfile.holidayModel.vehicleUpgrades)
                    };
                }
            }
        }

        /// <summary>
        /// This method is needed to handle migration of user data, in case older event configs are missing some free upgrades
        /// </summary>
        private UpgradeItem[] AddMissingFreeUpgrades(HolidayVehicleUpgrade[] configUpgrades, UpgradeItem[] modelUpgrades)
        {
            // An upgrade type that is already present, even at a different level or stars, blocks
            // adding its free entry. For example, saved {Engine L2} plus free {Engine L1, Tyres
            // L1} gives {Engine L2, Tyres L1}.
            foreach (HolidayVehicleUpgrade upgrade in configUpgrades)
            {
                if (upgrade.IsFree() && !HaveUpgradeType(modelUpgrades, upgrade.upgradeType))
                {
                    // AddToArray takes the array by ref, so the local modelUpgrades is replaced by
                    // the grown array that is then returned.
                    ArrayExtensions.AddToArray(ref modelUpgrades, new UpgradeItem()
                    {
                        level = upgrade.level,
                        stars = upgrade.stars,
                        upgradeType = upgrade.upgradeType
                    });
                }
            }

            return modelUpgrades;
        }

        private bool HaveUpgradeType(UpgradeItem[] modelUpgrades, UpgradeType upgradeType)
        {
            foreach (UpgradeItem item in modelUpgrades)
            {
                if (item.upgradeType == upgradeType)
                {
                    return true;
                }
            }

            return false;
        }

        public void PopulateToTO(UserProfileTO userProfile)
        {
            // Only the upgrade array is written back. The template, skin, livery and body are
            // rebuilt from the config on load.
            if (userProfile.holidayModel != null && currentVehicle != null)
            {
                userProfile.holidayModel.vehicleUpgrades = currentVehicle.Upgrades;
            }
        }

        private void ResetWithHoliday(HolidayConfig holidayConfig)
        {
            currentVehicle = new VehicleProfileTO
            {
                Template = holidayConfig.mechanics.playerVehicle_id,
                CurrentSkin = holidayConfig.flavour.playerVehicleSkin_id.GetValueOrDefault(0U),
                CurrentLivery = holidayConfig.flavour.playerVehicleLivery,
                CurrentBody = holidayConfig.flavour.playerVehicleBody_id.GetValueOrDefault(0U),
                Upgrades = holidayConfig.MakeFreeUpgradeItems()
            };
        }

        public BuyUpgradeResult BuyUpgrade(HolidayConfig holidayConfig, HolidayVehicleUpgrade holidayUpgrade, OpTypes op)
        {
            if (holidayConfig == null)
            {
                return BuyUpgradeResult.Error_InvalidHoliday;
            }
            if (holidayUpgrade == null)
            {
                return BuyUpgradeResult.Error_InvalidUpgrade;
            }
            if (currentVehicle == null)
            {
                return BuyUpgradeResult.Error_VehicleNotSetUp;
            }

            HolidayVehicleUpgrade[] allUpgrades = holidayConfig.mechanics.GetVehicleUpgrades();
            // The upgrade must be one of this holiday's configured upgrades, so callers cannot
            // pass an upgrade taken from another holiday.
            if (!allUpgrades.Contains(holidayUpgrade))
            {
                return BuyUpgradeResult.Error_UpgradeNotInHoliday;
            }

            DateTime now = profile.Time.GetUtcNow();
            HolidayState holState = profile.Holidays.GetHolidayState(holidayConfig, now);
            if (holState != HolidayState.Running)
            {
                return BuyUpgradeResult.Error_HolidayNotRunning;
            }


            int localUpgradeIdx = -1;
            // Only the first owned entry of the same type is compared. For example, owned {stars
            // 1, level 3}: offered stars 0 gives StarsDowngrade; stars 1 level 3 or lower gives
            // AlreadyPurchased; stars 1 level 4, or stars 2 at any level, passes. No owned entry
            // of the type leaves the index at -1.
            for (int i = 0; i < currentVehicle.Upgrades.Length; i++)
            {
                UpgradeItem localUpgrade = currentVehicle.Upgrades[i];
                if (localUpgrade.upgradeType == holidayUpgrade.upgradeType)
                {
                    if (holidayUpgrade.stars < localUpgrade.stars)
                    {
                        return BuyUpgradeResult.Error_StarsDowngrade;
                    }

                    if (holidayUpgrade.stars == localUpgrade.stars)
                    {
                        if (localUpgrade.level >= holidayUpgrade.level)
                        {
                            return BuyUpgradeResult.Error_AlreadyPurchased;
                        }
                    }

                    localUpgradeIdx = i;
                    break;
                }
            }

            // Cost is checked after ownership, so an owned upgrade reports AlreadyPurchased even
            // when the player is also short of resources.
            if (!profile.Resources.CanAfford(holidayUpgrade.cost))
            {
                return BuyUpgradeResult.Error_CannotAfford;
            }

            // OpTypes.Fake stops here, returning Success with no spend, mutation, event or save.
            if (op == OpTypes.Real)
            {
                profile.Resources.Spend(holidayUpgrade.cost, RewardTerminal.HolidayVehicleUpgrade);

                UpgradeItem upgradeToChange;
                if (localUpgradeIdx == -1)
                {
                    upgradeToChange = new UpgradeItem();
                    // A type with no owned entry gets a new item appended; the fields are filled
                    // in below.
                    ArrayExtensions.AddToArray(ref currentVehicle.Upgrades, upgradeToChange);
                }
                else
                {
                    upgradeToChange = currentVehicle.Upgrades[localUpgradeIdx];
                }

                upgradeToChange.level = holidayUpgrade.level;
                upgradeToChange.stars = holidayUpgrade.stars;
                upgradeToChange.upgradeType = holidayUpgrade.upgradeType;

                bus.Fire(new VehicleUpgraded
                {
                    template = holidayConfig.mechanics.playerVehicle,
                    type = holidayUpgrade.upgradeType
                });

                // Marks the profile dirty so the new upgrades reach PopulateToTO on the next save.
                profile.MarkDirty();

                PangolinAnalytics.TrackHolidayUpgradePurchase(holidayUpgrade);
            }

            return BuyUpgradeResult.Success;
        }

        public int GetCurrentLevel(UpgradeType upgradeOptionUpgradeType)
        {
            // Returns the level of the first entry of that type, or 0 when the vehicle has none.
            foreach (UpgradeItem item in currentVehicle.Upgrades)
            {
                if (item.upgradeType == upgradeOptionUpgradeType)
                {
                    return item.level;
                }
            }

            return 0;
        }

        public VehicleProfileTO GetVehicleTo(VehicleTemplate template)
        {
            if (template != null && currentVehicle != null)
            {
                // Matches on an exact, case-sensitive template id. Any other template, or a null
                // vehicle, gives null.
                if (string.Equals(template.id, currentVehicle.Template, StringComparison.Ordinal))
                {
                    return currentVehicle;
                }
            }

            return null;
        }

        public int HowManyGarageUpgradesCanIDo()
        {
            int canbuy = 0;
            HolidayConfig config = this.profile.Holidays.GetLatestHoliday();
            if (config != null)
            {
                // Each upgrade is tested on its own against current resources, so affordability is
                // not summed. Two upgrades that are each affordable both count even if buying one
                // would leave too little for the other.
                foreach (HolidayVehicleUpgrade upgrade in config.mechanics.GetVehicleUpgrades())
                {
                    if (BuyUpgrade(config,upgrade,OpTypes.Fake) == BuyUpgradeResult.Success)
                    {
                        canbuy++;
                    }
                }
            }
            return canbuy;
        }
    }
}
