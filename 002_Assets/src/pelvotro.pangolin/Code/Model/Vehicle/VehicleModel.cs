/*
 * Holds one race vehicle's state and the figures derived from it. Init stores the template, team
 * and flags, resets the runner, sets up weapons, health and buffs, and registers them as
 * components, so TickComponents ticks Health, Buffs, then Weapons. The Upgrades property picks
 * between the race settings' levels and the profile's, and Power, DPS, GetUpgradeLevel and
 * IsUpgradeUnlocked all read through it. Collisions and dodges are forwarded to the Controller,
 * and the prefab paths switch to the live event's look for AI cars while an event runs.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;
using UnityEngine;

/// <summary>
/// A vehicle in the race: the player's, a transformation the player drives for a while, or an AI vehicle (traffic,
/// rival, boss). Its profile (Definition) holds the upgrades of a vehicle the player owns; AI vehicles have none.
/// </summary>
public class VehicleModel :
	BaseModel<VehicleProfileTO, IVehicleController>,
	ICollidable,
	IDodgeable,
	ITeamMember,
	IRoadRunner,
	IIdentifiable
{
	/// <summary>
	/// Reset at every Init and handed to Weapons.Init, so the weapon system and the model share one
	/// runner.
	/// </summary>
	private readonly RoadRunner runner = new RoadRunner();
	public RoadRunner Runner => runner;

	public readonly Buffable Buffs = new Buffable();
	public readonly Health Health = new Health();
	public readonly WeaponSystem Weapons = new WeaponSystem();

	public readonly Command<bool> OnActiveChanged = new Command<bool>();
	public readonly Command<VehicleModel> OnDestroyed = new Command<VehicleModel>();

	public GameSessionModel GameSession { get; private set; }
	public VehicleTemplate Template { get; private set; }
	public Teams Team { get; private set; }
	public bool IsPlayer { get; private set; }
	public bool IsTransformation { get; private set; }
	public LeagueRoomPlayerInfoTO RivalPlayerInfo { get; private set; }
	public DroneModel[] Drones { get; private set; }

	public ZoneTemplate HomeZoneTemplate { get; set; }
	public float Duration { get; set; }

	/// <summary>
	/// Starts true; the setter fires OnActiveChanged only on a real change, so setting the same
	/// value twice fires once.
	/// </summary>
	private bool isActive = true;
	public bool IsActive
	{
		get { return isActive; }
		set
		{
			if (isActive != value)
			{
				isActive = value;
				OnActiveChanged.Fire(value);
			}
		}
	}

	/// <summary>
	/// The bonus is added before the modifier multiplies: speed 10, bonus 2, modifier 1.5 gives (10
	/// + 2) * 1.5 = 18.
	/// </summary>
	public float FinalMoveSpeed => (Template.speed + Buffs.SpeedBonus) * Buffs.SpeedModifier;

	/// <summary>How upgraded the vehicle is: one more than the sum of its upgrade levels.</summary>
	public int Power
	{
		get
		{
			// Starting at 1 gives an AI vehicle without a definition power 1; upgrades at levels 2
			// and 3 give 1 + 2 + 3 = 6.
			int power = 1;
			if (Definition != null)
			{
				var upgrades = Upgrades;
				for (int i = 0; i < upgrades.Count; i++)
					power += upgrades[i].level;
			}
			return power;
		}
	}

	/// <summary>Damage per second of the weapons the vehicle can fire.</summary>
	public float DPS
	{
		get
		{
			float dps = 0;
			if (Template.weaponSystem == null)
				return dps;

			for (int i = 0; i < Template.weaponSystem.weaponHardpoints.Length; i++)
			{
				WeaponHardpointItem hardpoint = Template.weaponSystem.weaponHardpoints[i];
				// Only the player's own car skips hardpoints whose upgrade is missing from
				// Upgrades (UpgradeType.None counts as unlocked); transformations and AI vehicles
				// count every hardpoint.
				if (IsPlayer && !IsTransformation && !IsUpgradeUnlocked(hardpoint.upgradeRef))
					continue;

				WeaponTemplate weapon = Weapons.GetWeapon(i, GetUpgradeLevel(hardpoint.upgradeRef));
				if (weapon != null)
					dps += (weapon.baseDamage + (weapon.projectile != null ? weapon.projectile.damage : 0)) * weapon.numShots * weapon.rateOfFire;
			}
			return dps;
		}
	}

	/// <summary>
	/// Components are appended, so Init expects a fresh model or one after PoolReset, else each
	/// part ticks twice. Order matters: MaxHealth is set before Health.Init, and Buffs.Init gets
	/// the initialised Health.
	/// </summary>
	public void Init(GameSessionModel gameSession, VehicleTemplate template, Teams team, bool isPlayer, bool isTransformation, LeagueRoomPlayerInfoTO rivalPlayerInfo, float maxHealth)
	{
		GameSession = gameSession;
		Template = template;
		Team = team;
		IsPlayer = isPlayer;
		IsTransformation = isTransformation;
		RivalPlayerInfo = rivalPlayerInfo;
		// Clamps a negative droneCount to an empty array.
		Drones = new DroneModel[Mathf.Max(0, template.droneCount)];
		Duration = template.duration;
		runner.PoolReset();

		Weapons.Init(GameSession, this, template.weaponSystem != null ? template.weaponSystem.weaponHardpoints : null, runner);
		Health.MaxHealth = maxHealth;
		Health.Init();
		Buffs.Init(Health);
		AddComponent(Health);
		AddComponent(Buffs);
		AddComponent(Weapons);

		Buffs.AddBuff(template.activeBuff);
		if (template.levelSystem != null)
		{
			int level = GetUpgradeLevel(template.levelSystem.buffUpgrade);
			BuffTemplate[] buffLevels = template.levelSystem.buffLevels;
			// The upgrade level indexes buffLevels: level 2 with three entries adds buffLevels[2],
			// while level 3 adds nothing.
			if (IsUpgradeUnlocked(template.levelSystem.buffUpgrade) && level < buffLevels.Length)
				Buffs.AddBuff(buffLevels[level]);
		}
	}

	/// <summary>The upgrades the vehicle races with: for the player's own car, the levels its race names (a holiday vehicle's), else its profile's.</summary>
	private System.Collections.Generic.IList<pelvotro.pangolin.model.UpgradeItem> Upgrades
	{
		get
		{
			pelvotro.pangolin.RaceSettings settings = GameSession != null ? GameSession.Settings : null;
			// The race settings' list is used only for the player's own car when settings and
			// their UpgradeLevels exist. Callers check Definition first, because the other branch
			// reads Definition.Upgrades.
			return IsPlayer && !IsTransformation && settings != null && settings.UpgradeLevels != null ? settings.UpgradeLevels : Definition.Upgrades;
		}
	}

	public int GetUpgradeLevel(UpgradeType type)
	{
		// Returns 0 with no definition or no matching entry; with duplicate entries the first one
		// wins.
		if (Definition == null)
			return 0;

		var upgrades = Upgrades;
		for (int i = 0; i < upgrades.Count; i++)
		{
			if (upgrades[i].upgradeType == type)
				return upgrades[i].level;
		}
		return 0;
	}

	public bool IsUpgradeUnlocked(UpgradeType type)
	{
		// None counts as unlocked even without a definition; for any other type, an entry's
		// presence unlocks it, whatever its level.
		if (type == UpgradeType.None)
			return true;
		if (Definition == null)
			return false;

		var upgrades = Upgrades;
		for (int i = 0; i < upgrades.Count; i++)
		{
			if (upgrades[i].upgradeType == type)
				return true;
		}
		return false;
	}

	public int GetDroneCount()
	{
		int count = 0;
		for (int i = 0; i < Drones.Length; i++)
		{
			if (Drones[i] != null)
				count++;
		}
		return count;
	}

	public void AddDrone(DroneModel drone, int slot)
	{
		// Overwrites whatever the slot holds; the slot must be below Drones.Length.
		Drones[slot] = drone;
	}

	public void RemoveDrone(DroneModel drone)
	{
		// Clears every slot holding this drone, not just the first.
		for (int i = 0; i < Drones.Length; i++)
		{
			if (Drones[i] == drone)
				Drones[i] = null;
		}
	}

	public VehicleBodyConfig GetVehicleBodyConfig()
	{
		return VehicleUtil.GetVehicleBodyConfig(Definition);
	}

	/// <summary>An AI vehicle that wears the look of the live event while one runs.</summary>
	public bool IsEventCar()
	{
		return !IsPlayer && Template.eventPrefabOverride != EventPrefabOverrideType.None && GetActiveEvent() != null;
	}

	public string GetCurrentVehiclePrefabPath()
	{
		if (IsEventCar())
		{
			EventTemplate activeEvent = GetActiveEvent();
			// BigVehicle takes the event's big prefab; other override types take its regular one.
			return Template.eventPrefabOverride == EventPrefabOverrideType.BigVehicle ? activeEvent.EventBigVehiclePrefab : activeEvent.EventVehiclePrefab;
		}
		return VehicleUtil.GetVehiclePrefabPath(Template, GetVehicleBodyConfig());
	}

	public string GetCurrentArmorPrefabPath()
	{
		return VehicleUtil.GetCurrentArmorPrefabPath(Template, GetVehicleBodyConfig());
	}

	private EventTemplate GetActiveEvent()
	{
		// Events are off only when settings exist and disable them; null settings let the event
		// through.
		if (GameSession.Settings != null && !GameSession.Settings.EventEnabled)
			return null;

		var activeEvent = GameSession.Player.Events.ActiveEvent;
		return activeEvent != null ? GameConfigHandler.Instance.Data.GetEventDatabaseById(activeEvent.ActiveEvent) : null;
	}

	public DamageSource GetDamageSource()
	{
		// The id is null when there is no template.
		return new DamageSource()
		{
			type = DamageSources.Collision,
			id = Template == null ? null : Template.id
		};
	}

	public void OnCollision(ICollidable other)
	{
		Controller.HandleCollision(other);
	}

	public void OnDodge(IDodgeable other, Vector3 position)
	{
		Controller.HandleDodge(other, position);
	}
}
