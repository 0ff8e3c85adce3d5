using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.servertime;
using UnityEngine;
using Xunit;
using ConfigWeaponSystem = pelvotro.pangolin.config.WeaponSystem;

namespace Pangolin.Tests.Race
{
    // A race as App.StartNewGameTask runs it: GameRunner.RunGame over a session wired as GameRunner.CreateGame wires
    // it, less the views and HUDs (their prefabs are art the engine stand-in doesn't have). What a HUD or a view does
    // (StartingHUD starting the race, a view reporting a touch) the tests do through the same calls.
    public class RaceTests : IDisposable
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        readonly pelvotro.eventbus.EventBus appBus = new pelvotro.eventbus.EventBus("Master");
        readonly List<string> states = new List<string>();
        readonly PlayerProfile profile;
        readonly App app;
        readonly VehicleTemplate car = new VehicleTemplate { id = "car", health = 3, speed = 600, worldSize = 100, collisionDamage = 1,
            activeBuff = new BuffTemplate { id = "driving", scoreModifier = 1, lifeTimeType = BuffLifetimeType.Permanent } };
        readonly ZoneTemplate zone;
        GameSessionModel session;

        public RaceTests()
        {
            EngineLoop.Reset();
            Environment.SetEnvironmentVariable(Application.DataPathVariable, Path.Combine(Path.GetTempPath(), "pangolin-race-tests"));
            File.Delete(PlayerProfileUtil.ProfilePath);
            ServerTime.Instance = new BasicServerTime();

            var config = GameConfigHandler.Instance.Data;
            zone = new ZoneTemplate { id = "city", chunks = new[] { new RoadChunkTemplate { id = "road", length = 400, weighting = 1 } }, overlays = new RoadChunkTemplate[0], Fauna = new ZoneFaunaTemplate { id = "traffic" } };
            config.ZoneDatabase = new[] { zone };
            config.PlayerVehicleDatabase = new[] { car };
            config.TransformationVehicleDatabase = new[] { new VehicleTemplate { id = "t1" }, new VehicleTemplate { id = "t2" }, new VehicleTemplate { id = "t3" } };
            config.GlobalConfig.BalanceConstants = new BalanceConstants { ContinueCosts = new[] { new Resource { type = ResourceType.PremiumCurrency, amount = 50 } } };
            config.PlayerLevelDatabase = new[] { new PlayerLevelTemplate { Level = 1, XpRequired = 0 }, new PlayerLevelTemplate { Level = 2, XpRequired = 200 } };

            var util = new PlayerProfileUtil(appBus);
            util.LoadFromDisk();
            profile = util.Profile;
            var vehicle = new VehicleProfileTO { id = "mine", Template = car.id };
            profile.Garage.vehicles.Add(vehicle);
            profile.Garage.SetCurrentVehicle(vehicle);
            config.LeagueRoomDatabase = new[] { new LeagueRoomTemplate { Tier = profile.LeagueTier, Entries = new[] { new LeagueRoomEntryTemplate { multiplier = 1 } } } };

            // The app as far as a race needs it: its profile, coroutine runner and race bookkeeping; not its start-up.
            app = new GameObject("App").AddComponent<App>();
            app.enabled = false;
            app.ProfileUtil = util;
            typeof(App).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, app);
            typeof(App).GetProperty("CoroutineRunner").SetValue(app, new GameObject("Runner").AddComponent<PangolinCoroutineRunner>());
            foreach (var handler in new[] { "GameStarted", "GameEnded" })
                appBus.AddListener<GameStateChange>((Action<GameStateChange>)Delegate.CreateDelegate(typeof(Action<GameStateChange>), app, handler));
            appBus.AddListener<GameStateChange>(e => states.Add(e.oldState + ">" + e.newState));
        }

        public void Dispose()
        {
            typeof(App).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        // GameRunner.CreateGame's wiring of the session, strategies and entity lists; then RunGame, and the start.
        void StartRace(RivalTracker rivals = null, LeagueRoomModel leagueRoom = null)
        {
            session = new GameSessionModel(profile, profile.Buffs.GetActiveBuffs(), new App.RaceSettingOverrides { ZoneTemplate = zone });
            var runner = new GameObject("GameRunner").AddComponent<GameRunner>();
            typeof(GameRunner).GetProperty("GameSession").SetValue(runner, session);
            typeof(GameRunner).GetField("ViewManager", Private).SetValue(runner, new GameObject("ViewManager").AddComponent<ViewManager>());
            typeof(GameRunner).GetField("CameraController", Private).SetValue(runner, new FixedCameraController(session, new GameObject("Camera").AddComponent<Camera>(), null));
            Hook(session.OnVehicleCreated, runner, "OnVehicleCreated");
            Hook(session.OnVehicleDestroyed, runner, "OnVehicleDestroyed");
            Hook(session.OnProjectileCreated, runner, "OnProjectileCreated");
            Hook(session.OnProjectileDestroyed, runner, "OnProjectileDestroyed");
            Hook(session.OnPickupCreated, runner, "OnPickupCreated");
            Hook(session.OnPickupDestroyed, runner, "OnPickupDestroyed");
            Hook(session.OnObstacleCreated, runner, "OnObstacleCreated");
            Hook(session.OnObstacleDestroyed, runner, "OnObstacleDestroyed");
            Hook(session.OnStateChanged, runner, "OnStateChanged");
            Hook(session.OnPlayerSpawned, runner, "OnPlayerSpawned");
            var tickables = (List<ITickable>)typeof(GameRunner).GetField("TickableEntities", Private).GetValue(runner);

            session.InputController = new PlayerInputController();
            session.InputController.Init(session);
            session.WorldBuilderStrategy = new WorldBuilderStrategy();
            session.WorldBuilderStrategy.Init(session);
            session.PickupSpawnStrategy = new PickupSpawnerStrategy();
            session.PickupSpawnStrategy.Init(session);
            session.ScoreTracking = new ScoreTracker();
            session.ScoreTracking.Init(session);
            tickables.AddRange(new ITickable[] { session.InputController, session.WorldBuilderStrategy, session.PickupSpawnStrategy, session.ScoreTracking });
            if (rivals != null)
            {
                session.RivalTracking = rivals;
                rivals.Init(session, leagueRoom);
                tickables.Add(rivals);
            }

            session.SpawnPlayer();
            session.SetState(GameSessionModel.GameState.Starting);
            EngineLoop.Step();
            runner.StartCoroutine(runner.RunGame());

            EngineLoop.RunFrames(10);
            Assert.True(session.PlayerVehicle.IsActive);
            session.SetState(GameSessionModel.GameState.Playing);
        }

        static void Hook<T>(Command<T> command, GameRunner runner, string method)
        {
            command.AddListener((Action<T>)Delegate.CreateDelegate(typeof(Action<T>), runner, method));
        }

        void Crash()
        {
            var wall = session.CreateObstacleModel(new ObstacleTemplate { id = "wall", damage = 10, health = 1, healthType = HealthType.Fixed }, 0, 100, false, 0);
            session.CollisionObstacleHitsVehicle(wall, session.PlayerVehicle, Vector3.zero);
        }

        [Fact]
        public void ARaceStartsDrivesAndFinishesWhenThePlayersHealthRunsOut()
        {
            StartRace();
            EngineLoop.RunFrames(30);
            float driven = session.DistanceTravelled;
            EngineLoop.RunFrames(30);
            Assert.True(driven > 0 && session.DistanceTravelled > driven);

            Crash();
            Assert.True(EngineLoop.RunUntil(() => session.State == GameSessionModel.GameState.Finished, 120));
            float atTheEnd = session.DistanceTravelled;
            EngineLoop.RunFrames(10);

            Assert.Equal(atTheEnd, session.DistanceTravelled);
            Assert.DoesNotContain(session.PlayerVehicle, session.Vehicles);
            Assert.Equal(1, profile.Stats.Get(StatType.TimesDied));
            Assert.Equal(1, profile.Stats.Get(StatType.GamesPlayed));
            Assert.Equal(new[] { "Invalid>Initialising", "Initialising>Starting", "Starting>Playing", "Playing>Finished" }, states);
        }

        [Fact]
        public void AContinuePaysItsCostAndPutsThePlayerBackOnTheRoad()
        {
            profile.Resources.Set(ResourceType.PremiumCurrency, 60, RewardTerminal.Cheat);
            StartRace();
            var crashed = session.PlayerVehicle;
            Crash();
            Assert.True(EngineLoop.RunUntil(() => session.State == GameSessionModel.GameState.Continue, 120));

            session.ContinueRace(OpTypes.Real);
            EngineLoop.RunFrames(30);

            Assert.Equal(GameSessionModel.GameState.Playing, session.State);
            Assert.NotSame(crashed, session.PlayerVehicle);
            Assert.True(session.PlayerVehicle.Health.IsAlive && session.PlayerVehicle.IsActive);
            Assert.Equal(10, profile.Resources.Get(ResourceType.PremiumCurrency));
            Assert.Equal(1, session.ContinueCount);
            Assert.Equal(1, profile.Stats.Get(StatType.Continues));
        }

        [Fact]
        public void APlayersShotHitsACarOnTheRoadAndDestroysIt()
        {
            var gun = new WeaponTemplate { id = "gun", type = WeaponType.Projectile, rateOfFire = 4, numShots = 1, baseDamage = 5, projectile = new ProjectileTemplate { id = "bullet", speed = 1500, allowedHits = 1 } };
            car.weaponSystem = new ConfigWeaponSystem { weaponHardpoints = new[] { new WeaponHardpointItem { launchType = LaunchType.Fixed, weaponProgression = new WeaponProgressionTemplate { id = "guns", weaponLevels = new[] { new WeaponProgressionItem { weapon = gun } } } } } };
            var target = new VehicleTemplate { id = "van", health = 5, healthType = HealthType.Fixed, worldSize = 100 };
            StartRace();
            var van = session.CreateVehicleModel(target, null, Teams.Enemy, new BaseVehicleController(), false, false, null);
            van.Runner.Distance = 800;

            Assert.True(EngineLoop.RunUntil(() => session.Projectiles.Count > 0, 30));
            var bullet = session.Projectiles[0];
            Assert.True(bullet.Runner.Distance > session.PlayerVehicle.Runner.Distance);
            bullet.Controller.CollisionEventFromView(van, new Vector3(0, 800, 0));
            EngineLoop.RunFrames(2);

            Assert.False(van.Health.IsAlive);
            Assert.DoesNotContain(van, session.Vehicles);
            Assert.DoesNotContain(bullet, session.Projectiles);
            Assert.Equal(1, profile.Stats.Get(StatType.VehiclesDestroyed));
            Assert.Equal(1, profile.Stats.Get(StatType.ShotsHit));
        }

        PickupModel CollectCoins(int amount)
        {
            var magnet = new BuffTemplate { id = "magnet", magnet = true, lifeTimeType = BuffLifetimeType.Timed, duration = 5 };
            var coins = new PickupTemplate { id = "coins", pickupLevels = new[] { new PickupProgressionItem { resource = new Resource { type = ResourceType.SoftCurrency1, amount = amount }, buff = magnet } } };
            var pickup = session.CreatePickupModel(coins);
            pickup.Controller.CollisionEventFromView(session.PlayerVehicle, Vector3.zero);
            pickup.Controller.CollisionEventFromView(session.PlayerVehicle, Vector3.zero);
            EngineLoop.Step();
            return pickup;
        }

        [Fact]
        public void APickupCollectedGivesTheRaceItsResourceAndItsBuffOnce()
        {
            StartRace();
            var pickup = CollectCoins(10);

            Assert.Equal(10, session.SessionResources.Get(ResourceType.SoftCurrency1));
            Assert.True(session.PlayerVehicle.Buffs.Magnet);
            Assert.DoesNotContain(pickup, session.Pickups);
            Assert.Equal(1, profile.Stats.Get(StatType.PickupsCollected));
        }

        [Fact]
        public void WhatTheRaceCollectedIsAddedToTheProfileWhenTheRaceEnds()
        {
            int before = profile.Resources.Get(ResourceType.SoftCurrency1);
            StartRace();
            CollectCoins(10);
            Crash();
            Assert.True(EngineLoop.RunUntil(() => session.State == GameSessionModel.GameState.Finished, 120));
            Assert.Equal(before, profile.Resources.Get(ResourceType.SoftCurrency1));
            Assert.Equal(1, profile.Stats.Get(StatType.PickupsCollected, StatScopeType.Race));

            session.SetState(GameSessionModel.GameState.Terminated);

            Assert.Equal(before + 10, profile.Resources.Get(ResourceType.SoftCurrency1));
            Assert.Equal(0, profile.Stats.Get(StatType.PickupsCollected, StatScopeType.Race));
        }

        [Fact]
        public void ARivalTheScorePassesIsRecordedOnceWithItsXP()
        {
            GameConfigHandler.Instance.Data.GlobalConfig.DistanceScoreMod = 1;
            GameConfigHandler.Instance.Data.GlobalConfig.BalanceConstants.XPBalanceTable = new[] { new XPBalanceTableItem { levelDifferential = 0, xpModifier = 0.25f } };
            var room = new LeagueRoomModel();
            room.SetLeagueRoom(new LeagueRoomTO { Entries = new[]
            {
                new LeagueRoomEntryTO { Clide = "rival", Score = 50, PlayerInfo = new LeagueRoomPlayerInfoTO { Level = 1 } },
                new LeagueRoomEntryTO { Clide = profile.GetServerOrLocalClide(), Score = 0, PlayerInfo = new LeagueRoomPlayerInfoTO() },
            } });

            StartRace(new RivalTracker(), room);
            Assert.Empty(session.RivalsBeaten);
            EngineLoop.RunFrames(10);

            var beaten = Assert.Single(session.RivalsBeaten);
            Assert.Equal("rival", beaten.EntryModel.Clide);
            Assert.True(session.TotalScore >= 50);
            Assert.Equal(50, beaten.XP);
            Assert.Equal(50, session.SessionResources.Get(ResourceType.Xp));
        }
    }
}
