/*
 * Keeps the player's owned vehicles and drones and carries out garage actions on them: unlocking
 * vehicles and drones, unlocking and levelling their upgrades, raising star ranks, choosing the
 * current vehicle, and setting its livery, skin and body. Owned items are profile records linked
 * to config templates by template id. Each action checks template, ownership, requirements and
 * cost in turn and returns the first failure as an enum value. With OpTypes.Fake only the checks
 * run, which HowManyGarageUpgradesCanIDo uses to count available actions; a real run changes the
 * records and, for most actions, spends resources, fires events and marks the profile dirty.
 * PopulateFromTO and PopulateToTO move the lists to and from a saved user profile, and
 * ProcessAutoUnlocks grants the starting vehicle and free items.
 */
using System;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;
using pangolin.Utility;


/// <summary>
/// State lives in the vehicles and Drones lists and the currentVehicle reference; most resource,
/// stat and event calls go through the PlayerProfile given to the constructor, though analytics
/// shortfalls and VehicleAvailableEvent go through App.Instance.
/// </summary>
public class PlayerGarage : IProfileComponent, IPlayerGarage, IDisposable
{
	/// <summary>
	/// Each result enum lists the outcomes of one operation: Success is 0, and the method returns
	/// the value for the first of its checks that fails, leaving all state untouched.
	/// </summary>
	public enum UpgradeVehicleResult
	{
		Success = 0,
		Error_InvalidUpgradeType = 1,
		Error_VehicleNotOwned = 2,
		Error_UpgradeFeatureNotUnlocked = 3,
		/// <summary>
		/// Also returned when the level has hit the cap set by the upgrade's current star count,
		/// not only the configured maxLevel.
		/// </summary>
		Error_MaxLevelReached = 4,
		Error_InvalidLevelCostData = 5,
		Error_CantAffordUpgrade = 6,
		Error_InvalidTemplate = 7
	}

	public enum UpgradeVehicleStarsResult
	{
		Success = 0,
		Error_InvalidTemplate = 1,
		Error_VehicleNotUnlocked = 2,
		Error_UpgradeHasNoStarLimit = 3,
		Error_UpgradeNotUnlocked = 4,
		Error_AlreadyAtMaximumStars = 5
	}

	public enum UnlockVehicleUpgradeResult
	{
		Success = 0,
		Error_InvalidUpgradeType = 1,
		Error_VehicleNotOwned = 2,
		Error_UpgradeFeatureAlreadyUnlocked = 3,
		Error_CantAffordUnlock = 4,
		Error_InvalidTemplate = 5
	}

	public enum UnlockVehicleResult
	{
		Success = 0,
		Error_InvalidTemplate = 1,
		Error_CantAffordUnlock = 2,
		Error_AlreadyUnlocked = 3,
		Error_RequirementNotMet = 4,
		Error_RequireOtherVehicle = 5,
		Error_RequirePlayerLevel = 6,
		Error_RequireStatValue = 7
	}

	public enum SetCurrentVehicleResult
	{
		Success = 0,
		Error_InvalidVehicle = 1,
		Error_VehicleNotUnlocked = 2
	}

	public enum UpgradeDroneResult
	{
		Success = 0,
		Error_InvalidUpgradeType = 1,
		Error_DroneNotOwned = 2,
		Error_UpgradeFeatureNotUnlocked = 3,
		Error_MaxLevelReached = 4,
		Error_InvalidLevelCostData = 5,
		Error_CantAffordUpgrade = 6,
		Error_InvalidTemplate = 7
	}

	public enum UpgradeDroneStarsResult
	{
		Success = 0,
		Error_InvalidTemplate = 1,
		Error_DroneNotUnlocked = 2,
		Error_UpgradeHasNoStarLimit = 3,
		Error_UpgradeNotUnlocked = 4,
		Error_AlreadyAtMaximumStars = 5
	}

	public enum UnlockDroneResult
	{
		Success = 0,
		Error_InvalidTemplate = 1,
		Error_CantAffordUnlock = 2,
		Error_AlreadyUnlocked = 3,
		Error_RequirementNotMet = 4
	}

	public enum UnlockDroneUpgradeResult
	{
		Success = 0,
		Error_InvalidUpgradeType = 1,
		Error_DroneNotOwned = 2,
		Error_UpgradeFeatureAlreadyUnlocked = 3,
		Error_CantAffordUnlock = 4,
		Error_InvalidTemplate = 5
	}

	public enum FitBodyResult
	{
		Success = 0,
		Error_NoCurrentVehicle = 1,
		/// <summary>
		/// AttachBody returns this for any owned vehicle that already carries the body, the current
		/// vehicle included.
		/// </summary>
		Error_BodyAlreadyAttachedToAnotherVehicle = 2,
		Error_CantAffordAttachment = 3
	}

    /// <summary>
    /// Vehicles returns this same list object; PopulateFromTO replaces it with a new list, so a
    /// reference taken before loading no longer sees changes.
    /// </summary>
    public List<VehicleProfileTO> vehicles = new List<VehicleProfileTO>();
    /// <summary>
    /// Either null or one of the records in vehicles, because SetCurrentVehicle only accepts a
    /// record contained in the list. SetActiveLivery, SetActiveSkin, GetActiveLivery and
    /// GetCurrentVehicleTemplate require it to be set.
    /// </summary>
    private VehicleProfileTO currentVehicle;
    public List<VehicleProfileTO> Vehicles {
	    get {
		    return vehicles;
	    }
    }

    public VehicleProfileTO CurrentVehicle {
	    get { return currentVehicle; }
    }

    /// <summary>
    /// Owned drone records, linked to drone templates by their Template id string; PopulateFromTO
    /// replaces the whole list.
    /// </summary>
    public List<DroneProfileTO> Drones = new List<DroneProfileTO>();
    // The drone in each of the drone screen's two slots (left, right), null for an empty slot; the profile keeps none.
    public readonly DroneProfileTO[] EquippedDrones = new DroneProfileTO[2];

	public readonly PlayerProfile Profile;
	public readonly Command<VehicleProfileTO> OnVehicleSelected = new Command<VehicleProfileTO>();
	/// <summary>
	/// Fired by a real UnlockDroneUpgrade with the drone template and upgrade type; drone upgrade
	/// unlocks raise no event on the profile bus.
	/// </summary>
	public readonly Command<DroneTemplate, UpgradeType> OnDroneUpgradeUnlocked = new Command<DroneTemplate, UpgradeType>();

	/// <summary>
	/// The garage starts with empty lists and no current vehicle until PopulateFromTO fills it.
	/// </summary>
	public PlayerGarage(PlayerProfile profile)
	{
		Profile = profile;
	}

	public void Dispose()
	{
	}

	/// <summary>
	/// Linear search by template id that returns the first matching record, or null when the id is
	/// not owned.
	/// </summary>
	public DroneProfileTO GetDrone (string droneId)
	{
		foreach (var droneProfileTo in Drones)
		{
			if (droneProfileTo.Template == droneId)
			{
				return droneProfileTo;
			}
		}
		return null;
	}

