/*
 * Holds the state of one race and is the only place its entities are made and removed. Vehicles
 * are built with new, while road chunks, drones, projectiles, pickups and obstacles, with their
 * controllers, come from ModelPools that share one instance-id counter. Each Create method adds
 * the entity to its public list before firing its created command, and each Destroy method removes
 * it first, so listeners always see the lists already updated. Destroys clean up the controller at
 * once but queue the return to the pool in pendingReleases, which only DestroyDeferred runs, so a
 * destroyed entity is not handed out again before then. Tick turns pending dodges into stats and
 * drives the tier tracker.
 */
using System;
using System.Collections.Generic;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.Logic;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;
using UnityEngine;

/// <summary>
/// The state of one race: its vehicles and the other entities on the road, the distance driven, the difficulty,
/// what the race collected (SessionResources) and the rivals beaten. Entities are created and destroyed here and
/// announced on its commands; state changes go out on the player's bus as GameStateChange.
/// </summary>
public class GameSessionModel
{
	/// <summary>
	/// State starts at the default, Invalid, so the constructor's SetState(Initialising) counts as
	/// a real change and is announced.
	/// </summary>
	public enum GameState
	{
		Invalid,
		Initialising,
		Starting,
		Playing,
		Continue,
		StageComplete,
		Missions,
		Finished,
		Interstitial,
		Terminated,
	}

	/// <summary>A dodge of an obstacle or vehicle, counted once its delay passes without a hit.</summary>
	public class DodgeTracker
	{
		/// <summary>
		/// The key for a dodge: AwardDodge keeps at most one tracker per dodged object and
		/// UnawardDodge removes by it.
		/// </summary>
		public IDodgeable Dodged;
		public StatType DodgedStat;
		public Vector3 Position;
		/// <summary>
		/// Counted down by Tick's deltaTime; the dodge is counted once it reaches zero or below.
		/// </summary>
		public float Delay;
	}

	/// <summary>A league rival the player overtook this race, and the XP it is worth.</summary>
	public class RivalBeaten
	{
		public LeagueRoomEntryModel EntryModel;
		public int XP;
	}

	/// <summary>
	/// OnRivalChanged ignores any rival entry whose Clide equals this value, so a boss entry earns
	/// no XP and is never added to RivalsBeaten.
	/// </summary>
	public const string BossClide = "BOSS";

	/// <summary>
	/// Fired from SetState before the player's bus hears of the same change.
	/// </summary>
	public readonly Command<GameState> OnStateChanged = new Command<GameState>();
	public readonly Command<RoadChunkModel> OnRoadChunkCreated = new Command<RoadChunkModel>();
	public readonly Command<RoadChunkModel> OnRoadChunkDestroyed = new Command<RoadChunkModel>();
	public readonly Command<RoadChunkModel> OnRoadOverlayCreated = new Command<RoadChunkModel>();
	public readonly Command<RoadChunkModel> OnRoadOverlayDestroyed = new Command<RoadChunkModel>();
	public readonly Command<VehicleModel> OnVehicleCreated = new Command<VehicleModel>();
	public readonly Command<VehicleModel> OnVehicleDestroyed = new Command<VehicleModel>();
	/// <summary>
	/// Fires on each SpawnPlayer, so again after each paid continue.
	/// </summary>
	public readonly Command<VehicleModel> OnPlayerSpawned = new Command<VehicleModel>();
	public readonly Command<VehicleModel> OnBossSpawned = new Command<VehicleModel>();
	public readonly Command<VehicleModel> OnTransformationSpawned = new Command<VehicleModel>();
	public readonly Command<VehicleModel> OnTransformationDestroyed = new Command<VehicleModel>();
	public readonly Command<DroneModel> OnDroneCreated = new Command<DroneModel>();
	public readonly Command<DroneModel> OnDroneDestroyed = new Command<DroneModel>();
	public readonly Command<ProjectileModel> OnProjectileCreated = new Command<ProjectileModel>();
	public readonly Command<ProjectileModel> OnProjectileDestroyed = new Command<ProjectileModel>();
	public readonly Command<PickupModel> OnPickupCreated = new Command<PickupModel>();
	public readonly Command<PickupModel> OnPickupDestroyed = new Command<PickupModel>();
	public readonly Command<ObstacleModel> OnObstacleCreated = new Command<ObstacleModel>();
	public readonly Command<ObstacleModel> OnObstacleDestroyed = new Command<ObstacleModel>();
	/// <summary>
	/// Fires from Tick after the dodge's stat has already been added.
	/// </summary>
	public readonly Command<DodgeTracker> OnPlayerDodged = new Command<DodgeTracker>();
	public readonly Command OnScreenFlash = new Command();

	/// <summary>
	/// Holds the player, a transformation and a boss as well as traffic;
	/// CheckSpawnRestrictionRuntime leaves out only vehicles marked IsPlayer.
	/// </summary>
	public readonly List<VehicleModel> Vehicles = new List<VehicleModel>();
	public readonly List<DroneModel> Drones = new List<DroneModel>();
	public readonly List<ProjectileModel> Projectiles = new List<ProjectileModel>();
	public readonly List<PickupModel> Pickups = new List<PickupModel>();
	public readonly List<ObstacleModel> Obstacles = new List<ObstacleModel>();
	public readonly List<RoadChunkModel> RoadChunks = new List<RoadChunkModel>();
	public readonly List<RoadChunkModel> RoadOverlays = new List<RoadChunkModel>();
	public readonly List<RivalBeaten> RivalsBeaten = new List<RivalBeaten>();
	/// <summary>
	/// The XP from beaten rivals, and the player's own passed entry, is added here.
	/// </summary>
	public readonly ResourcesCollection SessionResources = new ResourcesCollection();
	public readonly HolidayTierTracker TierTracker = new HolidayTierTracker();

