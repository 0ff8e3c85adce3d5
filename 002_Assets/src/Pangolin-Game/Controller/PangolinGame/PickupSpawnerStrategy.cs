/*
 * Decides which pickups appear and where. Vehicles and obstacles destroyed with no health left
 * roll their loot tables, and during play a transformation loot table is rolled once the distance
 * travelled passes a stored threshold. Loot tables are filtered in two stages: load-time
 * restrictions feed a per-table cache that is rebuilt on each player spawn, and runtime
 * restrictions are applied on each roll into a shared scratch list, which the weighted selector
 * reads through two cached delegates. Every spawn goes through the SpawnPickup command, whose
 * listener creates the model at the source runner's spot and fires OnPickupSpawned. Init must run
 * before Tick, and Tick also removes pickups that have fallen far enough behind.
 */
using System.Collections.Generic;
using UnityEngine;
using pelvotro.pangolin.config;
using pelvotro.pangolin.Util;

/// <summary>
/// Implements IRoadRunner so that its own Runner can serve as the spawn source for transformation
/// and cheat spawns.
/// </summary>
public class PickupSpawnerStrategy : IPickupSpawnerStrategy, IRoadRunner
{
    private GameSessionModel GameSession;

    /// <summary>
    /// Fired with a template and a source runner; Init subscribes spawnPickup to it, and
    /// spawnPickup creates and places the model.
    /// </summary>
    public readonly Command<PickupTemplate, IRoadRunner> SpawnPickup = new Command<PickupTemplate, IRoadRunner>();

    public readonly Command<PickupModel, IRoadRunner> OnPickupSpawned = new Command<PickupModel, IRoadRunner>();
    public readonly Command<PickupModel, IRoadRunner> OnPickupCollected = new Command<PickupModel, IRoadRunner>();

    /// <summary>
    /// Holds each loot table's items after load-time filtering; every table is rebuilt on each
    /// player spawn, and a table first met in SpawnFromLootTable is filled on demand.
    /// </summary>
    Dictionary<LootTableTemplate, LootItem[]> lootTableCache = new Dictionary<LootTableTemplate, LootItem[]>();

    public RoadRunner Runner { get; private set; }

    public PickupSpawnerStrategy()
    {
        // Binding the method groups once lets every weighted selection reuse these same two
        // delegates.
        selectLootGetItem = SelectLootGetItem;
        selectLootGetWeighting = SelectLootGetWeighting;
    }

    public bool CanSpawnTransformation
    {
        get
        {
            // All three must hold: there is no boss, nothing is spawning or pending, and the
            // DistanceToTransformation stat is below the distance travelled.
            return GameSession.BossVehicle == null &&
                    !GameSession.IsSpawningOrPending &&
                    GameSession.Player.Stats.Get(StatType.DistanceToTransformation) < GameSession.DistanceTravelled;
        }
    }

    public void Init(GameSessionModel gameSession)
    {
        GameSession = gameSession;

        Runner = new RoadRunner();
        Runner.Position = 0f;
        Runner.Distance = 1800f; //pickups are spawned from the invisible line 1800 units far

        GameSession.OnVehicleDestroyed.AddListener(VehicleDestroyed);
        GameSession.OnObstacleDestroyed.AddListener(ObstacleDestroyed);

        SpawnPickup.AddListener(spawnPickup);

        gameSession.OnPlayerSpawned.AddListener((v) =>
        {
            PopulateLootItemCache();
        });
    }

    // call for each map since lootItem might differ for each map
    // will be auto called when player spawned
    void PopulateLootItemCache()
    {
        foreach (var lootTemp in GameConfigHandler.Instance.Data.LootTableDatabase)
        {
            PopulateLootItemsCacheTable(lootTemp);
        }
    }

    private LootItem[] PopulateLootItemsCacheTable(LootTableTemplate lootTable)
    {
        // Keeps only items whose spawn restriction passes the load-time check; the result can be
        // empty, and SpawnFromLootTable then spawns nothing.
        LootItem[] lootItemsFiltered = ArrayUtils.FindAll(lootTable.lootItems,
            s =>
            {
                return GameSession.CheckSpawnRestrictionLoadTime(s.spawnRestriction);
            });

        lootTableCache[lootTable] = lootItemsFiltered; 
        return lootItemsFiltered;
    }