	public DroneProfileTO GetDrone (DroneTemplate droneTemplate)
	{
		// A null template gives null instead of an exception from reading its id.
		if(droneTemplate == null)
			return null;
		
		return GetDrone(droneTemplate.id);
	}

	public DroneProfileTO GetRandomDrone()
	{
		if (Drones.Count == 0)
		{
			return null;
		}
		// With one drone it is returned directly, without drawing a random number.
		if (Drones.Count == 1)
		{
			return Drones[0];
		}
		// Range with int arguments excludes the upper bound, so with 3 drones the index is 0, 1 or
		// 2.
		int randomDroneIdx = UnityEngine.Random.Range(0, Drones.Count);
		return Drones[randomDroneIdx];
	}

	// How many garage things the player can do now: vehicles to unlock, and upgrades of the current vehicle to unlock or buy.
	public int HowManyGarageUpgradesCanIDo()
	{
		int result = 0;
		// Every check runs with OpTypes.Fake, so nothing is spent or changed. Only the player
		// vehicle database is scanned, and only the current vehicle's upgrades are examined.
		// Unlocking succeeds only for an upgrade missing from the record and UpgradeVehicle only
		// for one already in it, so each option adds at most one. Example: one lockable affordable
		// vehicle, plus a current vehicle with a locked affordable option and two unlocked options
		// of which one can afford its next level, gives 3.
		foreach (VehicleTemplate vehicle in GameConfigHandler.Instance.Data.PlayerVehicleDatabase)
		{
			if (UnlockVehicle(vehicle, OpTypes.Fake) == UnlockVehicleResult.Success)
				result++;

			if (currentVehicle == null || currentVehicle.Template != vehicle.id)
				continue;
			foreach (var upgrade in vehicle.upgradeOptions)
			{
				if (UnlockVehicleUpgrade(vehicle, upgrade.upgradeType, OpTypes.Fake) == UnlockVehicleUpgradeResult.Success)
					result++;
				if (UpgradeVehicle(vehicle, upgrade.upgradeType, OpTypes.Fake) == UpgradeVehicleResult.Success)
					result++;
			}
		}
		return result;
	}

	public void ProcessAutoUnlocks()
	{
		// Owning the starting vehicle first lets vehicles that require it pass the other-vehicle
		// check in the loops below; on a profile that already owns it, UnlockVehicle returns
		// Error_AlreadyUnlocked and changes nothing.
		UnlockVehicle(GameConfigHandler.Instance.Data.GlobalConfig.StartingVehicle);
		// The starting vehicle is made available without a VehicleAvailableEvent, whether or not
		// its requirements are met.
		if (!Profile.AvailableVehicles.Contains(GameConfigHandler.Instance.Data.GlobalConfig.StartingVehicle.id))
		{
			Profile.AvailableVehicles.Add(GameConfigHandler.Instance.Data.GlobalConfig.StartingVehicle.id);
		}

		foreach (var vehicle in GameConfigHandler.Instance.Data.PlayerVehicleDatabase)
		{
			List<object> requirements = CheckVehicleUnlockValidation(vehicle);
			// The event fires only when the id is first added, so repeated runs do not announce
			// the same vehicle again.
			if (requirements == null || requirements.Count == 0)
			{
				if (!Profile.AvailableVehicles.Contains(vehicle.id))
				{
					Profile.AvailableVehicles.Add(vehicle.id);

					App.Instance.Bus.Fire(new VehicleAvailableEvent {VehicleTemplate = vehicle});
				}
			}

			// A null unlockCost marks a free vehicle. UnlockVehicle still checks ownership and
			// requirements, so this grants it only when they pass. A free player vehicle unlocked
			// here also becomes the current vehicle, so the last one newly unlocked in database
			// order ends up selected. Vehicles unlocked earlier in the loop count as owned for
			// later requirement checks.
			if (vehicle.unlockCost == null)
			{
				UnlockVehicle(vehicle);
			}
		}
		// Same pass for transformation vehicles; when UnlockVehicle grants one that is not in the
		// player database, it counts TransformationsUnlocked and leaves the current vehicle
		// unchanged.
		foreach (var vehicle in GameConfigHandler.Instance.Data.TransformationVehicleDatabase)
		{
			List<object> requirements = CheckVehicleUnlockValidation(vehicle);
			if (requirements == null || requirements.Count == 0)
			{
				if (!Profile.AvailableVehicles.Contains(vehicle.id))
				{
					Profile.AvailableVehicles.Add(vehicle.id);

					App.Instance.Bus.Fire(new VehicleAvailableEvent {VehicleTemplate = vehicle});
				}
			}

			if (vehicle.unlockCost == null)
			{
				UnlockVehicle(vehicle);
			}
		}
		
		// Covers every owned vehicle, including those unlocked above, and grants any free upgrade
		// option its record lacks; options already present return
		// Error_UpgradeFeatureAlreadyUnlocked with no change. Each record's Template must resolve
		// to a template here.
		foreach (var vehicleTO in vehicles)
		{
			VehicleTemplate vehicleTemplate = GameConfigHandler.Instance.GetVehicleById(vehicleTO.Template);
			foreach (var upgrade in vehicleTemplate.upgradeOptions)
			{
				if (upgrade.unlockCost == null)
				{
					UnlockVehicleUpgrade(vehicleTemplate, upgrade.upgradeType);
				}
			}
		}
		// Same pass for drones; each free upgrade unlocked here also adds 1 to the DronesUnlocked
		// and DronesStars stats through UnlockDroneUpgrade.
		foreach (var droneTO in Drones)
		{
			DroneTemplate droneTemplate = GameConfigHandler.Instance.Data.GetDroneDatabaseById(droneTO.Template);
			foreach (var upgrade in droneTemplate.upgradeOptions)
			{
				if (upgrade.unlockCost == null)
				{
					UnlockDroneUpgrade(droneTemplate, upgrade.upgradeType);
				}
			}
		}
	}

	public void PopulateFromTO(UserProfileTO userProfile)
	{
		// The new list holds the same record objects as the saved array, so edits below also
		// change the records inside userProfile.
		vehicles = new List<VehicleProfileTO>(userProfile.Vehicles);
		// The template id is preferred and the record id is used only when no template id is
		// stored. This must run before the loop below nulls the ids, because the fallback compares
		// them. With no match, currentVehicle becomes null.
		if (!string.IsNullOrEmpty(userProfile.CurrentVehicleTemplateId))
		{
			currentVehicle = vehicles.Find(v => v.Template == userProfile.CurrentVehicleTemplateId);
		}
		else
		{
			currentVehicle = vehicles.Find(v => v.id == userProfile.CurrentVehicleId);
		}

		//clear ids
		foreach (var vo in vehicles)
		{
			// Ids are dropped once the current vehicle is found; PopulateToTO saves the selection
			// by template id instead.
			vo.id = null;
			// An old-format skin id is converted only when CurrentSkin is still 0, so an existing
			// CurrentSkin wins. CurrentSkinOld is cleared either way, including when no config
			// matches, which leaves CurrentSkin at 0.
			if (!string.IsNullOrEmpty(vo.CurrentSkinOld))
			{
				if (vo.CurrentSkin == 0)
				{
					//convert from old id to our id
					SkinConfig skinConfig = GameConfigHandler.Instance.GetSkinConfigByOldId(vo.CurrentSkinOld);
					if (skinConfig != null)
					{
						vo.CurrentSkin = skinConfig.id;
					}
				}
				vo.CurrentSkinOld = null;
			}
		}
		// Drone records are copied and their ids cleared in the same way; drones have no current
		// selection to resolve first.
		Drones = new List<DroneProfileTO>(userProfile.Drones);

		//clear ids
		foreach (var vo in Drones)
		{
			vo.id = null;
		}
	}