	public PlayerProfile Player { get; private set; }
	public PlayerBuffTemplate[] PlayerBuffs { get; private set; }
	public App.RaceSettingOverrides RaceSettingOverride { get; private set; }
	public RaceSettings Settings { get; private set; }
	public LeagueRoomTemplate LeagueRoom { get; private set; }
	public string RaceID { get; private set; }
	public GameState State { get; private set; }

	public IInputController InputController { get; set; }
	public WorldBuilderStrategy WorldBuilderStrategy { get; set; }
	public AIVehicleSpawnStrategy AIVehicleSpawnStrategy { get; set; }
	public PickupSpawnerStrategy PickupSpawnStrategy { get; set; }
	public ScoreTracker ScoreTracking { get; set; }

	private RivalTracker rivalTracking;
	/// <summary>
	/// The setter moves the OnRivalChanged listener from the old tracker to the new one, so only
	/// the current tracker can award rival XP; setting null detaches it.
	/// </summary>
	public RivalTracker RivalTracking
	{
		get { return rivalTracking; }
		set
		{
			if (rivalTracking != null)
				rivalTracking.RivalChanged.RemoveListener(OnRivalChanged);
			rivalTracking = value;
			if (rivalTracking != null)
				rivalTracking.RivalChanged.AddListener(OnRivalChanged);
		}
	}

	public VehicleModel PlayerVehicle { get; private set; }
	public VehicleModel TransformationVehicle { get; private set; }
	public VehicleModel BossVehicle { get; private set; }
	/// <summary>
	/// While a transformation is driven it is the active vehicle, so enemy health scales with its
	/// Power or DPS rather than the player's car.
	/// </summary>
	public VehicleModel ActiveVehicle => TransformationVehicle ?? PlayerVehicle;
	public bool IsLeaguePromotionBoss { get; private set; }
	public bool LeaguePromotionBossDefeated { get; private set; }

	public ZoneTemplate ActiveZoneTemplate { get; set; }
	public ZoneFaunaTemplate ActiveZoneFauna => ActiveZoneTemplate != null ? ActiveZoneTemplate.Fauna : null;
	public RoadChunkTemplate LastRoadChunkTemplate { get; set; }

	public float StartTime { get; set; }
	public float DriveTime { get; set; }
	public float DistanceTravelled { get; set; }
	public float DeltaTravelledAccumulator { get; set; }
	public float NextZoneTraveller { get; set; }
	public float VehicleWeightingScale { get; set; }
	public float EnemyDifficultyScaling { get; set; }
	public float SpeedDifficultyScaling { get; set; }
	public float EnemyPowerMultiplier { get; set; } = 1f;
	public float SpeedDifficultyMultiplier { get; set; } = 1f;
	public float BuffDifficultyBonus { get; set; }
	public float BuffDifficultyModifier { get; set; } = 1f;

	/// <summary>What the road's speed is multiplied by: the difficulty ramp and the player's difficulty buffs.</summary>
	public float FinalDifficultyModifier => (SpeedDifficultyMultiplier + BuffDifficultyBonus) * BuffDifficultyModifier;

	/// <summary>
	/// 0 until a ScoreTracker is set.
	/// </summary>
	public long TotalScore => ScoreTracking != null ? ScoreTracking.TotalScore : 0;
	/// <summary>
	/// Starts as an empty RivalBeaten with a null EntryModel, which OnRivalChanged checks so the
	/// player's own entry pays XP only once.
	/// </summary>
	public RivalBeaten XPRival { get; private set; }
	public int ContinueCount { get; private set; }
	/// <summary>Whether the race's settings allow another continue (a holiday's maxContinues; -1: no limit).</summary>
	public bool HasContinuesLeft => Settings == null || Settings.MaxContinues < 0 || ContinueCount < Settings.MaxContinues;
	/// <summary>The stats the race's end counts it in and keeps the best score in: its settings' (a holiday's), else the league's.</summary>
	public StatType GamesPlayedStat => Settings != null ? Settings.GamesPlayedStat : StatType.GamesPlayed;
	public StatType ScoreStat => Settings != null ? Settings.ScoreStat : StatType.HighScore;
	/// <summary>
	/// Only continue costs paid in premium currency are added here.
	/// </summary>
	public int PremiumSpent { get; private set; }
	/// <summary>
	/// Empty until the first obstacle; CreateObstacleModel sets this and the time from DriveTime.
	/// </summary>
	public string LastObstacleSpawned { get; private set; } = string.Empty;
	public float LastObstacleSpawnTime { get; private set; }

	/// <summary>A transformation is on the road as a pickup or being driven.</summary>
	public bool IsSpawningOrPending => TransformationVehicle != null || Pickups.Exists(IsTransformationPickup);

	/// <summary>
	/// Dodges waiting out their delay; Tick counts them and UnawardDodge can cancel them first.
	/// </summary>
	private readonly List<DodgeTracker> dodgeTrackers = new List<DodgeTracker>();
	/// <summary>
	/// Pickups asked to be destroyed with deferred set; DestroyDeferred destroys them for real.
	/// </summary>
	private readonly List<PickupModel> pendingPickupDestroys = new List<PickupModel>();
	private readonly List<ProjectileModel> pendingProjectileDestroys = new List<ProjectileModel>();
	/// <summary>
	/// Pool releases queued by the Destroy methods; DestroyDeferred runs and clears them.
	/// </summary>
	private readonly List<Action> pendingReleases = new List<Action>();

