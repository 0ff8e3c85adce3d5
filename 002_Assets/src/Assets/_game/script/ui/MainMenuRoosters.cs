/*
 * Keeps the main menu's indicator symbols current. On start and after every SaveEvent it
 * recomputes, from the player profile and game config, the garage count, the completed-mission
 * counts, and whether any drone or pickup action would succeed. It then refreshes the main shop.
 * The drone and pickup checks call the profile's unlock and upgrade methods with OpTypes.Fake and
 * stop at the first Success. A SetHolidayMode event only refreshes the shop.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model.profile;
using TorviNex.Linq;
using System.Linq;
using UnityEngine;

namespace pelvotro.pangolin.ui
{
	public class MainMenuRoosters : MonoBehaviour
	{
		[SerializeField]
		private RoosterSymbol garageRooster;

		[SerializeField]
		private RoosterSymbol dronesRooster;

		[SerializeField]
		private RoosterSymbol pickupsRooster;

		[SerializeField]
		private RoosterSymbol missionsRooster;

		[SerializeField]
		private RoosterSymbol eventMissionsRooster;

		private void Start()
		{
			// Runs once before subscribing, so the symbols are correct from the first frame
			// instead of only after the next save.
			CheckRoosters();
			App.Instance.Bus.AddListener<SaveEvent>(OnSave, gameObject);
			App.Instance.Bus.AddListener<SetHolidayMode>(OnSetHolidayMode, gameObject);
		}

		private void OnSetHolidayMode(SetHolidayMode set)
		{
			App.Instance.Profile.MainShop.RefreshShop();
		}

		private void OnSave(SaveEvent save)
		{
			CheckRoosters();
		}

		private void CheckRoosters()
		{
			var howManyGarageUpgradesCanIDo = HowManyGarageThingsCanIDo();
			// The garage symbol is on when the count is above zero and shows that count; the drone
			// and pickup symbols get a count of 0.
			garageRooster.Setup(howManyGarageUpgradesCanIDo > 0, howManyGarageUpgradesCanIDo);
			dronesRooster.Setup(CanDoDroneThings(), 0);
			pickupsRooster.Setup(CanDoPickupThings(), 0);
			var missions = CanDoMissionThings(out int count, false);
			missionsRooster.Setup(missions, count);
			// The event count includes the regular missions: for example, 2 completed active
			// missions plus a completed event mission show 2 on the missions symbol and 3 on the
			// event symbol.
			missions = CanDoMissionThings(out count, true);
			eventMissionsRooster.Setup(missions, count);

			App.Instance.Profile.MainShop.RefreshShop();
		}

		private bool CanDoMissionThings(out int count, bool includeEventMission)
		{
			PlayerProfile profile = App.Instance.Profile;
			count = 0;
			foreach (var mission in profile.Missions.ActiveMissions)
			{ 
				if (mission.Entry.Complete)
				{
					count++;
				}
			}

			// The event mission adds at most one, and only when it exists and is complete.
			if (includeEventMission && profile.Events.ActiveMission != null && profile.Events.ActiveMission.Entry.Complete)
			{
				count++;
			}

			return count > 0;
		}

		private bool CanDoPickupThings()
		{
			PlayerProfile profile = App.Instance.Profile;
			GameConfig configData = GameConfigHandler.Instance.Data;
			var upgrades = configData.GlobalConfig.PlayerUpgradeSet;
			foreach (var upgrade in upgrades.upgradeOptions)
			{
				if (upgrade.upgradeCategory != UpgradeCategoryType.Pickup)
				{
					continue;
				}

				// For each pickup-category upgrade, either a successful unlock or a successful
				// upgrade is enough to return true.
				if (profile.ItemUpgrades.UnlockUpgrade(upgrades, upgrade.upgradeType, OpTypes.Fake) == PlayerItemUpgrades.UnlockUpgradeResult.Success)
				{
					return true;
				}

				if (profile.ItemUpgrades.Upgrade(upgrades, upgrade.upgradeType, OpTypes.Fake) == PlayerItemUpgrades.UpgradeResult.Success)
				{
					return true;
				}
			}

			// Transformation vehicle upgrades count only while that feature flag is on.
			if (FeatureFlags.Transformations)
			{
				var vehicles = configData.TransformationVehicleDatabase;
				foreach (var vehicle in vehicles)
				{
					foreach (var upgrade in vehicle.upgradeOptions)
					{
						PlayerGarage.UnlockVehicleUpgradeResult unlockResult = profile.Garage.UnlockVehicleUpgrade(vehicle, upgrade.upgradeType, OpTypes.Fake);
						if (unlockResult == PlayerGarage.UnlockVehicleUpgradeResult.Success)
						{
							return true;
						}

						PlayerGarage.UpgradeVehicleResult upgradeResult = profile.Garage.UpgradeVehicle(vehicle, upgrade.upgradeType, OpTypes.Fake);
						if (upgradeResult == PlayerGarage.UpgradeVehicleResult.Success)
						{
							return true;
						}
					}
				}
			}

			return false;
		}

		private bool CanDoDroneThings()
		{
			PlayerProfile profile = App.Instance.Profile;
			IPlayerGarage vehicles = profile.Garage;
			var drones = GameConfigHandler.Instance.Data.DroneDatabase;
			foreach (var drone in drones)
			{
				foreach (var upgrade in drone.upgradeOptions)
				{
					if (vehicles.UnlockDroneUpgrade(drone, upgrade.upgradeType, OpTypes.Fake) == PlayerGarage.UnlockDroneUpgradeResult.Success)
					{
						return true;
					}

					if (vehicles.UpgradeDrone(drone, upgrade.upgradeType, OpTypes.Fake) == PlayerGarage.UpgradeDroneResult.Success)
					{
						return true;
					}
				}
			}

			// After the drone database, player upgrades in the Drone category are checked the same
			// way as pickups.
			var upgradeSet = GameConfigHandler.Instance.Data.GlobalConfig.PlayerUpgradeSet;
			foreach (var upgrade in upgradeSet.upgradeOptions)
			{
				if (upgrade.upgradeCategory != UpgradeCategoryType.Drone)
				{
					continue;
				}

				if (profile.ItemUpgrades.UnlockUpgrade(upgradeSet, upgrade.upgradeType, OpTypes.Fake) == PlayerItemUpgrades.UnlockUpgradeResult.Success)
				{
					return true;
				}

				if (profile.ItemUpgrades.Upgrade(upgradeSet, upgrade.upgradeType, OpTypes.Fake) == PlayerItemUpgrades.UpgradeResult.Success)
				{
					return true;
				}
			}

			return false;
		}

		private int HowManyGarageThingsCanIDo()
		{
			PlayerProfile profile = App.Instance.Profile;
			IPlayerGarage vehicles = profile.Garage;
			int howManyGarageUpgradesCanIDo = vehicles.HowManyGarageUpgradesCanIDo();

			// Unseen skins add to the garage count, so a new skin turns the symbol on even when no
			// upgrade is available.
			howManyGarageUpgradesCanIDo += profile.Skins.UnseenSkins.Count();

			return howManyGarageUpgradesCanIDo;
		}
	}
}