    void ObstacleDestroyed(ObstacleModel obstacle)
    {
        // Only a kill drops loot: an obstacle destroyed while still alive yields nothing.
        if (!obstacle.Health.IsAlive)
        {
            SpawnFromObstacle(obstacle);
        }
    }

    void VehicleDestroyed(VehicleModel vehicle)
    {
        // As with obstacles, a vehicle removed while still alive drops no loot.
        if (!vehicle.Health.IsAlive)
        {
            SpawnFromVehicle(vehicle);
        }
    }

    void spawnPickup(PickupTemplate template, IRoadRunner runner)
    {
        PickupModel pickup = GameSession.CreatePickupModel(template);
        pickup.Runner.Position = runner.Runner.Position;
        pickup.Runner.Distance = runner.Runner.Distance;

        // A rotating template gets a random start angle and a random spin of 0 to 360 degrees per
        // second; other templates stay at 0.
        pickup.Rotation = template.rotate ? Random.Range(0.0f, 360.0f) : 0f;
        pickup.RotationSpeed = template.rotate ? Random.Range(0.0f, 360.0f) : 0f;

        switch (pickup.Definition.verticalMotionType) {
        case pelvotro.pangolin.config.VerticalPickupMotionType.Physics:
                // Physics pickups pop out with a sideways speed of -500 to 500 and an upward speed
                // of 50 to 700, then fall under an acceleration of -1800 times (1 + speed); for
                // example, a speed of 0.5 gives -2700.
                pickup.Velocity = new Vector2 (Random.Range (-500f, 500f), Random.Range (50f, 700f));
                pickup.Acceleration = new Vector2 (0f, -1800f * (1f + pickup.Definition.speed));
				pickup.Direction = GameSession.ActiveVehicle.Template.handlingDirection;
			break;
        case pelvotro.pangolin.config.VerticalPickupMotionType.Relative:
			break;
        case pelvotro.pangolin.config.VerticalPickupMotionType.Fixed:
			break;
		}
        OnPickupSpawned.Fire(pickup, runner);
    }

    public void SpawnFromLootTable(LootTableTemplate template, IRoadRunner runner)
    {
        if (template == null) return;

        LootItem[] cachedLootItems = null;
        if (!lootTableCache.TryGetValue(template, out cachedLootItems))
        {
            cachedLootItems = PopulateLootItemsCacheTable(template);
        }

        // With nothing cached, nothing can spawn, so the shared scratch list is left as it is.
        if (cachedLootItems == null || cachedLootItems.Length == 0)
            return;

        // The scratch list is static and shared, so it is refilled here on every call, right
        // before the selector reads it through the delegates.
        lootItemsFiltered.Clear();
        foreach (LootItem lootItem in cachedLootItems)
        {
            if (GameSession.CheckSpawnRestrictionRuntime(lootItem.spawnRestriction))
            {
                lootItemsFiltered.Add(lootItem);
            }
        }

        // Each of the quantity rolls picks on its own, so the same template can come up more than
        // once; a null pick, or a pick that fails the pickup restriction, only skips that roll.
        for (int i = 0; i < template.quantity; i++)
        {
            PickupTemplate t = ArrayRandom.SelectWeighted(lootItemsFiltered.Count, selectLootGetWeighting, selectLootGetItem);
            if (t == null)
                continue;

            if (GameSession.CheckPickupRestriction(t))
            {
                SpawnPickup.Fire(t, runner);
            }
        }
    }

    /// <summary>
    /// Static, so every instance shares it; its contents match a roll only between the refill and
    /// the selection loop in SpawnFromLootTable.
    /// </summary>
    static List<LootItem> lootItemsFiltered = new List<LootItem>();

    System.Func<int, PickupTemplate> selectLootGetItem;
    System.Func<int, float> selectLootGetWeighting;

    /// <summary>
    /// The index comes from the weighted selector and points into lootItemsFiltered as filled by
    /// the current SpawnFromLootTable call.
    /// </summary>
    PickupTemplate SelectLootGetItem(int i)
    {
        return lootItemsFiltered[i].pickup;
    }

    float SelectLootGetWeighting(int i)
    {
        return lootItemsFiltered[i].weighting;
    }

    void SpawnFromVehicle(VehicleModel vehicle)
    {
        LootTableTemplate template = vehicle.Template.lootTable;
        SpawnFromLootTable(template, vehicle);
    }