	private readonly ModelPool<RoadChunkModel> roadChunkPool;
	private readonly ModelPool<PickupModel> pickupPool;
	private readonly ModelPool<PickupController> pickupControllerPool;
	private readonly ModelPool<ObstacleModel> obstaclePool;
	private readonly ModelPool<ObstacleController> obstacleControllerPool;
	private readonly ModelPool<ProjectileModel> projectilePool;
	private readonly ModelPool<ProjectileController> projectileControllerPool;
	private readonly ModelPool<DroneModel> dronePool;
	private readonly ModelPool<DroneController> droneControllerPool;
	/// <summary>
	/// Shared by every pool through nextId and by CreateVehicleModel, so each object takes the next
	/// value of one counter.
	/// </summary>
	private uint lastInstanceId;
	/// <summary>
	/// Makes sure TierTracker.Init runs only on the first switch to Playing, not again after a
	/// continue.
	/// </summary>
	private bool tierTrackerStarted;

	public GameSessionModel(PlayerProfile player, PlayerBuffTemplate[] playerBuffs, App.RaceSettingOverrides raceSettingOverride)
	{
		Player = player;
		// A null buff array becomes empty, as Array.Exists in CheckSpawnRestrictionLoadTime throws
		// on null.
		PlayerBuffs = playerBuffs ?? new PlayerBuffTemplate[0];
		RaceSettingOverride = raceSettingOverride;
		// Null unless the override is a RaceSettings; many members then fall back to league
		// defaults.
		Settings = raceSettingOverride as RaceSettings;
		RaceID = Guid.NewGuid().ToString();
		// A league room is looked up for the player's tier when there are no settings or the
		// settings ask for one.
		LeagueRoom = Settings == null || Settings.UseLeagueRoom ? GameConfigHandler.Instance.GetLeagueRoom(player.LeagueTier) : null;
		XPRival = new RivalBeaten();

		Func<uint> nextId = () => ++lastInstanceId;
		roadChunkPool = new ModelPool<RoadChunkModel>(16, nextId);
		pickupPool = new ModelPool<PickupModel>(16, nextId);
		pickupControllerPool = new ModelPool<PickupController>(16, nextId);
		obstaclePool = new ModelPool<ObstacleModel>(8, nextId);
		obstacleControllerPool = new ModelPool<ObstacleController>(8, nextId);
		projectilePool = new ModelPool<ProjectileModel>(32, nextId);
		projectileControllerPool = new ModelPool<ProjectileController>(32, nextId);
		dronePool = new ModelPool<DroneModel>(2, nextId);
		droneControllerPool = new ModelPool<DroneController>(2, nextId);

		// No listener can have subscribed to OnStateChanged yet, so only the player's EventBus
		// sees Initialising; it must already exist here.
		SetState(GameState.Initialising);
	}

	public void SetState(GameState state)
	{
		// Setting the current state again does nothing and fires nothing.
		if (state == State)
			return;

		GameState oldState = State;
		State = state;
		Logger.LogCh("Game", "State", oldState, "->", state);

		if (state == GameState.Playing && !tierTrackerStarted)
		{
			tierTrackerStarted = true;
			// Takes whatever ScoreTracking holds at this moment, so it should be set before the
			// race first enters Playing.
			TierTracker.Init(ScoreTracking, Settings != null ? Settings.LeaderboardModel : null, Settings != null ? Settings.HolidayConfig : null, Player);
		}

		OnStateChanged.Fire(state);
		Player.EventBus.Fire(new GameStateChange { gameSessionModel = this, oldState = oldState, newState = state });
	}

	public void Tick(float deltaTime)
	{
		// Walks backwards so RemoveAt does not shift an unvisited tracker into the current index.
		// Example: a delay of 0.5 with two ticks of 0.3 reaches -0.1 on the second tick and is
		// counted then.
		for (int i = dodgeTrackers.Count - 1; i >= 0; i--)
		{
			DodgeTracker tracker = dodgeTrackers[i];
			tracker.Delay -= deltaTime;
			if (tracker.Delay <= 0)
			{
				dodgeTrackers.RemoveAt(i);
				Player.Stats.Add(tracker.DodgedStat);
				OnPlayerDodged.Fire(tracker);
			}
		}

		if (tierTrackerStarted)
			TierTracker.Tick(deltaTime);
	}

	/// <summary>Finishes the destroys asked for during the frame, and gives the destroyed entities back to their pools.</summary>
	public void DestroyDeferred()
	{
		// Passes false so each pickup is destroyed now; its pool release lands in pendingReleases
		// and runs in the loop below in this same call.
		for (int i = 0; i < pendingPickupDestroys.Count; i++)
			DestroyPickupModel(pendingPickupDestroys[i], false);
		pendingPickupDestroys.Clear();

		for (int i = 0; i < pendingProjectileDestroys.Count; i++)
			DestroyProjectileModel(pendingProjectileDestroys[i], false);
		pendingProjectileDestroys.Clear();

		// Runs every release queued this frame, including those just added by the two loops above.
		for (int i = 0; i < pendingReleases.Count; i++)
			pendingReleases[i]();
		pendingReleases.Clear();
	}

	#region Vehicles

