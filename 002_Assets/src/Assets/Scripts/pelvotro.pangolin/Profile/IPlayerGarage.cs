/*
 * Garage part of the player profile, covering the current vehicle, owned vehicles, drones, bodies,
 * liveries, skins and upgrades. As an IProfileComponent it is filled from a UserProfileTO and
 * written back to one. Most of its changing operations return a nested PlayerGarage result type.
 */
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

public interface IPlayerGarage : IProfileComponent
{
	VehicleProfileTO CurrentVehicle { get; }
	List<VehicleProfileTO> Vehicles { get; }

	/// <summary>
	/// The vehicle and drone versions of upgrade level, cost and max level are overloads, chosen by
	/// the profile or template type passed in.
	/// </summary>
	int GetUpgradeLevel(VehicleProfileTO profile, UpgradeType type);
	/// <summary>
	/// OpTypes defaults to Real here and on the other changing calls, so callers that want Fake
	/// must pass it explicitly.
	/// </summary>
	PlayerGarage.UpgradeVehicleResult UpgradeVehicle(VehicleTemplate template, UpgradeType type, OpTypes opType = OpTypes.Real);
	PlayerGarage.UpgradeDroneResult UpgradeDrone(DroneTemplate template, UpgradeType type, OpTypes opType = OpTypes.Real);
	PlayerGarage.UnlockDroneResult UnlockDrone(DroneTemplate template, OpTypes opType = OpTypes.Real);
	PlayerGarage.SetCurrentVehicleResult SetCurrentVehicle(VehicleProfileTO vehicle, OpTypes opType = OpTypes.Real);
	int GetUpgradeMaxLevel(DroneTemplate template, UpgradeType type);
	PlayerGarage.UnlockDroneUpgradeResult UnlockDroneUpgrade(DroneTemplate template, UpgradeType type, OpTypes opType = OpTypes.Real);
	void SetActiveLivery(LiverySlot livery);
	void SetActiveSkin(SkinConfig skin);
	SkinConfig GetActiveSkin();
	PlayerGarage.UnlockVehicleUpgradeResult UnlockVehicleUpgrade(VehicleTemplate template, UpgradeType type, OpTypes opType = OpTypes.Real);
	VehicleProfileTO GetVehicleTO(VehicleTemplate template);
	void SetCurrentBody(VehicleBodyConfig bodyConfig);
	bool IsUpgradeUnlocked(VehicleProfileTO vehicleTO, UpgradeType type);
	PlayerGarage.UnlockVehicleResult UnlockVehicle(VehicleTemplate template, OpTypes opType = OpTypes.Real);
	PlayerGarage.UpgradeDroneStarsResult UpgradeDroneStars(DroneTemplate template, OpTypes opType = OpTypes.Real);
	PlayerGarage.FitBodyResult AttachBody(VehicleBodyConfig bodyConfig, OpTypes opType = OpTypes.Real);
	void RemoveBody(uint bodyId);
	VehicleTemplate GetCurrentVehicleTemplate();
	Resource GetUpgradeCost(VehicleProfileTO profile, UpgradeType type);
	int GetUpgradeMaxLevel(VehicleTemplate template, UpgradeType type);
	/// <summary>
	/// Returns a List&lt;object&gt;, so callers must know the element types to inspect the results.
	/// </summary>
	List<object> CheckVehicleUnlockValidation(VehicleTemplate template);
	int GetStarLevel(DroneTemplate template);
	/// <summary>
	/// Unlike the template overload, this one also takes an upgrade type.
	/// </summary>
	int GetStarLevel(DroneProfileTO profile, UpgradeType type);
	int GetUpgradeLevel(DroneProfileTO profile, UpgradeType type);
	Resource GetUpgradeCost(DroneProfileTO profile, UpgradeType type);
	List<object> CheckDroneUnlockValidation(DroneTemplate template);
	LiverySlot GetActiveLivery();
	void ReattachBody(VehicleBodyConfig bodyConfig);
	DroneProfileTO GetDrone(DroneTemplate droneTemplate);
	DroneProfileTO GetDrone(string droneId);
	DroneProfileTO GetRandomDrone();
	void ProcessAutoUnlocks();
	int HowManyGarageUpgradesCanIDo();
}
