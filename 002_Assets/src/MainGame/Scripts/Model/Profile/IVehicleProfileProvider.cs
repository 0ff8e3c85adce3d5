using pelvotro.eventbus;
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.model
{
    /// <summary>
    /// Gives the garage screens the vehicle to show and its upgrades, and tells them on UpgradeBus when they change.
    /// </summary>
    public interface IVehicleProfileProvider
    {
        VehicleProfileTO CurrentVehicle { get; }
        EventBus UpgradeBus { get; }

        int GetCurrentLevel(UpgradeType upgradeType);
        VehicleProfileTO GetVehicleTo(VehicleTemplate template);
        int HowManyGarageUpgradesCanIDo();
    }
}