	public void SpawnPlayer()
	{
		// A vehicle set in the race settings takes precedence over the one selected in the garage.
		VehicleProfileTO definition = Settings != null && Settings.PlayerVehicle != null ? Settings.PlayerVehicle : Player.Garage.CurrentVehicle;
		VehicleTemplate template = VehicleUtil.GetVehicleTemplate(definition);

		// Marked player and not transformation, so its health comes from the armor upgrade table
		// in GetVehicleHealth.
		PlayerVehicle = CreateVehicleModel(template, definition, Teams.Friendly, new PlayerVehicleController(InputController), true, false, null);
		PlayerVehicle.Health.ShieldDepleteRate = GameConfigHandler.Instance.BalanceConstants.ShieldDepleteRate;

		Logger.LogCh("Spawn", "SpawnPlayer", template.id, PlayerVehicle.InstanceId);
		OnPlayerSpawned.Fire(PlayerVehicle);
	}

	public void SpawnTransformation(VehicleTemplate template)
	{
		// No transformation while one is already driven, before the player has spawned, or once
		// the player vehicle is dead.
		if (TransformationVehicle != null || PlayerVehicle == null || !PlayerVehicle.Health.IsAlive)
			return;

		// The Transformation stat scope stays open until DestroyVehicleModel removes this vehicle.
		Player.Stats.AddScope(StatScopeType.Transformation);
		Player.Stats.Add(StatType.Transformations);

		// When the garage holds no profile for the template, CreateVehicleModel gives it the
		// template's default look; as a transformation its health is plain template health.
		VehicleModel vehicle = CreateVehicleModel(template, Player.Garage.GetVehicleTO(template), Teams.Friendly, new PlayerVehicleController(InputController), true, true, null);
		// Starts where the player vehicle is on the road.
		vehicle.Runner.Position = PlayerVehicle.Runner.Position;
		vehicle.Runner.Distance = PlayerVehicle.Runner.Distance;
		TransformationVehicle = vehicle;

		Logger.LogCh("Spawn", "SpawnTransformation", template.id, vehicle.InstanceId);
		OnTransformationSpawned.Fire(vehicle);
	}

	/// <summary>Puts a vehicle on the road, driven by the controller given.</summary>
	public VehicleModel CreateVehicleModel(VehicleTemplate template, VehicleProfileTO definition, Teams team, IVehicleController controller, bool isPlayer, bool isTransformation, LeagueRoomPlayerInfoTO rivalPlayerInfo)
	{
		VehicleModel vehicle = new VehicleModel();
		// Vehicles are not pooled, but their ids come from the same counter as pooled objects.
		vehicle.InstanceId = ++lastInstanceId;
		// A vehicle no profile holds (traffic, rivals, bosses, a transformation not owned) has its template's default look.
		vehicle.Definition = definition ?? new VehicleProfileTO { Template = template.id, CurrentLivery = template.defaultLivery, CurrentSkin = template.defaultSkin_id.GetValueOrDefault(0U) };
		vehicle.Controller = controller;
		// Health is worked out before Init and handed in; the controller is initialised only after
		// the vehicle.
		vehicle.Init(this, template, team, isPlayer, isTransformation, rivalPlayerInfo, GetVehicleHealth(template, vehicle, isPlayer && !isTransformation));
		controller.Init(this, vehicle);

		Vehicles.Add(vehicle);
		OnVehicleCreated.Fire(vehicle);
		return vehicle;
	}

	public VehicleModel SpawnBoss(VehicleTemplate template, float position, float distance, bool leaguePromotionBoss)
	{
		VehicleModel boss = CreateVehicleModel(template, null, Teams.Enemy, new BaseVehicleController(), false, false, null);
		boss.Runner.Position = position;
		boss.Runner.Distance = distance;
		BossVehicle = boss;
		IsLeaguePromotionBoss = leaguePromotionBoss;

		Logger.LogCh("Spawn", "SpawnBoss", template.id, leaguePromotionBoss);
		OnBossSpawned.Fire(boss);
		return boss;
	}

	/// <summary>
	/// Only the player's own car uses armor levels. Example: armorLevels {100, 150, 200} with an
	/// upgrade level of 5 clamps to index 2 and gives 200; a level of -1 gives 100. Enemies go
	/// through GetEnemyHealth; other friendly vehicles keep template health.
	/// </summary>
	private float GetVehicleHealth(VehicleTemplate template, VehicleModel vehicle, bool playerVehicle)
	{
		if (playerVehicle)
		{
			LevelSystem levels = template.levelSystem;
			if (levels != null && levels.armorLevels.Length > 0)
				return levels.armorLevels[Mathf.Clamp(vehicle.GetUpgradeLevel(levels.armorUpgrade), 0, levels.armorLevels.Length - 1)];
			return template.health;
		}
		return vehicle.Team == Teams.Enemy ? GetEnemyHealth(template.health, template.healthType) : template.health;
	}

	/// <summary>An enemy's health, scaled with the race's enemy difficulty and the player's vehicle as its health type says.</summary>
	public float GetEnemyHealth(int health, HealthType healthType)
	{
		// Example with Scaling: health 100, EnemyPowerMultiplier 1.5 and active vehicle Power 2
		// give 300. With DPSMultiplier the same health and DPS 4 give 400. With no active vehicle
		// the vehicle factor is 1.
		switch (healthType)
		{
			case HealthType.Scaling:
				return health * EnemyPowerMultiplier * (ActiveVehicle != null ? ActiveVehicle.Power : 1);
			case HealthType.DPSMultiplier:
				return health * (ActiveVehicle != null ? ActiveVehicle.DPS : 1);
			default:
				return health;
		}
	}

