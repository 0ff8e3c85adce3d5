using System;
using System.Collections.Generic;
using System.Reflection;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using Pangolin.Start;
using Pangolin.Tests.Support;
using UnityEngine;
using Xunit;
using ConfigWeaponSystem = pelvotro.pangolin.config.WeaponSystem;

namespace Pangolin.Tests.Race
{
    // A race from the booted main menu, on App's profile, bus, coroutine runner and league room. App.StartNewGame can't
    // run one here: GameRunner.CreateGame makes the player's car view (VehicleView.MakeView: the car's prefab placeholder
    // has no sprite or damage collider) and then the HUDs and overlays from their prefabs, whose placeholders lack their
    // serialized parts. So StartRace does what StartNewGameTask and CreateGame do less the transition, the views and the
    // HUDs; what a HUD does (StartingHUD starting the race, FinishedHUD leaving it) and what a view reports (a collider
    // touching a car) the tests do through the same calls. Any exception the game logs fails a test.
    public class RaceTests : IDisposable
    {
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance;

        readonly BootedGame game = new BootedGame("race");
        readonly List<string> states = new List<string>();
        readonly VehicleTemplate car;
        GameSessionModel session;

        public RaceTests()
        {
            // The starting car as a race tunes it (health, speed, a driving buff that scores the distance), a continue's cost.
            var config = GameConfigHandler.Instance.Data;
            car = config.GetPlayerVehicleDatabaseById(config.GlobalConfig.StartingVehicle_id);
            car.health = 3;
            car.speed = 600;
            car.worldSize = 100;
            car.activeBuff = new BuffTemplate { id = "driving", scoreModifier = 1, lifeTimeType = BuffLifetimeType.Permanent };
            config.ZoneDatabase[0].chunks = new[] { new RoadChunkTemplate { id = "road", length = 400, weighting = 1 } };
            config.GlobalConfig.DistanceScoreMod = 1;
            config.GlobalConfig.BalanceConstants.ContinueCosts = new[] { new Resource { type = ResourceType.PremiumCurrency, amount = 50 } };
            game.App.Bus.AddListener<GameStateChange>(e => states.Add(e.oldState + ">" + e.newState));
        }

        public void Dispose()
        {
            using (game)
                Assert.DoesNotContain(game.Log, line => line.Contains("Exception: "));
        }

        PlayerProfile Profile { get { return game.App.Profile; } }

        void StartRace()
        {
            // The menu's league leaderboard asks for the room when it shows (LeaderboardWidget.OnEnable); the blank menu has none.
            game.App.Network.RefreshLeaderboardData();
            string me = Profile.GetServerOrLocalClide();
            Assert.True(game.Step(() => game.App.Network.LeagueRoom.Entries.Exists(e => e.Clide == me), 300));

            Assert.True(Profile.Resources.SpendKey());
            game.App.LoadRaceScene();
            EngineLoop.Step();
            var runner = new GameObject("GameRunner").AddComponent<GameRunner>();
            typeof(App).GetField("gameRunner", Private).SetValue(game.App, runner);
            session = new GameSessionModel(Profile, Profile.Buffs.GetActiveBuffs(), game.App.RaceOverrides);
            typeof(GameRunner).GetProperty("GameSession").SetValue(runner, session);
            typeof(GameRunner).GetField("ViewManager", Private).SetValue(runner, new GameObject("ViewManager").AddComponent<ViewManager>());
            typeof(GameRunner).GetField("CameraController", Private).SetValue(runner, new FixedCameraController(session, Camera.main, null));
            foreach (string name in new[] { "RoadChunkCreated", "RoadChunkDestroyed", "RoadOverlayCreated", "RoadOverlayDestroyed", "VehicleCreated",
                "VehicleDestroyed", "DroneCreated", "DroneDestroyed", "ProjectileCreated", "ProjectileDestroyed", "PickupCreated", "PickupDestroyed",
                "ObstacleCreated", "ObstacleDestroyed", "StateChanged", "PlayerSpawned" })
            {
                object command = typeof(GameSessionModel).GetField("On" + name).GetValue(session);
                MethodInfo handler = typeof(GameRunner).GetMethod("On" + name, Private);
                Type action = typeof(Action<>).MakeGenericType(handler.GetParameters()[0].ParameterType);
                command.GetType().GetMethod("AddListener").Invoke(command, new object[] { Delegate.CreateDelegate(action, runner, handler) });
            }

            // The strategies CreateGame ticks, less the traffic's random spawns: the road holds what a test puts on it.
            session.InputController = new PlayerInputController();
            session.InputController.Init(session);
            session.WorldBuilderStrategy = new WorldBuilderStrategy();
            session.WorldBuilderStrategy.Init(session);
            session.RivalTracking = new RivalTracker();
            session.RivalTracking.Init(session, game.App.Network.LeagueRoom);
            session.PickupSpawnStrategy = new PickupSpawnerStrategy();
            session.PickupSpawnStrategy.Init(session);
            session.ScoreTracking = new ScoreTracker();
            session.ScoreTracking.Init(session);
            var tickables = (List<ITickable>)typeof(GameRunner).GetField("TickableEntities", Private).GetValue(runner);
            tickables.AddRange(new ITickable[] { session.InputController, session.WorldBuilderStrategy, session.RivalTracking, session.PickupSpawnStrategy, session.ScoreTracking });

            session.SpawnPlayer();
            session.SetState(GameSessionModel.GameState.Starting);
            game.App.CoroutineRunner.StartProfiledCoroutine("RunGame", runner.RunGame());
            EngineLoop.RunFrames(10);
            Assert.True(session.PlayerVehicle.IsActive);
            session.SetState(GameSessionModel.GameState.Playing);
        }

