using System;
using System.Linq;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using Pangolin.Start;
using Pangolin.Tests.Support;
using UI.HUD.RaceBoost;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Pangolin.Tests.Race
{
    // A race as a player runs it: the Play button on the booted game's main menu, on the baked config and the project's
    // own prefab parts; the finger is the device's pointer, the HUDs' buttons are the handlers they call. Any exception
    // the game logs fails a test.
    public class RaceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test boots a game of its own.
        /// </summary>
        readonly BootedGame game = new BootedGame("race");
        readonly RaceDriver race;

        public RaceTests()
        {
            race = new RaceDriver(game);
            // Seeded after boot, so the seed governs the race's traffic.
            UnityEngine.Random.InitState(7); // the same traffic each run
        }

        public void Dispose()
        {
            // The game is disposed even when the log check fails. The check runs before disposal.
            using (game)
                Assert.DoesNotContain(game.Log, line => line.Contains("Exception: "));
        }

        PlayerProfile Profile { get { return game.App.Profile; } }
        GameSessionModel Session { get { return race.Session; } }

        void Play()
        {
            ((MainMenu)game.App.RootUI.Dialogs.CurrentDialog).OnPlayButtonPressed();
            // Session is checked for null before State, since it is null until a race exists.
            Assert.True(game.Step(() => UnityEngine.Object.FindObjectOfType<GameRunner>() != null && Session != null && Session.State == GameSessionModel.GameState.Playing, 300));
        }

        // The results, and back to the menu.
        void LeaveTheResults()
        {
            race.LeaveTheResults();
            // Both conditions are needed: the menu shown and no game still active.
            Assert.True(game.Step(() => Program.ReachedMainMenu() && !game.App.IsGameActive, 300));
        }

        [Fact]
        public void ARaceFromThePlayButtonDrivesShootsSteersAndEndsInACrashAndItsResultsBackAtTheMenu()
        {
            // A race costs one fuel key, taken when Play is pressed.
            int keys = Profile.Resources.Get(ResourceType.SoftCurrency2);
            Play();
            Assert.Equal(keys - 1, Profile.Resources.Get(ResourceType.SoftCurrency2));

            // Traffic comes with its views; the gun shoots it, what it drops is picked up, and the score passes a rival's (XP),
            // who then comes onto the road.
            Assert.True(race.Hunt(() => Profile.Stats.Get(StatType.VehiclesDestroyed) > 0 && Session.SessionResources.Get(ResourceType.SoftCurrency1) > 0
                && Session.SessionResources.Get(ResourceType.Xp) > 0 && UnityEngine.Object.FindObjectsOfType<RivalVehicleView>().Any(view => view.ModelValid), 1800), race.Why());
            var views = UnityEngine.Object.FindObjectsOfType<VehicleView>();
            // Every vehicle in the session has a live view showing it.
            Assert.All(Session.Vehicles, car => Assert.Contains(views, view => view.ModelValid && view.Model == car));
            // Steered into an obstacle's lane (they stand off the middle one).
            Assert.True(race.CrashIntoAnObstacle(), race.Why());
            // A nonzero position shows the car had moved before it crashed.
            Assert.NotEqual(0f, Session.PlayerVehicle.Runner.Position);

            // The continue the player's gems pay for is offered; its countdown runs out: the race ends.
            Assert.True(game.Step(() => RaceDriver.Hud<ContinueHUD>() != null, 120));
            Assert.True(game.Step(() => Session.State == GameSessionModel.GameState.Finished, 300));
            // Read at the results, so the profile's totals can be compared after leaving them.
            long score = Session.TotalScore;
            int coins = Session.SessionResources.Get(ResourceType.SoftCurrency1), xp = Session.SessionResources.Get(ResourceType.Xp);
            Assert.True(score > 0 && xp > 0);
            LeaveTheResults();

            // A new player's first race: one game, one death, and a high score equal to this
            // race's score.
            Assert.Equal((1L, 1L, score), (Profile.Stats.Get(StatType.GamesPlayed), Profile.Stats.Get(StatType.TimesDied), Profile.Stats.Get(StatType.HighScore)));
            // A new player starts with none of either, so the profile holds exactly what the race
            // gathered.
            Assert.Equal((coins, xp), (Profile.Resources.Get(ResourceType.SoftCurrency1), Profile.Resources.Get(ResourceType.Xp)));
            Assert.True(Profile.Missions.ActiveMissions[0].Entry.Complete); // the daily mission: play a race

            // Back at the menu after the first race, the onboarding's phase; tapped away, it starts the next race.
            Assert.True(game.Step(() => game.App.RootUI.Dialogs.CurrentDialog is TutorialPhaseDialog, 300));
            var phase = (TutorialPhaseDialog)game.App.RootUI.Dialogs.CurrentDialog;
            Assert.Equal("Nice driving!", phase.Title.text);
            // The dialog's transition is waited out before the tap.
            Assert.True(game.Step(() => !phase.IsTransitioning, 60));
            phase.OnClickBlocker();
            Assert.True(game.Step(() => UnityEngine.Object.FindObjectOfType<GameRunner>() != null && Session != null && Session.State == GameSessionModel.GameState.Playing, 300));
            Assert.Contains("onboarding-1", Profile.CompletedOnboardingFlows);
        }

        [Fact]
        public void AWreckedCarContinuesOnceForTheNewPlayersGemsAndNotWhenThePlayerCantPay()
        {
            Play();
            var wrecked = Session.PlayerVehicle;
            Assert.True(race.CrashIntoAnObstacle(), race.Why());
            Assert.True(game.Step(() => RaceDriver.Hud<ContinueHUD>() != null, 120));

            RaceDriver.Hud<ContinueHUD>().OnContinueClicked();
            // The continue spends the gems and puts a new player vehicle in place of the wrecked
            // one.
            Assert.True(game.Step(() => Session.State == GameSessionModel.GameState.Playing && Profile.Stats.Get(StatType.Continues) > 0, 60));
            Assert.NotSame(wrecked, Session.PlayerVehicle);
            // The new player's gems pay for exactly one continue, leaving 0.
            Assert.Equal((0, 1L), (Profile.Resources.Get(ResourceType.PremiumCurrency), Profile.Stats.Get(StatType.Continues)));

            // The next continue costs 50 again; with none left there is none.
            Assert.True(race.CrashIntoAnObstacle(), race.Why());
            // With 0 gems no continue is offered, so the race goes straight to Finished and
            // Continues stays 1.
            Assert.True(game.Step(() => Session.State == GameSessionModel.GameState.Finished, 120));
            Assert.Equal((0, 1L), (Profile.Resources.Get(ResourceType.PremiumCurrency), Profile.Stats.Get(StatType.Continues)));
        }

        [Fact]
        public void PassingTheLeagueBossesScoreBringsItOnAndBeatingItClearsTheStage()
        {
            Play();
            Assert.True(race.Hunt(() => Session.BossVehicle != null && Session.IsLeaguePromotionBoss, 4000), race.Why());
            // The league boss appears only once the score has reached its threshold.
            Assert.True(Session.TotalScore >= Session.LeagueRoom.BossScoreToBeat);
            Assert.True(race.Hunt(() => RaceDriver.Hud<StageClearedHUD>() != null, 1800), race.Why());

            Assert.True(game.Step(() => Session.State == GameSessionModel.GameState.Finished, 300));
            // Beating the boss ends the race with no death counted.
            Assert.Equal((1L, 0L), (Profile.Stats.Get(StatType.LeagueBossesKilled), Profile.Stats.Get(StatType.TimesDied)));
            LeaveTheResults();
        }

        // Buys a shop item with the coins races paid, on the screen a main menu button opens (the item's buy button), and
        // goes back to the menu.
        void Buy(Action<MainMenu> open, string item, int coins)
        {
            // The coins the item costs, added so the purchase can go through.
            Profile.Resources.Add(ResourceType.SoftCurrency1, coins);
            open((MainMenu)game.App.RootUI.Dialogs.CurrentDialog);
            // A condition that is never true just runs 30 frames, so the screen can open.
            game.Step(() => false, 30);
            var screen = (BaseDialog)game.App.RootUI.Dialogs.CurrentDialog;
            var shopItem = screen.GetComponentsInChildren<ShopItem>().Single(i => i.ShopItemTemplate.Id == item);
            shopItem.BuyButton.Button.OnPointerClick(new PointerEventData(EventSystem.current));
            // The purchase ends back on the same screen.
            Assert.True(game.Step(() => game.App.RootUI.Dialogs.CurrentDialog == screen, 300));
            screen.Close();
            Assert.True(game.Step(() => game.App.RootUI.Dialogs.CurrentDialog is MainMenu, 60));
        }

        [Fact]
        public void ADroneBoughtInTheDroneMenuJoinsTheRaceFromAPickupAndItsLaserWrecksACar()
        {
            Buy(menu => menu.OnDronesButtonPressed(), "drone-1", 300);
            Assert.NotNull(Profile.Garage.GetDrone("drone-1"));
            Play();

            Assert.True(race.Hunt(() => Session.Drones.Count > 0, 3600), race.Why());
            Assert.NotNull(UnityEngine.Object.FindObjectsOfType<DroneView>().FirstOrDefault(view => view.Model == Session.Drones[0]));
            // Its laser's beam stops at the first car ahead on its line and wrecks it.
            bool lasered = false;
            // Uses |= so that a later death from another source does not clear a laser kill.
            Action<VehicleModel> watch = car => car.Health.OnDeath.AddListener(source => lasered |= source.type == "laser");
            // Covers the cars already on the road and, through the next line, every car created
            // later.
            Session.Vehicles.ForEach(watch);
            Session.OnVehicleCreated.AddListener(watch);
            Assert.True(race.Hunt(() => lasered, 1800), race.Why());
        }

        [Fact]
        public void ARaceBoostBoughtInTheShopAndPickedOnThePaletteAtTheStartIsSpentAndArmsTheCar()
        {
            Buy(menu => menu.OnShopButtonPressed(), "extra-bullet-pack", 100);
            ((MainMenu)game.App.RootUI.Dialogs.CurrentDialog).OnPlayButtonPressed();
            // The race's start, once the loading screen is gone: the palette's boost, tapped.
            RaceBoostActionable boost = null;
            // The assignment inside the condition keeps the boost found. Waiting for Active means
            // the loading screen is gone.
            Assert.True(game.Step(() => (boost = UnityEngine.Object.FindObjectOfType<RaceBoostActionable>()) != null
                && game.App.RootUI.Transitions.State == UIManagerTransitions.TransitionState.Active, 300));
            boost.Tapped();
            Assert.True(Profile.RaceBoosts.IsSelected(GameConfigHandler.Instance.Data.RaceBoostTemplates[0]));
            // The boost is picked while the race is still starting.
            Assert.Equal(GameSessionModel.GameState.Starting, Session.State);

            Assert.True(game.Step(() => Session.State == GameSessionModel.GameState.Playing, 300));
            // The single pack bought is spent at the start and gives one extra shot.
            Assert.Equal(0, Profile.Resources.Get(ResourceType.BoostExtraBullet));
            Assert.Equal(1, Session.PlayerVehicle.Buffs.ExtraShots);
            Assert.False(Profile.RaceBoosts.IsSelected(GameConfigHandler.Instance.Data.RaceBoostTemplates[0])); // none left
        }

        [Fact]
        public void ARaceEndedBeforeAnyObstacleCameStillReportsItsEnd()
        {
            Play();
            // No obstacle has spawned yet, which is the case under test.
            Assert.Empty(Session.Obstacles);

            // What GameRunner reports as a race ends, here before the first cones (as when the league boss is beaten first):
            // the analytics queue takes it.
            PangolinAnalytics.TrackRaceEnd(Session);

            // Exactly one race.end message is queued, and its last-obstacle attribute is empty.
            Assert.Equal(1, game.Logged("Adding Message to Queue", "race.end", "\"attributes:race_last_obstacle\":\"\""));
        }

        [Fact]
        public void WithoutAFuelKeyThePlayButtonStartsNoRace()
        {
            // Zero fuel keys.
            Profile.Resources.Set(ResourceType.SoftCurrency2, 0, RewardTerminal.Cheat);
            ((MainMenu)game.App.RootUI.Dialogs.CurrentDialog).OnPlayButtonPressed();
            // Runs 60 frames regardless, giving a race the chance to start.
            game.Step(() => false, 60);

            Assert.Null(UnityEngine.Object.FindObjectOfType<GameRunner>());
            Assert.False(game.App.IsGameActive);
        }
    }
}