	public void DestroyVehicleModel(VehicleModel vehicle)
	{
		// A vehicle not in the list, including one already destroyed, is ignored, so a second call
		// does nothing.
		if (!Vehicles.Remove(vehicle))
			return;

		// Killed means its health was gone when it was removed; otherwise it is logged as having
		// left the road.
		bool killed = !vehicle.Health.IsAlive;
		// Kill stats count only enemies; a killed rival also counts as a rival kill, and the boss
		// by its promotion flag.
		if (killed && vehicle.Team == Teams.Enemy)
		{
			Player.Stats.Add(StatType.VehiclesDestroyed);
			if (vehicle.RivalPlayerInfo != null)
				Player.Stats.Add(StatType.RivalsKilled);
			if (vehicle == BossVehicle)
				Player.Stats.Add(IsLeaguePromotionBoss ? StatType.LeagueBossesKilled : StatType.BossesKilled);
		}

		// Each drone is destroyed by index with a null check, since DestroyDroneModel asks the
		// owner to remove the drone from this array.
		for (int i = 0; i < vehicle.Drones.Length; i++)
		{
			if (vehicle.Drones[i] != null)
				DestroyDroneModel(vehicle.Drones[i]);
		}

		Logger.LogCh("Spawn", "DestroyVehicle", vehicle.Template.id, vehicle.InstanceId, killed ? "killed" : "left");
		OnVehicleDestroyed.Fire(vehicle);
		// The session-wide command fires before the vehicle's own OnDestroyed, and both before the
		// controller is cleaned up.
		vehicle.OnDestroyed.Fire(vehicle);
		vehicle.Controller.CleanUp();

		// Ending the transformation makes ActiveVehicle the player vehicle again and closes the
		// stat scope opened in SpawnTransformation.
		if (vehicle == TransformationVehicle)
		{
			TransformationVehicle = null;
			OnTransformationDestroyed.Fire(vehicle);
			Player.Stats.RemoveScope(StatScopeType.Transformation);
		}

		if (vehicle == BossVehicle)
		{
			BossVehicle = null;
			// Killing a league promotion boss marks it defeated and, only if the race is in
			// Playing, completes the stage.
			if (killed && IsLeaguePromotionBoss)
			{
				LeaguePromotionBossDefeated = true;
				if (State == GameState.Playing)
					SetState(GameState.StageComplete);
			}
		}
	}

	#endregion

	#region Drones

	public DroneModel CreateDroneModel(DroneProfileTO definition, VehicleModel owner)
	{
		// Takes the first empty slot in the owner's drone array; with every slot full no drone is
		// made and null is returned.
		int slot = Array.IndexOf(owner.Drones, null);
		if (slot < 0)
			return null;

		DroneController controller = droneControllerPool.GetOrCreate();
		DroneModel drone = dronePool.GetOrCreate();
		drone.Definition = definition;
		drone.Controller = controller;
		drone.Init(this, owner, slot);
		controller.Init(this, drone);

		Drones.Add(drone);
		// Counted for every drone created, whichever vehicle owns it.
		Player.Stats.Add(StatType.DroneUses);
		OnDroneCreated.Fire(drone);
		return drone;
	}

	public void DestroyDroneModel(DroneModel drone)
	{
		if (!Drones.Remove(drone))
			return;

		drone.OnDestroyed.Fire();
		OnDroneDestroyed.Fire(drone);
		// The controller is read now so the queued release gives back the controller this drone
		// had.
		DroneController controller = drone.Controller;
		controller.CleanUp();
		drone.Owner.RemoveDrone(drone);
		pendingReleases.Add(() =>
		{
			dronePool.Release(drone);
			droneControllerPool.Release(controller);
		});
	}

	#endregion

	#region Projectiles

	public ProjectileModel CreateProjectileModel(WeaponSystem source, WeaponTemplate weapon, Buffable buffs, float position, float distance, Vector2 direction, float randomNumber, TargetType targetType)
	{
		ProjectileController controller = projectileControllerPool.GetOrCreate();
		ProjectileModel projectile = projectilePool.GetOrCreate();
		projectile.Definition = weapon.projectile;
		projectile.Controller = controller;
		projectile.Init(source, weapon, buffs, randomNumber, targetType);
		projectile.Runner.Position = position;
		projectile.Runner.Distance = distance;
		projectile.Direction = direction;
		// The angle in degrees from straight up: direction (0, 1) gives 0, (-1, 0) gives 90 and
		// (1, 0) gives -90.
		projectile.Angle = Mathf.Rad2Deg * Mathf.Atan2(-direction.x, direction.y);
		controller.Init(this, projectile);
		controller.InitModel(InputController);

		Projectiles.Add(projectile);
		OnProjectileCreated.Fire(projectile);
		return projectile;
	}

	/// <summary>Removes a projectile from the race; deferred, at the end of the frame (DestroyDeferred).</summary>
	public void DestroyProjectileModel(ProjectileModel projectile, bool deferred = false)
	{
		if (deferred)
		{
			// A deferred call only queues a projectile still in the race and not already queued,
			// so repeated requests in one frame destroy it once.
			if (Projectiles.Contains(projectile) && !pendingProjectileDestroys.Contains(projectile))
				pendingProjectileDestroys.Add(projectile);
			return;
		}

		// Also returns when DestroyDeferred reaches a projectile already destroyed directly
		// earlier in the frame.
		if (!Projectiles.Remove(projectile))
			return;

		OnProjectileDestroyed.Fire(projectile);
		ProjectileController controller = projectile.Controller;
		controller.CleanUp();
		pendingReleases.Add(() =>
		{
			projectilePool.Release(projectile);
			projectileControllerPool.Release(controller);
		});
	}