        void Crash()
        {
            var wall = session.CreateObstacleModel(new ObstacleTemplate { id = "wall", damage = 10, health = 1, healthType = HealthType.Fixed }, 0, 100, false, 0);
            session.CollisionObstacleHitsVehicle(wall, session.PlayerVehicle, Vector3.zero);
        }

        void Finish()
        {
            Crash();
            Assert.True(EngineLoop.RunUntil(() => session.State == GameSessionModel.GameState.Finished, 120));
        }

        [Fact]
        public void ARaceStartsDrivesAndFinishesWhenThePlayersHealthRunsOut()
        {
            StartRace();
            EngineLoop.RunFrames(30);
            float driven = session.DistanceTravelled;
            EngineLoop.RunFrames(30);
            Assert.True(driven > 0 && session.DistanceTravelled > driven);

            Finish();
            float atTheEnd = session.DistanceTravelled;
            EngineLoop.RunFrames(10);

            Assert.Equal(atTheEnd, session.DistanceTravelled);
            Assert.DoesNotContain(session.PlayerVehicle, session.Vehicles);
            Assert.Equal((1L, 1L, 1L), (Profile.Stats.Get(StatType.TimesDied), Profile.Stats.Get(StatType.GamesPlayed), Profile.Stats.Get(StatType.ObstaclesDestroyed)));
            Assert.Equal(session.TotalScore, Profile.Stats.Get(StatType.HighScore));
            Assert.Equal(Profile.Resources.MaxKeys - 1, Profile.Resources.Get(ResourceType.SoftCurrency2));
            Assert.Equal(new[] { "Invalid>Initialising", "Initialising>Starting", "Starting>Playing", "Playing>Finished" }, states);
        }

        [Fact]
        public void AContinuePaysItsCostAndPutsThePlayerBackOnTheRoad()
        {
            Profile.Resources.Set(ResourceType.PremiumCurrency, 60, RewardTerminal.Cheat);
            StartRace();
            var crashed = session.PlayerVehicle;
            Crash();
            Assert.True(EngineLoop.RunUntil(() => session.State == GameSessionModel.GameState.Continue, 120));

            session.ContinueRace(OpTypes.Real);
            EngineLoop.RunFrames(30);

            Assert.Equal(GameSessionModel.GameState.Playing, session.State);
            Assert.NotSame(crashed, session.PlayerVehicle);
            Assert.True(session.PlayerVehicle.Health.IsAlive && session.PlayerVehicle.IsActive);
            Assert.Equal((10, 1, 1L), (Profile.Resources.Get(ResourceType.PremiumCurrency), session.ContinueCount, Profile.Stats.Get(StatType.Continues)));
        }

        [Fact]
        public void APlayersShotHitsACarOnTheRoadAndDestroysIt()
        {
            var gun = new WeaponTemplate { id = "gun", type = WeaponType.Projectile, rateOfFire = 4, numShots = 1, baseDamage = 5, projectile = new ProjectileTemplate { id = "bullet", speed = 1500, allowedHits = 1 } };
            car.weaponSystem = new ConfigWeaponSystem { weaponHardpoints = new[] { new WeaponHardpointItem { launchType = LaunchType.Fixed, weaponProgression = new WeaponProgressionTemplate { id = "guns", weaponLevels = new[] { new WeaponProgressionItem { weapon = gun } } } } } };
            StartRace();
            var van = session.CreateVehicleModel(new VehicleTemplate { id = "van", health = 5, healthType = HealthType.Fixed, worldSize = 100 }, null, Teams.Enemy, new BaseVehicleController(), false, false, null);
            van.Runner.Distance = 800;

            Assert.True(EngineLoop.RunUntil(() => session.Projectiles.Count > 0, 30));
            var bullet = session.Projectiles[0];
            Assert.True(bullet.Runner.Distance > session.PlayerVehicle.Runner.Distance);
            // What the bullet's view reports when its collider meets the van's.
            bullet.Controller.CollisionEventFromView(van, new Vector3(0, 800, 0));
            EngineLoop.RunFrames(2);

            Assert.False(van.Health.IsAlive);
            Assert.DoesNotContain(van, session.Vehicles);
            Assert.DoesNotContain(bullet, session.Projectiles);
            Assert.Equal((1L, 1L), (Profile.Stats.Get(StatType.VehiclesDestroyed), Profile.Stats.Get(StatType.ShotsHit)));
        }