    void SpawnFromObstacle(ObstacleModel obstacle)
    {
        LootTableTemplate template = obstacle.Definition.lootTable;
        SpawnFromLootTable(template, obstacle);
    }

    void CleanupPickups()
    {
        // Walking backwards keeps the remaining indices valid if DestroyPickupModel removes the
        // entry from GameSession.Pickups.
        for (int i = GameSession.Pickups.Count - 1; i >= 0; i--)
        {
            PickupModel pickup = GameSession.Pickups[i];
            // A pickup goes once its distance is below minus its world size, so worldSize 100
            // means past -100; false is passed here, unlike collection and expiry, which pass
            // true.
            if (pickup.Runner.Distance < -pickup.Definition.worldSize)
            {
                GameSession.DestroyPickupModel(pickup, false);
            }
        }
    }

    public void Tick(float deltaTime)
    {
        if (GameSession.State == GameSessionModel.GameState.Playing)
        {
            CheckTransformationSpawn();

            //for debug purposes
            if (App.CheatKeyHeld(KeyCode.C))
            {
                PickupTemplate template = ArrayUtils.Find(GameConfigHandler.Instance.Data.PickupDatabase, s => s.id == "Coinx10");
                if (template != null)
                {
                    SpawnPickup.Fire(template, this);
                }
            }

            if (App.CheatKeyHeld(KeyCode.V))
            {
                PickupTemplate template = ArrayUtils.Find(GameConfigHandler.Instance.Data.PickupDatabase, s => s.id == "Diamond");
                if (template != null)
                {
                    SpawnPickup.Fire(template, this);
                }
            }

            if (App.CheatKeyHeld(KeyCode.U))
            {
                LootTableTemplate template = ArrayUtils.Find(GameConfigHandler.Instance.Data.LootTableDatabase, s => s.id == "Standard");
                if (template != null)
                {
                    SpawnFromLootTable(template, this);
                }
            }

            if (App.CheatKeyHeld(KeyCode.J))
            {
                LootTableTemplate template = ArrayUtils.Find(GameConfigHandler.Instance.Data.LootTableDatabase, s => s.id == "Powerup");
                if (template != null)
                {
                    SpawnFromLootTable(template, this);
                }
            }

            if (App.CheatKeyHeld(KeyCode.X))
            {
                PickupTemplate template = ArrayUtils.Find(GameConfigHandler.Instance.Data.PickupDatabase, s => s.id == "Xp1");
                if (template != null)
                {
                    SpawnPickup.Fire(template, this);
                }
            }

            if (App.CheatKeyHeld(KeyCode.H))
            {
                PickupTemplate template = ArrayUtils.Find(GameConfigHandler.Instance.Data.PickupDatabase, s => s.id == "PickupCurrency1");
                if (template != null)
                {
					// Fires ten spawns at once from this spawner's runner.
					for (int i = 0; i < 10; i ++)
					{
                    	SpawnPickup.Fire(template, this);
					}
                }
            }
            // Runs after any spawns made in this same tick, and only while the game is playing.
            CleanupPickups();
        }
    }

    private void CheckTransformationSpawn()
    {
        if (!FeatureFlags.Transformations)
            return;

        // When transformations are enabled, the spawner's runner sweeps up to half the coin area
        // width to each side, and transformation and cheat spawns appear wherever the sweep is at
        // that moment.
        Runner.Position = Mathf.Sin(Time.time) * CoordSystemOffsetHelper.HorizontalCoinAreaPosX * 0.5f;

        bool cheat = App.CheatKeyDown(KeyCode.T);
        if (CanSpawnTransformation || cheat)
        {
            Debug.LogFormat("Spawned transformation pickup at frame {0}", Time.frameCount );

            SpawnFromLootTable(GameConfigHandler.Instance.Data.GlobalConfig.TransformationLootTable, this);

            if (!cheat)
            {
                // A natural spawn pushes the threshold further by a random amount between the
                // minimum and maximum interval, truncated to a long; a cheat spawn leaves the
                // threshold as it was.
                GameSession.Player.Stats.Add(StatType.DistanceToTransformation, (long)Random.Range
                                    ((float)GameConfigHandler.Instance.BalanceConstants.TransformationMinSpawnInterval,
                                     (float)GameConfigHandler.Instance.BalanceConstants.TransformationMaxSpawnInterval)
                                     );
            }
        }
    }
}