	#endregion

	#region Pickups

	public PickupModel CreatePickupModel(PickupTemplate template)
	{
		PickupController controller = pickupControllerPool.GetOrCreate();
		PickupModel pickup = pickupPool.GetOrCreate();
		pickup.Definition = template;
		pickup.Controller = controller;
		pickup.Init();
		controller.Init(this, pickup);

		Pickups.Add(pickup);
		OnPickupCreated.Fire(pickup);
		return pickup;
	}

	/// <summary>Removes a pickup from the race; deferred, at the end of the frame (DestroyDeferred).</summary>
	public void DestroyPickupModel(PickupModel pickup, bool deferred = false)
	{
		if (deferred)
		{
			// Same rule as projectiles: queued once, and only while still in the race.
			if (Pickups.Contains(pickup) && !pendingPickupDestroys.Contains(pickup))
				pendingPickupDestroys.Add(pickup);
			return;
		}

		if (!Pickups.Remove(pickup))
			return;

		OnPickupDestroyed.Fire(pickup);
		PickupController controller = pickup.Controller;
		controller.CleanUp();
		pendingReleases.Add(() =>
		{
			pickupPool.Release(pickup);
			pickupControllerPool.Release(controller);
		});
	}

	public bool CheckPickupRestriction(PickupTemplate template)
	{
		// A null template or one with no levels is refused.
		if (template == null || template.pickupLevels.Length == 0)
			return false;

		// Every level must pass: a transformation level fails when transformations are off by flag
		// or by settings, and a drone level fails when the garage lacks that drone or, for a
		// random owned drone, has none.
		foreach (PickupProgressionItem item in template.pickupLevels)
		{
			bool transformation = item.transformation != null || item.randomOwnedTransformation;
			if (transformation && (!FeatureFlags.Transformations || (Settings != null && !Settings.TransformationsEnabled)))
				return false;
			if (item.drone != null && Player.Garage.GetDrone(item.drone) == null)
				return false;
			if (item.randomOwnedDrone && Player.Garage.Drones.Count == 0)
				return false;
		}
		return true;
	}

	private static bool IsTransformationPickup(PickupModel pickup)
	{
		// A pickup without a definition never counts as a transformation.
		return pickup.Definition != null && Array.Exists(pickup.Definition.pickupLevels, l => l.transformation != null || l.randomOwnedTransformation);
	}

	#endregion

	#region Obstacles

	public ObstacleModel CreateObstacleModel(ObstacleTemplate template, float position, float distance, bool flipped, float followSpeed)
	{
		ObstacleController controller = obstacleControllerPool.GetOrCreate();
		ObstacleModel obstacle = obstaclePool.GetOrCreate();
		obstacle.Definition = template;
		obstacle.Controller = controller;
		// Max health is set before Init, scaled like an enemy vehicle's.
		obstacle.Health.MaxHealth = GetEnemyHealth(template.health, template.healthType);
		obstacle.Init(this);
		obstacle.Runner.Position = position;
		obstacle.Runner.Distance = distance;
		obstacle.Flipped = flipped;
		obstacle.FollowSpeed = followSpeed;
		obstacle.Buffs.AddBuff(template.activeBuff);
		controller.Init(this, obstacle);

		// Records what spawned last and at what drive time.
		LastObstacleSpawned = template.id;
		LastObstacleSpawnTime = DriveTime;

		Obstacles.Add(obstacle);
		OnObstacleCreated.Fire(obstacle);
		return obstacle;
	}

	public void DestroyObstacleModel(ObstacleModel obstacle)
	{
		if (!Obstacles.Remove(obstacle))
			return;

		// Only obstacles whose health is gone count as destroyed.
		if (!obstacle.Health.IsAlive)
			Player.Stats.Add(StatType.ObstaclesDestroyed);

		OnObstacleDestroyed.Fire(obstacle);
		ObstacleController controller = obstacle.Controller;
		controller.CleanUp();
		pendingReleases.Add(() =>
		{
			obstaclePool.Release(obstacle);
			obstacleControllerPool.Release(controller);
		});
	}

	#endregion

	#region Road

	public RoadChunkModel CreateRoadChunkModel(ZoneTemplate zone, RoadChunkTemplate template, float distance, bool isTransition)
	{
		RoadChunkModel chunk = CreateRoad(zone, template, distance, isTransition);
		RoadChunks.Add(chunk);
		OnRoadChunkCreated.Fire(chunk);
		return chunk;
	}

	public RoadChunkModel CreateRoadOverlayModel(RoadChunkTemplate template, float distance)
	{
		// Overlays always use the active zone and are never transitions.
		RoadChunkModel overlay = CreateRoad(ActiveZoneTemplate, template, distance, false);
		RoadOverlays.Add(overlay);
		OnRoadOverlayCreated.Fire(overlay);
		return overlay;
	}

	private RoadChunkModel CreateRoad(ZoneTemplate zone, RoadChunkTemplate template, float distance, bool isTransition)
	{
		RoadChunkModel chunk = roadChunkPool.GetOrCreate();
		chunk.Init(this);
		chunk.Zone = zone;
		chunk.Template = template;
		chunk.IsTransition = isTransition;
		chunk.Runner.Distance = distance;
		return chunk;
	}

	public void DestroyRoadChunkModel(RoadChunkModel chunk)
	{
		if (RoadChunks.Remove(chunk))
		{
			OnRoadChunkDestroyed.Fire(chunk);
			// Chunks and overlays have no controller to clean up, so only the pool release is
			// queued.
			pendingReleases.Add(() => roadChunkPool.Release(chunk));
		}
	}