        PickupModel Collect(PickupProgressionItem level)
        {
            var pickup = session.CreatePickupModel(new PickupTemplate { id = "pickup", pickupLevels = new[] { level } });
            // The pickup's view reports the car touching it, twice over two colliders.
            pickup.Controller.CollisionEventFromView(session.PlayerVehicle, Vector3.zero);
            pickup.Controller.CollisionEventFromView(session.PlayerVehicle, Vector3.zero);
            EngineLoop.Step();
            return pickup;
        }

        PickupModel CollectCoins(int amount)
        {
            var magnet = new BuffTemplate { id = "magnet", magnet = true, lifeTimeType = BuffLifetimeType.Timed, duration = 5 };
            return Collect(new PickupProgressionItem { resource = new Resource { type = ResourceType.SoftCurrency1, amount = amount }, buff = magnet });
        }

        // Shots are reported against vehicles only (BulletView, ProjectileController); what clears an obstacle off the
        // road is ramming it (the crash above) or a screen wipe: a pickup's buff that, when it ends, kills what is on screen.
        [Fact]
        public void AScreenWipeEndingDestroysTheObstacleOnScreen()
        {
            StartRace();
            var cones = session.CreateObstacleModel(new ObstacleTemplate { id = "cones", health = 1, healthType = HealthType.Fixed }, 0, 800, false, 0);
            Collect(new PickupProgressionItem { buff = new BuffTemplate { id = "wipe", screenWipe = true, lifeTimeType = BuffLifetimeType.Timed, duration = 0.5f } });
            EngineLoop.RunFrames(5);
            Assert.Contains(cones, session.Obstacles);

            EngineLoop.RunFrames(20);

            Assert.False(cones.Health.IsAlive);
            Assert.DoesNotContain(cones, session.Obstacles);
            Assert.Equal(1, Profile.Stats.Get(StatType.ObstaclesDestroyed));
        }

        [Fact]
        public void APickupCollectedGivesTheRaceItsResourceAndItsBuffOnce()
        {
            StartRace();
            var pickup = CollectCoins(10);

            Assert.Equal(10, session.SessionResources.Get(ResourceType.SoftCurrency1));
            Assert.True(session.PlayerVehicle.Buffs.Magnet);
            Assert.DoesNotContain(pickup, session.Pickups);
            Assert.Equal(1, Profile.Stats.Get(StatType.PickupsCollected));
        }

        [Fact]
        public void WhatTheRaceCollectedIsAddedToTheProfileWhenTheRaceEndsAndTheMenuIsBack()
        {
            int before = Profile.Resources.Get(ResourceType.SoftCurrency1);
            StartRace();
            CollectCoins(10);
            Finish();
            Assert.Equal(before, Profile.Resources.Get(ResourceType.SoftCurrency1));
            Assert.Equal(1, Profile.Stats.Get(StatType.PickupsCollected, StatScopeType.Race));

            // FinishedHUD's way out of the race.
            session.SetState(GameSessionModel.GameState.Terminated);

            Assert.Equal(before + 10, Profile.Resources.Get(ResourceType.SoftCurrency1));
            Assert.Equal(0, Profile.Stats.Get(StatType.PickupsCollected, StatScopeType.Race));
            Assert.True(game.Step(() => Program.ReachedMainMenu(), 300));
            Assert.False(game.App.IsGameActive);
        }

        [Fact]
        public void ARivalTheScorePassesIsRecordedOnceWithItsXP()
        {
            var config = GameConfigHandler.Instance.Data;
            config.PlayerLevelDatabase = new[] { new PlayerLevelTemplate { Level = 1, XpRequired = 0 }, new PlayerLevelTemplate { Level = 2, XpRequired = 200 } };
            config.GlobalConfig.BalanceConstants.XPBalanceTable = new[] { new XPBalanceTableItem { levelDifferential = 0, xpModifier = 0.25f } };
            // Another player of the same league with a best of 50.
            var rival = new OtherPlayer(game);
            rival.Run(new UpdateLeagueRoomCommand(new LeagueRoomModel(), "league-1",
                new UserProfileTO { Name = "Rival", Stats = new[] { new StatEntryTO { Stat = StatType.HighScore, Amount = 50 } } }));

            StartRace();
            Assert.Empty(session.RivalsBeaten);
            EngineLoop.RunFrames(10);

            var beaten = Assert.Single(session.RivalsBeaten);
            Assert.Equal(rival.Clide, beaten.EntryModel.Clide);
            Assert.True(session.TotalScore >= 50);
            Assert.Equal((50, 50), (beaten.XP, session.SessionResources.Get(ResourceType.Xp)));
        }
    }
}