	public void PopulateToTO(UserProfileTO userProfile)
	{
		// With no current vehicle, CurrentVehicleTemplateId keeps whatever value the target
		// already had; CurrentVehicleId is never written.
		if (currentVehicle != null)
		{
			userProfile.CurrentVehicleTemplateId = currentVehicle.Template;
		}

		if (this.Vehicles != null)
		{
			// ToArray copies the references, so the saved arrays share their record objects with
			// the garage.
			userProfile.Vehicles = this.Vehicles.ToArray();
		}
		
		if (this.Drones != null)
		{
			userProfile.Drones = this.Drones.ToArray();
		}
	}

	public VehicleTemplate GetCurrentVehicleTemplate()
	{
		// Requires a current vehicle. The lookup uses the player vehicle database only, whereas
		// other methods use GetVehicleById.
		var vehicleTemplate = GameConfigHandler.Instance.Data.GetPlayerVehicleDatabaseById(currentVehicle.Template);
		return vehicleTemplate;
	}

	public int GetUpgradeLevel(VehicleProfileTO profile, UpgradeType type)
	{
		// Returns 0 both for a null profile and for an upgrade that is not unlocked, so a new
		// upgrade at level 0 reads the same as a locked one; IsUpgradeUnlocked tells them apart.
		int level = 0;
		if (profile == null)
			return level;

		foreach (var upgradeItem in profile.Upgrades)
		{
			if (upgradeItem.upgradeType == type)
			{
				return upgradeItem.level;
			}
		}

		return level;
	}

	public Resource GetUpgradeCost(VehicleProfileTO profile, UpgradeType type)
	{
		// profile must not be null: GetUpgradeLevel accepts null, but the template lookup reads
		// profile.Template.
		int currentLevel = GetUpgradeLevel(profile, type);
		VehicleTemplate vehicleTemplate = GameConfigHandler.Instance.GetVehicleById(profile.Template);
		if (vehicleTemplate == null)
			return null;

		int maxLevel = GetUpgradeMaxLevel(vehicleTemplate, type);
		// levelCost[i] is the price of going from level i to i + 1. With maxLevel 5, levels 0 to 3
		// return levelCost[0] to levelCost[3] and level 4 returns null. The star cap that
		// UpgradeVehicle applies is not considered here.
		if (currentLevel + 1 >= maxLevel)
		{
			//already at max
			return null;
		}

		pelvotro.pangolin.config.UpgradeItem upgradeItem = ArrayUtils.Find(vehicleTemplate.upgradeOptions, s => s.upgradeType == type);
		if (upgradeItem == null)
			return null;

		pelvotro.pangolin.config.UpgradeItem upgradeConfigItem = ArrayUtils.Find(vehicleTemplate.upgradeOptions, s => s.upgradeType == type);
		if (upgradeConfigItem == null)
			return null;

		// The cost table needs at least maxLevel - 1 entries for this index to stay in range.
		return upgradeItem.levelCost[currentLevel];
	}

	public bool IsUpgradeUnlocked(VehicleProfileTO vehicleTO, UpgradeType type)
	{
		if (vehicleTO == null)
			return false;

		// An upgrade counts as unlocked as soon as the record holds an entry for its type,
		// whatever its level.
		foreach (var upgrade in vehicleTO.Upgrades)
		{
			if (upgrade.upgradeType == type)
			{
				return true;
			}
		}

		return false;
	}

	public int GetUpgradeMaxLevel(VehicleTemplate template, UpgradeType type)
	{
		// Returns 0 when the template is null or has no option of this type.
		int level = 0;
		if (template == null)
			return level;

		pelvotro.pangolin.config.UpgradeItem upgradeItem = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
		if (upgradeItem == null)
			return level;

		level = upgradeItem.maxLevel;
		return level;
	}

	public UpgradeVehicleResult UpgradeVehicle(VehicleTemplate template, UpgradeType type,
		OpTypes opType = OpTypes.Real)
	{
		if (template == null)
		{
			return UpgradeVehicleResult.Error_InvalidTemplate;
		}

		// The option must exist on the template, the vehicle must be owned, and the upgrade must
		// be unlocked, checked in that order.
		pelvotro.pangolin.config.UpgradeItem upgradeItem = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);

		if (upgradeItem == null)
			return UpgradeVehicleResult.Error_InvalidUpgradeType;

		VehicleProfileTO vehicleProfileTO = Vehicles.Find(s => s.Template == template.id);
		if (vehicleProfileTO == null)
			return UpgradeVehicleResult.Error_VehicleNotOwned;

		pelvotro.pangolin.model.UpgradeItem upgradeItemTO = ArrayUtils.Find(vehicleProfileTO.Upgrades, s => s.upgradeType == type);
		if (upgradeItemTO == null)
			return UpgradeVehicleResult.Error_UpgradeFeatureNotUnlocked;

		//max level it can reach with stars + 1 so we can get locked star level message
		int maxLevel = upgradeItem.stars > 0 ? upgradeItemTO.stars * upgradeItem.levelsPerStar - 1 : upgradeItem.maxLevel;
		// Trace with stars configured, levelsPerStar 5 and record stars 1: maxLevel is 4, so
		// upgrades are refused from level 3 and the highest level reached is 3. With stars 2,
		// maxLevel is 9 and the highest level is 8. Without stars and maxLevel 10, the highest
		// level is 9, the same point where GetUpgradeCost starts returning null.
		if (upgradeItemTO.level >= maxLevel - 1)
		{
			return UpgradeVehicleResult.Error_MaxLevelReached;
		}

		// A level past the end of the cost table, or a null entry, returns
		// Error_InvalidLevelCostData instead of throwing.
		if (upgradeItem.levelCost.Length <= upgradeItemTO.level)
		{
			return UpgradeVehicleResult.Error_InvalidLevelCostData;
		}

		Resource levelCost = upgradeItem.levelCost[upgradeItemTO.level];
		if (levelCost == null)
		{
			return UpgradeVehicleResult.Error_InvalidLevelCostData;
		}

		// On real runs the shortfall is logged as cost minus the amount held in
		// App.Instance.Profile; a cost of 500 with 320 held logs 180.
		if (!Profile.Resources.CanAfford(levelCost))
		{
			if (opType == OpTypes.Real)
			{
				PangolinAnalytics.TrackInGameInsufficientPurchase(template.id, levelCost, levelCost.amount - App.Instance.Profile.Resources.Get(levelCost.type));
			}
			return UpgradeVehicleResult.Error_CantAffordUpgrade;
		}