	public void DestroyRoadOverlayModel(RoadChunkModel overlay)
	{
		if (RoadOverlays.Remove(overlay))
		{
			OnRoadOverlayDestroyed.Fire(overlay);
			pendingReleases.Add(() => roadChunkPool.Release(overlay));
		}
	}

	#endregion

	#region Collisions

	public void CollisionObstacleHitsVehicle(ObstacleModel obstacle, VehicleModel vehicle, Vector3 point)
	{
		// Ignores obstacles already removed or dead; the vehicle's health is not checked.
		if (!Obstacles.Contains(obstacle) || !obstacle.Health.IsAlive)
			return;

		vehicle.OnCollision(obstacle);
		obstacle.OnCollision(vehicle);
	}

	public void CollisionPickupHitsVehicle(PickupModel pickup, VehicleModel vehicle, Vector3 point)
	{
		// A pickup already queued for a deferred destroy cannot be collected a second time in the
		// same frame.
		if (!Pickups.Contains(pickup) || pendingPickupDestroys.Contains(pickup))
			return;

		vehicle.OnCollision(pickup);
		pickup.OnCollision(vehicle);
	}

	public void CollisionBulletHitsVehicle(ProjectileModel bullet, VehicleModel vehicle, Vector3 point)
	{
		// The bullet must still be live and not queued to go, and the vehicle alive.
		if (!Projectiles.Contains(bullet) || pendingProjectileDestroys.Contains(bullet) || !vehicle.Health.IsAlive)
			return;

		vehicle.OnCollision(bullet);
		bullet.OnCollision(vehicle);

		// A shot hit is counted only for a bullet whose team is Player.
		if (bullet.Team == Teams.Player)
			Player.Stats.Add(StatType.ShotsHit);
	}

	/// <summary>Kills every enemy on screen (a buff that wipes the screen ending).</summary>
	public void ScreenWipe(VehicleModel source, bool piercing)
	{
		// Iterates over a copy so the loop stays valid if a kill removes a vehicle from the list.
		foreach (VehicleModel vehicle in Vehicles.ToArray())
		{
			// Only vehicles of another team within VirtualScreenHeight of distance die.
			if (vehicle.Team != source.Team && vehicle.Runner.Distance <= GameConstants.VirtualScreenHeight)
				vehicle.Health.Kill(source.GetDamageSource(), piercing);
		}

		foreach (ObstacleModel obstacle in Obstacles.ToArray())
		{
			// Obstacles in that range die whatever their team.
			if (obstacle.Runner.Distance <= GameConstants.VirtualScreenHeight)
				obstacle.Health.Kill(source.GetDamageSource(), piercing);
		}
	}

	public void AwardDodge(IDodgeable dodged, StatType stat, float delay, Vector3 position)
	{
		// A second dodge of the same object while it is pending is ignored, keeping the first
		// delay.
		if (dodgeTrackers.Exists(t => t.Dodged == dodged))
			return;

		dodgeTrackers.Add(new DodgeTracker { Dodged = dodged, DodgedStat = stat, Position = position, Delay = delay });
	}

	public void UnawardDodge(IDodgeable dodged)
	{
		// Cancels a pending dodge before Tick counts it.
		dodgeTrackers.RemoveAll(t => t.Dodged == dodged);
	}

	#endregion

	#region Spawn restrictions

	/// <summary>Whether what the restriction asks of the player holds for this race (checked when loot tables load).</summary>
	public bool CheckSpawnRestrictionLoadTime(SpawnRestriction restriction)
	{
		// A missing restriction never blocks.
		if (restriction == null)
			return true;

		if (restriction.playerUpgradeType != UpgradeType.None && Player.GetUpgradeLevel(restriction.playerUpgradeType) < restriction.playerUpgradeLevel)
			return false;
		if (restriction.playerUpgradeUnlocked && Player.GetUpgradeLevel(restriction.playerUpgradeType) <= 0)
			return false;
		// Reads PlayerVehicle, so the player must have spawned before this is called.
		if (restriction.playerVehicleUpgradeType != UpgradeType.None && PlayerVehicle.GetUpgradeLevel(restriction.playerVehicleUpgradeType) < restriction.playerVehicleUpgradeLevel)
			return false;
		if (restriction.playerVehicleUpgradeUnlocked && !PlayerVehicle.IsUpgradeUnlocked(restriction.playerVehicleUpgradeType))
			return false;
		if (PlayerVehicle.Template.level < restriction.playerVehicleLevel || Player.Resources.Level < restriction.playerLevel)
			return false;
		if (Player.Garage.Drones.Count < restriction.dronesUnlocked)
			return false;
		// Counts the transformation vehicles in the database that the garage holds a profile for.
		if (restriction.transformationsUnlocked > 0 && ArrayUtils.FindAll(GameConfigHandler.Instance.Data.TransformationVehicleDatabase, t => Player.Garage.GetVehicleTO(t) != null).Length < restriction.transformationsUnlocked)
			return false;

		if (restriction.activeEvent != null && (Player.Events.ActiveEvent == null || Player.Events.ActiveEvent.ActiveEvent != restriction.activeEvent.id))
			return false;
		// Each listed mission must be active; null entries are skipped.
		foreach (MissionTemplate mission in restriction.activeMissions)
		{
			if (mission != null && Player.Missions.GetActiveMission(mission.id) == null)
				return false;
		}
		if (restriction.anyEventMission && Player.Missions.GetActiveEventMission() == null)
			return false;

		// The buff must be in PlayerBuffs by reference; the tag check below matches any buff with
		// that tag.
		if (restriction.activePlayerBuff != null && !Array.Exists(PlayerBuffs, b => b == restriction.activePlayerBuff))
			return false;
		if (restriction.activePlayerBuffTag != null && !Array.Exists(PlayerBuffs, b => b.Tag == restriction.activePlayerBuffTag))
			return false;

		return true;
	}

	/// <summary>Whether the restriction lets something spawn now: its stat not yet reached, not too many of its vehicles.</summary>
	public bool CheckSpawnRestrictionRuntime(SpawnRestriction restriction)
	{
		if (restriction == null)
			return true;

		// Example: statAmount 3 with the stat at 3 blocks; at 2 the spawn may go ahead.
		if (restriction.statType != StatType.None && restriction.statAmount > 0 && Player.Stats.Get(restriction.statType) >= restriction.statAmount)
			return false;

		if (restriction.maxActiveVehicle > 0)
		{
			VehicleTemplate template = restriction.maxActiveVehicleTemplate;
			// Counts vehicles other than the player's, only those of the given template when one
			// is set. Example: maxActiveVehicle 2 with two matching vehicles on the road blocks.
			int count = Vehicles.FindAll(v => !v.IsPlayer && (template == null || v.Template == template)).Count;
			if (count >= restriction.maxActiveVehicle)
				return false;
		}

		return true;
	}

	#endregion

	#region Rivals

	private void OnRivalChanged(RivalTracker tracker, bool newHighscore)
	{
		LeagueRoomEntryModel beaten = tracker.LastRival;
		if (beaten == null || beaten.Clide == BossClide)
			return;

		// Passing the player's own entry pays XP once in the race, and only when that entry has a
		// score above zero.
		if (beaten == tracker.PlayerLeagueEntry)
		{
			if (XPRival.EntryModel == null && beaten.Score > 0)
			{
				XPRival = new RivalBeaten { EntryModel = beaten, XP = GetRivalXP(beaten) };
				SessionResources.Add(ResourceType.Xp, XPRival.XP, RewardTerminal.RaceResources);
			}
			return;
		}

		// A rival already beaten this race pays nothing again.
		if (RivalsBeaten.Exists(r => r.EntryModel == beaten))
			return;

		RivalBeaten rival = new RivalBeaten { EntryModel = beaten, XP = GetRivalXP(beaten) };
		RivalsBeaten.Add(rival);
		SessionResources.Add(ResourceType.Xp, rival.XP, RewardTerminal.RaceResources);
		Logger.LogCh("Game", "Rival beaten", beaten.Clide, rival.XP);
	}

	/// <summary>The XP a rival is worth: a share of the XP to the player's next level, by the rival's level above or below.</summary>
	private int GetRivalXP(LeagueRoomEntryModel rival)
	{
		PlayerLevelTemplate level = Player.Resources.LevelConfig;
		PlayerLevelTemplate nextLevel = Player.Resources.NextLevel;
		if (level == null || nextLevel == null)
			return 0;

		// A rival without player info counts as the player's level, a differential of 0.
		int differential = (rival.PlayerInfo != null ? rival.PlayerInfo.Level : level.Level) - level.Level;
		XPBalanceTableItem closest = null;
		foreach (XPBalanceTableItem item in GameConfigHandler.Instance.BalanceConstants.XPBalanceTable)
		{
			// Strict less-than keeps the earlier item on a tie. Example: differentials -2, 0 and 2
			// with a target of 1 pick 0, found before 2.
			if (closest == null || Mathf.Abs(item.levelDifferential - differential) < Mathf.Abs(closest.levelDifferential - differential))
				closest = item;
		}

		// Example: xpModifier 0.1 with 1000 XP at this level and 1500 at the next gives 0.1 * 500
		// = 50. An empty table or no next level gives 0.
		return closest != null ? Mathf.RoundToInt(closest.xpModifier * (nextLevel.XpRequired - level.XpRequired)) : 0;
	}

	#endregion

	#region Continue

	public Resource GetCurrentContinueCost()
	{
		Resource[] costs = GameConfigHandler.Instance.BalanceConstants.ContinueCosts;
		// Later continues reuse the last cost. Example: three costs and ContinueCount 5 give the
		// third; no costs give null.
		return costs.Length > 0 ? costs[Mathf.Min(ContinueCount, costs.Length - 1)] : null;
	}

	/// <summary>Pays for a continue and puts the player back on the road.</summary>
	public void ContinueRace(OpTypes op)
	{
		// Acts only on a real operation while the race waits in Continue.
		if (op != OpTypes.Real || State != GameState.Continue)
			return;

		Resource cost = GetCurrentContinueCost();
		// When the spend fails nothing changes: no count, no respawn.
		if (!Player.Resources.Spend(cost, RewardTerminal.RaceCost))
			return;

		if (cost != null && cost.type == ResourceType.PremiumCurrency)
			PremiumSpent += cost.amount;
		ContinueCount++;

		// The new player vehicle exists before the Playing state is announced.
		SpawnPlayer();
		SetState(GameState.Playing);
	}

	#endregion

	/// <summary>
	/// Lazy: each reward is yielded quantity times, and at least once, so a quantity of 3 yields it
	/// three times and 0 yields it once.
	/// </summary>
	public IEnumerable<Reward> EnumerateAndExpandRewards(Reward[] rewards)
	{
		foreach (Reward reward in rewards)
		{
			for (int i = 0; i < Mathf.Max(1, reward.quantity); i++)
				yield return reward;
		}
	}
}