		// Resources are spent before the level rises, and the event fires after it, so listeners
		// read the new level. The sound and the purchase log only apply to a positive cost.
		if (opType == OpTypes.Real)
		{
			Profile.Resources.Spend(levelCost, RewardTerminal.Garage);

			upgradeItemTO.level++;

			Profile.EventBus.Fire(new VehicleUpgraded {template = template, type = type});

			if (levelCost.amount > 0)
			{
				if (upgradeItem != null && !string.IsNullOrEmpty(upgradeItem.sfx))
				{
					App.Instance.Sound.Play(upgradeItem.sfx);
				}
				PangolinAnalytics.TrackIGPurchase(template.id, "Vehicle", type, levelCost);
			}

			Profile.MarkDirty();
		}

		return UpgradeVehicleResult.Success;
	}

	public UnlockVehicleUpgradeResult UnlockVehicleUpgrade(VehicleTemplate template, UpgradeType type, OpTypes opType = OpTypes.Real)
	{
		if (template == null)
		{
			return UnlockVehicleUpgradeResult.Error_InvalidTemplate;
		}
		pelvotro.pangolin.config.UpgradeItem upgradeItem = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
		if (upgradeItem == null)
			return UnlockVehicleUpgradeResult.Error_InvalidUpgradeType;
		VehicleProfileTO vehicleProfileTO = Vehicles.Find(s => s.Template == template.id);
		if (vehicleProfileTO == null)
			return UnlockVehicleUpgradeResult.Error_VehicleNotOwned;
		pelvotro.pangolin.model.UpgradeItem upgradeItemTO = ArrayUtils.Find(vehicleProfileTO.Upgrades, s => s.upgradeType == type);
		// An existing entry blocks a second unlock, so a record never holds two entries of one
		// type.
		if (upgradeItemTO != null)
			return UnlockVehicleUpgradeResult.Error_UpgradeFeatureAlreadyUnlocked;
		Resource unlockCost = upgradeItem.unlockCost;

		// A null unlockCost means free, so the affordability check is skipped.
		if (unlockCost != null && !Profile.Resources.CanAfford(unlockCost))
		{
			return UnlockVehicleUpgradeResult.Error_CantAffordUnlock;
		}

		if (opType == OpTypes.Real)
		{
			if (unlockCost != null)
			{
				Profile.Resources.Spend(unlockCost, RewardTerminal.Garage);
			}

			// Array.Resize puts a new, longer array into the record's Upgrades field; a reference
			// to the old array no longer tracks the record.
			Array.Resize(ref vehicleProfileTO.Upgrades, vehicleProfileTO.Upgrades.Length + 1);

			// A new upgrade starts at level 0 with 1 star, whatever the star count of the record's
			// other entries; with levelsPerStar 5, UpgradeVehicle then caps it at level 3.
			vehicleProfileTO.Upgrades[vehicleProfileTO.Upgrades.Length - 1] = new pelvotro.pangolin.model.UpgradeItem()
			{
				level = 0,
				upgradeType = type,
				stars = 1
			};

			Profile.EventBus.Fire(new VehicleUpgradeUnlocked {template = template, type = type});

			if (unlockCost != null && unlockCost.amount > 0)
			{
				PangolinAnalytics.TrackIGPurchase(template.id, "Vehicle", type, unlockCost);
			}

			Profile.MarkDirty();
		}

		return UnlockVehicleUpgradeResult.Success;
	}

	public UpgradeVehicleStarsResult UpgradeVehicleStars(VehicleTemplate template, OpTypes opType = OpTypes.Real)
	{
		if (template == null)
		{
			return UpgradeVehicleStarsResult.Error_InvalidTemplate;
		}

		VehicleProfileTO vehicleProfileTO = GetVehicleTO(template);
		if (vehicleProfileTO == null)
		{
			return UpgradeVehicleStarsResult.Error_VehicleNotUnlocked;
		}

		// All-or-nothing check: every template option must have a star limit, be unlocked, and be
		// below that limit, and the first failure returns before anything changes.
		for (int i = 0; i < template.upgradeOptions.Length; i++)
		{
			if (template.upgradeOptions[i].stars == 0)
			{
				return UpgradeVehicleStarsResult.Error_UpgradeHasNoStarLimit;
			}

			pelvotro.pangolin.model.UpgradeItem upgradeItemTO = ArrayUtils.Find(vehicleProfileTO.Upgrades, s => s.upgradeType == template.upgradeOptions[i].upgradeType);
			if (upgradeItemTO == null)
				return UpgradeVehicleStarsResult.Error_UpgradeNotUnlocked;
			if(upgradeItemTO.stars >= template.upgradeOptions[i].stars)
			{
				return UpgradeVehicleStarsResult.Error_AlreadyAtMaximumStars;
			}
		}

		// A real run adds one star to every entry in the record. Example: two options with limits
		// 3 and 5, both entries at 2 stars, become 3 and 3; the next call returns
		// Error_AlreadyAtMaximumStars because the first entry has reached 3.
		for (int i = 0; i < vehicleProfileTO.Upgrades.Length; i++)
		{
			if (opType == OpTypes.Real)
			{
				vehicleProfileTO.Upgrades[i].stars++;
			}
		}

		return UpgradeVehicleStarsResult.Success;
	}

	public List<object> CheckVehicleUnlockValidation(VehicleTemplate template)
	{
		// Builds a new list of the unmet requirement objects on each call; an empty list means
		// every configured requirement is met. template must not be null.
		List<object> requirements = new List<object>();
		// VehicleUnlockRequirementOtherVehicle
		VehicleUnlockRequirementOtherVehicle requireVehicle = template.requireOtherVehicle;
		// The required vehicle counts as met once a record with its id is owned.
		if (requireVehicle != null)
		{
			VehicleProfileTO vehicleProfileTO = Vehicles.Find(s => s.Template == requireVehicle.vehicle_id);
			if (vehicleProfileTO == null)
				requirements.Add(requireVehicle);
		}

		// requirePlayerLevel
		VehicleUnlockRequirementPlayerLevel requirePlayerLevel = template.requirePlayerLevel;
		if (requirePlayerLevel != null)
		{
			if (Profile.Resources.Level < requirePlayerLevel.level)
			{
				requirements.Add(requirePlayerLevel);
			}
		}

		// requireStat
		VehicleUnlockRequirementStat requireStat = template.requireStat;
		if (requireStat != null)
		{
			var globalStatValue = Profile.Stats.Get(requireStat.stat, StatScopeType.Global);
			// The global stat must be at least the required value; a value below it adds the
			// requirement.
			if (globalStatValue < requireStat.value)
			{
				requirements.Add(requireStat);
			}
		}

		return requirements;
	}

	public UnlockVehicleResult UnlockVehicle(VehicleTemplate template, OpTypes opType = OpTypes.Real)
	{
		if (template == null)
		{
			return UnlockVehicleResult.Error_InvalidTemplate;
		}

		// Ownership is checked before requirements, so an owned vehicle reports
		// Error_AlreadyUnlocked even if its requirements are no longer met.
		VehicleProfileTO vehicleTO = Vehicles.Find(s => s.Template == template.id);
		if (vehicleTO != null)
		{
			return UnlockVehicleResult.Error_AlreadyUnlocked;
		}

		List<object> requirements = CheckVehicleUnlockValidation(template);
		if (requirements.Count > 0)
		{
			return UnlockVehicleResult.Error_RequirementNotMet;
		}

		if (template.unlockCost != null && !Profile.Resources.CanAfford(template.unlockCost))
		{
			return UnlockVehicleResult.Error_CantAffordUnlock;
		}

		if (opType == OpTypes.Real)
		{
			if (template.unlockCost != null)
			{
				Profile.Resources.Spend(template.unlockCost, RewardTerminal.Garage);
			}

			VehicleProfileTO newVehicle = new VehicleProfileTO();
			newVehicle.Template = template.id;
			newVehicle.CurrentLivery = template.defaultLivery;

			// The skin comes from defaultSkin, else from the converted old skin id; if neither
			// resolves, CurrentSkin keeps the value the new record starts with.
			if (template.defaultSkin != null)
			{
				newVehicle.CurrentSkin = template.defaultSkin.id;
			}
			else
			{
				if (!string.IsNullOrEmpty(template.defaultSkinOld))
				{
					//convert from old id to our id
					SkinConfig skinConfig = GameConfigHandler.Instance.GetSkinConfigByOldId(template.defaultSkinOld);
					if (skinConfig != null)
					{
						newVehicle.CurrentSkin = skinConfig.id;
					}
				}
			}

			// The record must be in Vehicles before the free upgrades are granted, because
			// UnlockVehicleUpgrade looks it up there and would otherwise return
			// Error_VehicleNotOwned.
			Vehicles.Add(newVehicle);

			for (int i = 0; i < template.upgradeOptions.Length; i++)
			{
				if (template.upgradeOptions[i].unlockCost == null)
				{
					UnlockVehicleUpgrade(template, template.upgradeOptions[i].upgradeType);
				}
			}
			// A player vehicle becomes current, which fires VehicleSelectedEvent before
			// VehicleUnlocked below, and counts VehiclesUnlocked. A transformation vehicle only
			// counts TransformationsUnlocked.
			if (GameConfigHandler.Instance.Data.GetPlayerVehicleDatabaseById(template.id) != null)
			{
				SetCurrentVehicle(newVehicle);
                
				Profile.Stats.Add(StatType.VehiclesUnlocked, 1);
			}
			else if (GameConfigHandler.Instance.Data.GetTransformationVehicleDatabaseById(template.id) != null)
			{
				Profile.Stats.Add(StatType.TransformationsUnlocked, 1);
			}
            
			// Fired after the record, its free upgrades and the selection are in place, so
			// listeners see the finished state.
			Profile.EventBus.Fire(new VehicleUnlocked {template = template});

			if (template.unlockCost != null && template.unlockCost.amount > 0)
			{
				PangolinAnalytics.TrackIGPurchase(template.id, "Vehicle", template.unlockCost);
			}
			
			Profile.MarkDirty();
		}

		return UnlockVehicleResult.Success;
	}

	public VehicleProfileTO GetVehicleTO(VehicleTemplate template)
	{
		// Returns null when the vehicle is not owned; template must not be null.
		return Vehicles.Find(s => s.Template == template.id);
	}

	public SetCurrentVehicleResult SetCurrentVehicle(VehicleTemplate vehicle, OpTypes opType = OpTypes.Real)
	{
		// An unowned template gives a null record here, so the result is Error_InvalidVehicle
		// rather than Error_VehicleNotUnlocked.
		return SetCurrentVehicle(GetVehicleTO(vehicle), opType);
	}

	public SetCurrentVehicleResult SetCurrentVehicle(VehicleProfileTO vehicle, OpTypes opType = OpTypes.Real)
	{
		if (vehicle == null)
		{
			return SetCurrentVehicleResult.Error_InvalidVehicle;
		}
		// The record must be one of the objects in Vehicles, as found by List.Contains.
		if (!Vehicles.Contains(vehicle))
		{
			return SetCurrentVehicleResult.Error_VehicleNotUnlocked;
		}
		// A real run fires the event and marks the profile dirty even when the vehicle is already
		// current.
		if (opType == OpTypes.Real)
		{
			currentVehicle = vehicle;
			Profile.EventBus.Fire(new VehicleSelectedEvent {vehicle = currentVehicle});
			Profile.MarkDirty();
		}
		return SetCurrentVehicleResult.Success;
	}

	// ********* DRONES *************** 

	public int GetStarLevel(DroneTemplate template)
	{
		// Reads the stars of the entry for the template's first upgrade option and uses that as
		// the drone's star level. It returns 0 when the template has no options, the drone is not
		// owned or has no entries, or that entry is missing.
		int level = 0;
		if (template != null
		    && template.upgradeOptions.Length > 0) {
			DroneProfileTO droneTO = Drones.Find(d => d.Template == template.id);
			if (droneTO != null
			    && droneTO.Upgrades.Length > 0) {
				UpgradeType higherStarUpgradeType = template.upgradeOptions[0].upgradeType;
				var upgrade = ArrayUtils.Find(droneTO.Upgrades, u => u.upgradeType == higherStarUpgradeType);
				if (upgrade != null)
					level = upgrade.stars;
			}
		}
		return level;
	}

	public int GetStarLevel(DroneProfileTO profile, UpgradeType type)
	{
		// Returns 0 for a null profile or an upgrade type the drone has not unlocked.
		int level = 0;
		if (profile == null)
			return level;

		var upgradeItem = ArrayUtils.Find(profile.Upgrades, s => s.upgradeType == type);
		if (upgradeItem == null)
			return level;

		level = upgradeItem.stars;
		return level;
	}

	public int GetUpgradeLevel(DroneProfileTO profile, UpgradeType type)
	{
		// As for vehicles, 0 covers both a locked upgrade and one unlocked at level 0.
		int level = 0;
		if (profile == null)
			return level;

		pelvotro.pangolin.model.UpgradeItem upgradeItem = ArrayUtils.Find(profile.Upgrades, s => s.upgradeType == type);
		if (upgradeItem == null)
			return level;

		level = upgradeItem.level;
		return level;
	}

	public Resource GetUpgradeCost(DroneProfileTO profile, UpgradeType type)
	{
		// profile must not be null, since its Template is read. Example: maxLevel 5 returns
		// levelCost[0] to levelCost[3] for levels 0 to 3, and null from level 4.
		int currentLevel = GetUpgradeLevel(profile, type);
		DroneTemplate droneTemplate = GameConfigHandler.Instance.Data.GetDroneDatabaseById(profile.Template);
		if (droneTemplate == null)
			return null;

		int maxLevel = GetUpgradeMaxLevel(droneTemplate, type);
		if (currentLevel + 1 >= maxLevel)
		{
			//already at max
			return null;
		}

		pelvotro.pangolin.config.UpgradeItem upgradeItem = ArrayUtils.Find(droneTemplate.upgradeOptions, s => s.upgradeType == type);
		if (upgradeItem == null)
			return null;

		return upgradeItem.levelCost[currentLevel];
	}

	public bool IsUpgradeUnlocked(DroneProfileTO droneTO, UpgradeType type)
	{
		if (droneTO == null)
			return false;

		// Unlocked means an entry for the type exists, whatever its level.
		pelvotro.pangolin.model.UpgradeItem upgrade = ArrayUtils.Find (droneTO.Upgrades, s => s.upgradeType == type);
		if (upgrade == null)
		{
			return false;
		}
		return true;
	}

	public int GetUpgradeMaxLevel(DroneTemplate tpl, UpgradeType type)
	{
		// Returns 0 when the template is null or has no option of this type.
		int level = 0;
		if (tpl == null)
			return level;

		pelvotro.pangolin.config.UpgradeItem upgradeItem = ArrayUtils.Find(tpl.upgradeOptions, s => s.upgradeType == type);
		if (upgradeItem == null)
			return level;

		level = upgradeItem.maxLevel;
		return level;
	}

	public UpgradeDroneResult UpgradeDrone(DroneTemplate template, UpgradeType type, OpTypes opType = OpTypes.Real)
	{
		if (template == null)
			return UpgradeDroneResult.Error_InvalidTemplate;

		pelvotro.pangolin.config.UpgradeItem upgradeItem = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);
		if (upgradeItem == null)
			return UpgradeDroneResult.Error_InvalidUpgradeType;

		DroneProfileTO droneTO = Drones.Find(s => s.Template == template.id);
		if (droneTO == null)
			return UpgradeDroneResult.Error_DroneNotOwned;

		pelvotro.pangolin.model.UpgradeItem upgradeItemTO = ArrayUtils.Find(droneTO.Upgrades, s => s.upgradeType == type);
		if (upgradeItemTO == null)
			return UpgradeDroneResult.Error_UpgradeFeatureNotUnlocked;

		//max level it can reach with stars + 1 so we can get locked star level message
		int maxLevel = upgradeItem.stars > 0 ? upgradeItemTO.stars * upgradeItem.levelsPerStar - 1 : upgradeItem.maxLevel;
		// The check is against maxLevel itself, unlike the vehicle version. With levelsPerStar 5
		// and 1 star, maxLevel is 4, so levels 0 to 3 can upgrade and level 4 is reached. Without
		// stars, the level can rise until it reaches maxLevel or the length of the cost table.
		if (upgradeItemTO.level >= maxLevel)
		{
			return UpgradeDroneResult.Error_MaxLevelReached;
		}

		if (upgradeItem.levelCost.Length <= upgradeItemTO.level)
		{
			return UpgradeDroneResult.Error_InvalidLevelCostData;
		}

		Resource levelCost = upgradeItem.levelCost[upgradeItemTO.level];
		if (levelCost == null)
		{
			return UpgradeDroneResult.Error_InvalidLevelCostData;
		}

		if (!Profile.Resources.CanAfford(levelCost))
		{
			if (opType == OpTypes.Real)
			{
				PangolinAnalytics.TrackInGameInsufficientPurchase(template.id, levelCost, levelCost.amount - App.Instance.Profile.Resources.Get(levelCost.type));
			}
			return UpgradeDroneResult.Error_CantAffordUpgrade;
		}

		if (opType == OpTypes.Real)
		{
			Profile.Resources.Spend(levelCost, RewardTerminal.Garage);

			upgradeItemTO.level++;

			Profile.EventBus.Fire(new DroneUpgraded {template = template, type = type});

			if (levelCost.amount > 0)
			{
				if (upgradeItem != null && !string.IsNullOrEmpty(upgradeItem.sfx))
				{
					App.Instance.Sound.Play(upgradeItem.sfx);
				}
				// The purchase log also records the level just reached.
				PangolinAnalytics.TrackIGPurchase(template.id, "Drone", type, upgradeItemTO.level, levelCost);
			}

			Profile.MarkDirty();
		}

		return UpgradeDroneResult.Success;
	}

	public UnlockDroneUpgradeResult UnlockDroneUpgrade(DroneTemplate template, UpgradeType type, OpTypes opType = OpTypes.Real)
	{
		if (template == null)
		{
			return UnlockDroneUpgradeResult.Error_InvalidTemplate;
		}

		pelvotro.pangolin.config.UpgradeItem upgradeItem = ArrayUtils.Find(template.upgradeOptions, s => s.upgradeType == type);

		if (upgradeItem == null)
			return UnlockDroneUpgradeResult.Error_InvalidUpgradeType;

		DroneProfileTO droneTO = Drones.Find(s => s.Template == template.id);
		if (droneTO == null)
			return UnlockDroneUpgradeResult.Error_DroneNotOwned;

		pelvotro.pangolin.model.UpgradeItem upgradeItemTO = ArrayUtils.Find(droneTO.Upgrades, s => s.upgradeType == type);
		if (upgradeItemTO != null)
			return UnlockDroneUpgradeResult.Error_UpgradeFeatureAlreadyUnlocked;

		Resource unlockCost = upgradeItem.unlockCost;

		// Unlike the vehicle upgrade unlock, a failed real drone unlock also logs the shortfall.
		if (unlockCost != null && !Profile.Resources.CanAfford(unlockCost))
		{
			if (opType == OpTypes.Real)
			{
				PangolinAnalytics.TrackInGameInsufficientPurchase(template.id, unlockCost, unlockCost.amount - App.Instance.Profile.Resources.Get(unlockCost.type));
			}
			return UnlockDroneUpgradeResult.Error_CantAffordUnlock;
		}

		if (opType == OpTypes.Real)
		{
			if (unlockCost != null)
			{
				Profile.Resources.Spend(unlockCost, RewardTerminal.Garage);
			}

			// Resize puts a new array into droneTO.Upgrades, and the new entry starts at level 0
			// with 1 star.
			Array.Resize(ref droneTO.Upgrades, droneTO.Upgrades.Length + 1);

			droneTO.Upgrades[droneTO.Upgrades.Length - 1] = new pelvotro.pangolin.model.UpgradeItem()
			{
				level = 0,
				upgradeType = type,
				stars = 1
			};

			// Each unlocked upgrade adds 1 to both stats. A drone unlocked with three free options
			// therefore raises DronesUnlocked and DronesStars by 3 each.
			Profile.Stats.Add(StatType.DronesUnlocked, 1);
			Profile.Stats.Add(StatType.DronesStars, 1);

			OnDroneUpgradeUnlocked.Fire(template, type);

			if (unlockCost != null && unlockCost.amount > 0)
			{
				PangolinAnalytics.TrackIGPurchase(template.id, "Drone", type, unlockCost);
			}

			Profile.MarkDirty();
		}

		return UnlockDroneUpgradeResult.Success;
	}

	public List<object> CheckDroneUnlockValidation(DroneTemplate template)
	{
		// Uses the same three requirement types as vehicles, read from the drone template; the
		// other-vehicle requirement checks owned vehicles, not drones.
		List<object> requirements = new List<object>();

		// VehicleUnlockRequirementOtherVehicle
		VehicleUnlockRequirementOtherVehicle requireVehicle = template.requireOtherVehicle;
		if (requireVehicle != null)
		{
			VehicleProfileTO vehicleProfileTO = Vehicles.Find(s => s.Template == requireVehicle.vehicle_id);
			if (vehicleProfileTO == null)
				requirements.Add(requireVehicle);
		}

		// requirePlayerLevel
		VehicleUnlockRequirementPlayerLevel requirePlayerLevel = template.requirePlayerLevel;
		if (requirePlayerLevel != null)
		{
			if (Profile.Resources.Level < requirePlayerLevel.level)
			{
				requirements.Add(requirePlayerLevel);
			}
		}

		// requireStat
		VehicleUnlockRequirementStat requireStat = template.requireStat;
		if (requireStat != null)
		{
			var globalStatValue = Profile.Stats.Get(requireStat.stat, StatScopeType.Global);
			if (globalStatValue < requireStat.value)
			{
				requirements.Add(requireStat);
			}
		}

		return requirements;
	}

	public UnlockDroneResult UnlockDrone(DroneTemplate template, OpTypes opType = OpTypes.Real)
	{
		if (template == null)
		{
			return UnlockDroneResult.Error_InvalidTemplate;
		}

		DroneProfileTO droneTO = Drones.Find(s => s.Template == template.id);
		if (droneTO != null)
		{
			return UnlockDroneResult.Error_AlreadyUnlocked;
		}

		List<object> requirements = CheckDroneUnlockValidation(template);
		if (requirements.Count > 0)
		{
			return UnlockDroneResult.Error_RequirementNotMet;
		}

		// The drone's own price is in unlock_cost, separate from the unlockCost of each upgrade
		// option.
		if (template.unlock_cost != null && !Profile.Resources.CanAfford(template.unlock_cost))
		{
			return UnlockDroneResult.Error_CantAffordUnlock;
		}

		if (opType == OpTypes.Real)
		{
			if (template.unlock_cost != null)
			{
				Profile.Resources.Spend(template.unlock_cost, RewardTerminal.Garage);
			}

			DroneProfileTO newDrone = new DroneProfileTO();
			newDrone.Template = template.id;
			// Added to Drones before the free upgrades, because UnlockDroneUpgrade looks the drone
			// up there and would otherwise return Error_DroneNotOwned.
			Drones.Add(newDrone);

			for (int i = 0; i < template.upgradeOptions.Length; i++)
			{
				if (template.upgradeOptions[i].unlockCost == null)
				{
					UnlockDroneUpgrade(template, template.upgradeOptions[i].upgradeType);
				}
			}
			
			// Fired after the free upgrades are unlocked, so listeners see the drone's starting
			// entries.
			Profile.EventBus.Fire(new DroneUnlockedEvent {DroneTemplate = template});

			if (template.unlock_cost != null && template.unlock_cost.amount > 0)
			{
				PangolinAnalytics.TrackIGPurchase(template.id, "Drone", template.unlock_cost);
			}
			
			Profile.MarkDirty();
		}

		return UnlockDroneResult.Success;
	}

	public UpgradeDroneStarsResult UpgradeDroneStars(DroneTemplate template, OpTypes opType = OpTypes.Real)
	{
		if (template == null)
		{
			return UpgradeDroneStarsResult.Error_InvalidTemplate;
		}

		DroneProfileTO droneTO = ((IPlayerGarage)this).GetDrone(template);
		if (droneTO == null)
		{
			return UpgradeDroneStarsResult.Error_DroneNotUnlocked;
		}

		// The same all-or-nothing check as for vehicle stars; nothing changes unless every option
		// can still gain a star.
		for(int i = 0; i < template.upgradeOptions.Length; i++)
		{
			if (template.upgradeOptions[i].stars == 0)
			{
				return UpgradeDroneStarsResult.Error_UpgradeHasNoStarLimit;
			}

			pelvotro.pangolin.model.UpgradeItem upgradeItemTO = ArrayUtils.Find(droneTO.Upgrades, s => s.upgradeType == template.upgradeOptions[i].upgradeType);
			if (upgradeItemTO == null)
				return UpgradeDroneStarsResult.Error_UpgradeNotUnlocked;
			if(upgradeItemTO.stars >= template.upgradeOptions[i].stars)
			{
				return UpgradeDroneStarsResult.Error_AlreadyAtMaximumStars;
			}
		}

		// Every entry gains a star and the event reports the highest result. Example: entries at
		// 2, 2 and 1 stars become 3, 3 and 2, and the event carries 3. DronesStars rises by 1 per
		// rank-up, however many entries there are.
		if (opType == OpTypes.Real)
		{
			// Iterate through all upgrades of drone to update all upgrade stars to the new star level
			int highestUpgradeStars = -1;
			for (int i = 0; i < droneTO.Upgrades.Length; i++)
			{
				pelvotro.pangolin.model.UpgradeItem upgrade = droneTO.Upgrades[i];
				upgrade.stars++;
				
				if (upgrade.stars > highestUpgradeStars)
				{
					highestUpgradeStars = upgrade.stars;
				}
			}

			Profile.EventBus.Fire(new DroneRankedUpEvent {DroneTemplate = template, stars = highestUpgradeStars});
			Profile.Stats.Add(StatType.DronesStars, 1);
		}

		return UpgradeDroneStarsResult.Success;
	}

	public void SetActiveLivery(LiverySlot livery)
	{
		// Requires a current vehicle; choosing the livery it already has does nothing.
		if (livery != currentVehicle.CurrentLivery)
		{
			SkinConfig currentSkin = GameConfigHandler.Instance.Data.GetSkinConfigById(currentVehicle.CurrentSkin);
			SkinConfig skinToApply;
			// The current skin is kept when it is valid for the new livery; otherwise the first
			// skin the player has for that slot is used.
			if (currentSkin != null && VehicleSpriteUtil.IsLiveryValid(currentSkin, livery))
			{
				skinToApply = currentSkin;
			}
			else
			{
				skinToApply = Profile.Skins.GetFirstSkinForSlot(livery);
			}

			// The previous body is read before any change, so the event still carries the body
			// that is removed below.
			VehicleBodyConfig prevBodyConfig = VehicleUtil.GetVehicleBodyConfig(currentVehicle);
			if (skinToApply != null)
			{
				// The body field is cleared directly rather than through SetCurrentBody, so
				// CurrentVehicleSkinChanged is the only event for this change.
				UnsetBodyIfThereIsOne();
				currentVehicle.CurrentLivery = livery;
				currentVehicle.CurrentSkin = skinToApply.id;
				
				Profile.EventBus.Fire(new CurrentVehicleSkinChanged {currentVehicle = currentVehicle, prevBody = prevBodyConfig});
			}
			else if (livery == LiverySlot.Normal)
			{
				currentVehicle.CurrentLivery = GetCurrentVehicleTemplate().defaultLivery;
				currentVehicle.CurrentSkin = GetCurrentVehicleTemplate().GetDefaultSkinId();
				
				Profile.EventBus.Fire(new CurrentVehicleSkinChanged {currentVehicle = currentVehicle, prevBody = prevBodyConfig});
			}
		}
	}

	public void SetActiveSkin(SkinConfig skin)
	{
		// A null skin stands for skin id 0, the no-skin value written below.
		uint skinId = (skin != null) ? skin.id : 0;

		// Nothing changes unless Profile.Skins reports the skin unlocked and its id differs from
		// the current one.
		if (Profile.Skins.IsSkinUnlocked(skin) &&
		    skinId != currentVehicle.CurrentSkin)
		{
			VehicleBodyConfig prevBodyConfig = VehicleUtil.GetVehicleBodyConfig(currentVehicle);
			
			// A real skin detaches any body, while clearing to 0 keeps the body.
			if (skin != null)
			{
				UnsetBodyIfThereIsOne();
				currentVehicle.CurrentSkin = skin.id;

				Profile.EventBus.Fire(new CurrentVehicleSkinChanged {currentVehicle = currentVehicle, prevBody = prevBodyConfig});
			}
			else
			{
				currentVehicle.CurrentSkin = 0;
				
				Profile.EventBus.Fire(new CurrentVehicleSkinChanged {currentVehicle = currentVehicle, prevBody = prevBodyConfig});
			}
		}
	}

	private void UnsetBodyIfThereIsOne() {
		// Clears the body id without firing BodyAttachedEvent or marking the profile dirty;
		// callers fire their own event.
		if (currentVehicle.CurrentBody != 0) {
			currentVehicle.CurrentBody = 0;
		}
	}

	public SkinConfig GetActiveSkin()
	{
		SkinConfig result = null;
		if (currentVehicle != null)
		{
			result = GameConfigHandler.Instance.Data.GetSkinConfigById(currentVehicle.CurrentSkin);

			// Falls back to the template's default skin when no config matches the stored id; with
			// no current vehicle the result is null.
			if (null == result)
			{
				result = GetCurrentVehicleTemplate().defaultSkin;
			}
		}
		
		return result;
	}

	public LiverySlot GetActiveLivery()
	{
		LiverySlot livery = currentVehicle.CurrentLivery;

		// A stored Normal livery is reported as the template's default livery, so callers see the
		// livery actually shown.
		if (livery == LiverySlot.Normal)
		{
			VehicleTemplate template = GetCurrentVehicleTemplate();
			if (template != null)
			{
				livery = template.defaultLivery;
			}
		}

		return livery;
	}

	public FitBodyResult AttachBody(VehicleBodyConfig bodyConfig, OpTypes opType = OpTypes.Real)
	{
		if(currentVehicle == null)
		{
			return FitBodyResult.Error_NoCurrentVehicle;
		}

		// A null bodyConfig means detach; a fake run then does nothing and returns Success.
		if(bodyConfig != null)
		{
			if(bodyConfig.attachmentCost != null && !Profile.Resources.CanAfford(bodyConfig.attachmentCost)) {
				return FitBodyResult.Error_CantAffordAttachment;
			}

			// Any owned vehicle already carrying this body, the current one included, blocks the
			// attach.
			foreach(VehicleProfileTO vehicleTO in Vehicles)  
			{
				if(vehicleTO.CurrentBody == bodyConfig.id)
				{
					return FitBodyResult.Error_BodyAlreadyAttachedToAnotherVehicle;
				}
			}

			// Fake runs stop after the checks; a real run spends the attachment cost, then
			// attaches through SetCurrentBody, which fires the event and marks the profile dirty.
			if(opType == OpTypes.Real)
			{
				Profile.Resources.Spend(bodyConfig.attachmentCost, RewardTerminal.Garage);

				SetCurrentBody(currentVehicle, bodyConfig);
				
				PangolinAnalytics.TrackIGPurchase("equip_" + bodyConfig.id, "Body", bodyConfig.attachmentCost);
			}
		} else if(opType == OpTypes.Real)
		{
			// The unequip is logged with the old body id before it is cleared.
			PangolinAnalytics.TrackIGPurchase("unequip_" + currentVehicle.CurrentBody, "Body");
			
			SetCurrentBody(currentVehicle, null);
		}
		
		return FitBodyResult.Success;
	}

	public VehicleBodyConfig GetActiveBody()
	{
		VehicleBodyConfig activeBodyConfig = null;

		if(currentVehicle != null)
		{
			// Null when there is no current vehicle; otherwise the config for the stored body id.
			activeBodyConfig = GameConfigHandler.Instance.Data.GetVehicleBodyConfigById(currentVehicle.CurrentBody);
		}

		return activeBodyConfig;
	}

	/// <summary>
	/// Unlike AttachBody, this applies no cost and does not check whether another vehicle already
	/// carries the body.
	/// </summary>
	public void SetCurrentBody(VehicleBodyConfig bodyConfig) {
		SetCurrentBody(currentVehicle, bodyConfig);
	}
	private void SetCurrentBody(VehicleProfileTO vehicleProfileTo, VehicleBodyConfig bodyConfig)
	{
		if (vehicleProfileTo != null)
		{
			// The previous body comes from GetActiveBody, which reads the current vehicle, so when
			// another vehicle is changed the event reports the current vehicle's body as the
			// previous one.
			VehicleBodyConfig prevBodyConfig = GetActiveBody();
			// A body id of 0 stands for no body.
			vehicleProfileTo.CurrentBody = bodyConfig != null ? bodyConfig.id : 0;
			Profile.EventBus.Fire(new BodyAttachedEvent {
				profileVehicleTo = vehicleProfileTo,
				previousBodyConfig = prevBodyConfig, bodyConfig = bodyConfig,
				vehicleTemplate = VehicleUtil.GetVehicleTemplate(vehicleProfileTo)
			});
			Profile.MarkDirty();
		}
	}
	
	public void RemoveBody(uint bodyId) {
		// we could have more than one vehicle to suffer the effect of this body
		// because one body is just for one vehicle
		// but it doesn't matter because we can have more than save independet bodies for each one of them
		VehicleBodyConfig prevBodyConfig = GameConfigHandler.Instance.Data.GetVehicleBodyConfigById(bodyId);
		foreach(VehicleProfileTO vehicleTO in Vehicles) {
			if(vehicleTO.CurrentBody == bodyId) {
				vehicleTO.CurrentBody = 0;
				if(vehicleTO == currentVehicle) {
					// only fire event for current vehicle
					Profile.EventBus.Fire(new BodyAttachedEvent {
						bodyConfig = null, //doesn't exist anymore, this info is inside the vehicle TO body
						vehicleTemplate = VehicleUtil.GetVehicleTemplate(currentVehicle),
						previousBodyConfig = prevBodyConfig, profileVehicleTo = vehicleTO
					});
				}
				Profile.MarkDirty();
			}
		}
	}

	public void ReattachBody(VehicleBodyConfig bodyConfig)
	{
		// we need to find the vehicle that had this body, and unequip it
		foreach(VehicleProfileTO vehicleTO in Vehicles)  {
			// bodyConfig must not be null. Detaching through SetCurrentBody fires
			// BodyAttachedEvent and marks the profile dirty for each vehicle that held the body.
			if(vehicleTO.CurrentBody == bodyConfig.id) {
				// unequip body
				SetCurrentBody(vehicleTO, null);
			}
		}
		
		// equip on current vehicle
		AttachBody(bodyConfig);
	}
}
