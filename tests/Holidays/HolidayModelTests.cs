using System;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin.network;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.ui.holiday;
using Pangolin.Tests.Support;
using UnityEngine;
using UnityEngine.EventSystems;
using valvivex;
using Xunit;

namespace Pangolin.Tests.Holidays
{
    // The holidays, leaderboards, league room and live events of the booted game, on App's profile and network against the
    // server stand-in; the holiday and the event are added to the config the game runs on, dated from now.
    public class HolidayModelTests : IDisposable
    {
        readonly BootedGame game = new BootedGame("holidays");

        public void Dispose()
        {
            // The assertion runs inside the using, so the game is disposed whether or not it
            // passes. Any "Exception: " line logged during a test fails it.
            using (game)
                Assert.DoesNotContain(game.Log, line => line.Contains("Exception: "));
        }

        PlayerProfile Profile { get { return game.App.Profile; } }

        /// <summary>
        /// The stats a rival's profile carries: a high score and nothing else.
        /// </summary>
        static StatEntryTO[] Best(long score)
        {
            return new[] { new StatEntryTO { Stat = StatType.HighScore, Amount = score } };
        }

        // A holiday shown from the given time whose stages last a second or so, for a ticket of one fuel key (the holiday
        // menu's buttons show its price); the first three places win 250 coins.
        HolidayConfig Holiday(DateTime show)
        {
            var holiday = new HolidayConfig
            {
                id = "spring", showDate = show, flavour = new HolidayFlavour(),
                timings = new HolidayTimings
                {
                    visibleDuration = TimeSpan.FromSeconds(0.5), registrationOpenDuration = TimeSpan.FromSeconds(1.5), registrationDuration = TimeSpan.FromHours(1),
                    leaderboardDuration = TimeSpan.FromSeconds(1), leaderboardStabilization = TimeSpan.FromSeconds(0.5), resultsDuration = TimeSpan.FromHours(1),
                },
                mechanics = new HolidayMechanics
                {
                    groupSize = 10, playerVehicle_id = "vehicle-1", entryCost = new Resource { type = ResourceType.SoftCurrency2, amount = 1 },
                    rewardTiers = new[]
                    {
                        new HolidayRewardTier
                        {
                            rankTop = 1, rankBottom = 3,
                            rewards = new[] { new RewardTemplate { reward = new CurrencyReward { Currency = new Resource { type = ResourceType.SoftCurrency1, amount = 250 } } } },
                        },
                    },
                },
            };
            // The game's own config is changed in place and handed to the server's leaderboards as
            // well, so client and server time the holiday's stages from the same object.
            var config = GameConfigHandler.Instance.Data;
            config.holidays = new[] { holiday };
            config.SystemConfig.holidayLeaderboardTimeToLive = new[] { new EnvironmentDuration { value = TimeSpan.FromDays(7) } };
            game.Started.Server.Leaderboards.Config = config;
            return holiday;
        }

        [Fact]
        public void AHolidayMovesThroughItsStatesWithTheClockAndItsTierIsClaimedOnce()
        {
            var seen = new List<string>();
            // Each change is recorded as "old>new", so the whole sequence can be compared at the
            // end.
            Profile.EventBus.AddListener<HolidayStateChange>(change => seen.Add(change.oldState + ">" + change.newState));
            int claims = 0;
            Profile.EventBus.AddListener<HolidayRewardsClaimed>(claimed => claims++);
            // Shown two seconds from now, the holiday is still Inactive at first, so the first
            // change seen is Inactive>Visible.
            HolidayConfig holiday = Holiday(DateTime.UtcNow.AddSeconds(2));
            // The holiday clock found no holiday at boot and looks again 10 s later.
            EngineLoop.RunFrames(310);

            // The menu's holiday button; the holiday menu keeps the app in holiday mode while it is open.
            game.App.OpenHolidayMenu();
            Assert.True(game.Step(() => seen.Contains("Visible>Registration"), 3000));
            Assert.True(game.App.Holidays.InHolidayMode);
            // The holiday menu's register button.
            game.App.Holidays.StartHoliday();
            Assert.True(game.Step(() => Profile.Holidays.IsRegisteredFor(holiday), 500));
            // Read after registering: the entry costs SoftCurrency2, so from here only the reward
            // changes this count.
            int coins = Profile.Resources.Get(ResourceType.SoftCurrency1);

            // Once the results are in, the app asks for the final place and shows the reward dialog; the player claims.
            HolidayRewardDialog dialog = null;
            // The dialog is kept from inside the lambda, so it can be clicked and then watched.
            Assert.True(game.Step(() => (dialog = UnityEngine.Object.FindObjectOfType<HolidayRewardDialog>()) != null, 3000));
            dialog.transform.Find("claimButton").GetComponent<ButtonSymbol>().Button.onClick.Invoke();
            // Unity's == is true for a destroyed object, so this also waits for the dialog to
            // close itself after the claim.
            Assert.True(game.Step(() => claims == 1 && dialog == null, 500));

            Assert.Equal(new[]
            {
                "Inactive>Visible", "Visible>Registration", "Registration>RegisteredAwaitingStart",
                "RegisteredAwaitingStart>Running", "Running>CompleteProcessing", "CompleteProcessing>CompleteResults",
            }, seen);
            Assert.Equal(coins + 250, Profile.Resources.Get(ResourceType.SoftCurrency1));
            Assert.Contains(Profile.Holidays.LeaderboardModel.Entries, entry => entry.Clide == Profile.ServerClide);
            Assert.False(Profile.Holidays.HaveHolidayToClaim(DateTime.UtcNow));

            // The holiday menu asks again each time it opens: nothing is left to claim.
            game.App.Holidays.TryEnqueueClaimRewardTask();
            // Runs 30 frames whatever happens, giving the enqueued task time to run. The unchanged
            // claim count and coins then show that the second ask paid nothing.
            game.Step(() => false, 30);
            Assert.Equal((1, coins + 250), (claims, Profile.Resources.Get(ResourceType.SoftCurrency1)));
        }

        // The baked holiday's season brought on now (its dates, as a newer config would bring them): registration open an
        // hour, a group running an hour.
        HolidayConfig BakedHolidayNow()
        {
            var config = GameConfigHandler.Instance.Data;
            HolidayConfig holiday = config.holidays[0];
            // Shown a minute ago, registration is already open at the first look. Every timing not
            // set here keeps its default.
            holiday.showDate = DateTime.UtcNow.AddMinutes(-1);
            holiday.timings = new HolidayTimings { registrationDuration = TimeSpan.FromHours(1), leaderboardDuration = TimeSpan.FromHours(1), resultsDuration = TimeSpan.FromHours(1) };
            // The server must see the same dates, or it would time the group differently.
            game.Started.Server.Leaderboards.Config = config;
            return holiday;
        }

        static void Tap(Component screen, string button)
        {
            screen.transform.Find(button).GetComponent<ButtonSymbol>().Button.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        [Fact]
        public void TheHolidayMenuRegistersThePlayerOpensTheHolidayGarageAndShopAndItsRacesRankThePlayerOnTheHolidaysLeaderboard()
        {
            HolidayConfig holiday = BakedHolidayNow();
            EngineLoop.RunFrames(310); // the holiday clock looks again
            game.App.OpenHolidayMenu(); // the main menu's holiday button
            HolidayMenu menu = null;
            Assert.True(game.Step(() => (menu = UnityEngine.Object.FindObjectOfType<HolidayMenu>()) != null, 100));
            // Lets the menu settle before its parts are read.
            game.Step(() => false, 30);
            // activeSelf is the part's own flag only; a part under an inactive parent would still
            // count as shown.
            Func<string, bool> shown = part => menu.transform.Find(part).gameObject.activeSelf;
            Assert.True(shown("Registration") && !shown("Running") && shown("unregistered"));
            Assert.Equal(1, menu.transform.Find("tierRewardsContainer").childCount); // the holiday's one reward tier
            int keys = Profile.Resources.Get(ResourceType.SoftCurrency2);

            menu.GetComponent<HolidayButtons>().HandleRegister();
            Assert.True(game.Step(() => Profile.Holidays.IsRegisteredFor(holiday) && shown("Running"), 500));
            Assert.True(shown("registered") && !shown("Registration"));
            // Registering takes one key and leaves 3 of wyte. Each race then takes one of wyte: 3,
            // then 2, then 1 (the fuelLeft given to RaceTheHoliday).
            Assert.Equal((keys - 1, 3), (Profile.Resources.Get(ResourceType.SoftCurrency2), Profile.Resources.Get(ResourceType.wyte)));

            Func<Action, BaseDialog> open = tap => { tap(); game.Step(() => false, 30); var screen = (BaseDialog)game.App.RootUI.Dialogs.CurrentDialog; screen.Close(); game.Step(() => false, 30); return screen; };
            Assert.NotNull(Assert.IsType<HolidayGarageMenu>(open(() => Tap(menu, "garageButton"))).GetComponent<HolidayUpgradePanel>());
            Assert.IsType<ShopMenu>(open(() => Tap(menu, "holidayButton")));
            Assert.Same(menu, game.App.RootUI.Dialogs.CurrentDialog);

            // The race button: a holiday race, for one of its fuel, starts.
            long first = RaceTheHoliday(menu, 2);
            // A holiday race counts toward HolidayScore and holiday_games_played only; the
            // ordinary HighScore and GamesPlayed stay 0.
            Assert.Equal((first, 0L), (Profile.Stats.Get(StatType.HolidayScore), Profile.Stats.Get(StatType.HighScore)));
            Assert.Equal((1L, 0L), (Profile.Stats.Get(StatType.holiday_games_played), Profile.Stats.Get(StatType.GamesPlayed)));
            // Races cost wyte, not keys.
            Assert.Equal(keys - 1, Profile.Resources.Get(ResourceType.SoftCurrency2));
            Assert.False(Profile.Missions.ActiveMissions[0].Entry.Complete); // the daily race mission is for the league's races
            // The holiday's leaderboard ranks the player by it, and so does the server's group once the race's end sent the profile.
            Func<long> ranked = () => Profile.Holidays.LeaderboardModel.Entries.Where(e => e.Clide == Profile.ServerClide).Select(e => e.Score).FirstOrDefault();
            Assert.True(game.Step(() => ranked() == first, 600), "ranked at " + ranked());
            // A second client reads the group from the server, so this checks what the server
            // stored rather than the local model.
            var board = new OtherPlayer(game).Run(new GetHolidayLeaderboardCommand(Profile.Holidays.LeaderboardGroupId));
            Assert.Equal(first, board.Entries.Single(e => e.Clide == Profile.ServerClide).Score);

            // A second race, driven further, raises the holiday's best.
            menu = (HolidayMenu)game.App.RootUI.Dialogs.CurrentDialog;
            // With beat = first, the race drives on until its score passes the first race's.
            long second = RaceTheHoliday(menu, 1, first);
            Assert.True(second > first);
            Assert.Equal((second, 2L), (Profile.Stats.Get(StatType.HolidayScore), Profile.Stats.Get(StatType.holiday_games_played)));

            // Closed, the holiday screen leaves holiday mode: the races held it no longer.
            ((HolidayMenu)game.App.RootUI.Dialogs.CurrentDialog).Close();
            Assert.True(game.Step(() => !game.App.Holidays.InHolidayMode, 60));
        }

        // Races the holiday from its screen: shoots traffic and takes what it drops (planks here), drives on past the first
        // zone step (a holiday race keeps to its own road) and, past the score given, into an obstacle. No continue is offered
        // (the holiday allows none, though the player holds the gems for one); the results lead back to the holiday screen.
        long RaceTheHoliday(HolidayMenu menu, int fuelLeft, long beat = 0)
        {
            var race = new RaceDriver(game);
            // Taken before the race, to show at the end that coins did not change and that planks
            // rose by exactly what the session collected.
            int coins = Profile.Resources.Get(ResourceType.SoftCurrency1), planks = Profile.Resources.Get(ResourceType.planks);
            menu.GetComponent<HolidayButtons>().HandleRace();
            GameRunner runner = null;
            Assert.True(game.Step(() => (runner = UnityEngine.Object.FindObjectOfType<GameRunner>()) != null && runner.GameSession.State == GameSessionModel.GameState.Playing, 300));
            GameSessionModel session = runner.GameSession;
            // The fuel is taken by the time the session is Playing.
            Assert.Equal(fuelLeft, Profile.Resources.Get(ResourceType.wyte));
            var states = new List<GameSessionModel.GameState>();
            // Listens only from Playing on; a Continue state would have to come after that point.
            session.OnStateChanged.AddListener(states.Add);

            Assert.True(race.Hunt(() => session.SessionResources.Get(ResourceType.planks) > 0 && session.TotalScore > beat, 3600), race.Why());
            session.NextZoneTraveller += 1f; // the clock of the zone steps, brought on
            float travelled = session.DistanceTravelled;
            Assert.True(game.Step(() => session.DistanceTravelled > travelled + 1000, 300), race.Why());
            Assert.Same(session.Settings.HolidayConfig.mechanics.raceZone, session.ActiveZoneTemplate);
            Assert.True(race.CrashIntoAnObstacle(), race.Why());
            Assert.True(game.Step(() => session.State == GameSessionModel.GameState.Finished, 120));
            Assert.DoesNotContain(GameSessionModel.GameState.Continue, states);
            // The player could afford a continue, so its absence comes from the holiday and not
            // from the price.
            Assert.True(Profile.Resources.Get(ResourceType.PremiumCurrency) >= session.GetCurrentContinueCost().amount);
            // Read before leaving the results.
            int earned = session.SessionResources.Get(ResourceType.planks);
            race.LeaveTheResults();

            Assert.True(game.Step(() => game.App.RootUI.Dialogs.CurrentDialog is HolidayMenu && !game.App.IsGameActive, 600));
            Assert.Equal((coins, planks + earned), (Profile.Resources.Get(ResourceType.SoftCurrency1), Profile.Resources.Get(ResourceType.planks)));
            return session.TotalScore;
        }

        [Fact]
        public void TheGlobalLeaderboardIsFetchedRankedWithThePlayerInItAndAskedAgainForANewBest()
        {
            var rival = new OtherPlayer(game);
            rival.Run(new UpdateLeagueRoomCommand(new LeagueRoomModel(), "league-1", new UserProfileTO { Name = "Rival", Stats = Best(900) }));
            // A race's end: a best of 500, saved and sent.
            Profile.UpdateScoreStats(500);
            game.App.ProfileUtil.SaveAndSend();
            var positions = new List<int?>();
            // Expected to record [2, 1]. A 500 behind the rival's 900 is second; a 1000 ahead of
            // it is first.
            game.App.Bus.AddListener<GlobalLeaderboardMyPositionChanged>(changed => positions.Add(changed.position));

            // What the leaderboard widget fetches when it shows.
            GlobalLeaderboardModel board = game.App.GlobalLeaderboard;
            game.App.CoroutineRunner.StartProfiledCoroutine("GlobalLeaderboard", board.FetchRange(0, 10));
            Assert.True(game.Step(() => board.GetMyPosition().HasValue, 500));

            // Ranked highest score first.
            Assert.Equal(new[] { (rival.Clide, 900L), (Profile.ServerClide, 500L) }, board.GetRange(0, 10).Select(e => (e.Clide, e.Score)));
            // Index 1 is the player's entry, and it carries the player's name.
            Assert.Equal("Racer", board.GetRange(1, 1)[0].PlayerInfo.Name);

            Profile.UpdateScoreStats(1000);
            game.App.ProfileUtil.SaveAndSend();
            Assert.True(game.Step(() => board.GetMyPosition() == 1, 500));
            Assert.Equal(new int?[] { 2, 1 }, positions);
        }

        [Fact]
        public void ALeagueRoomEntryIsUpdatedAfterARace()
        {
            var rival = new OtherPlayer(game);
            rival.Run(new UpdateLeagueRoomCommand(new LeagueRoomModel(), "league-1", new UserProfileTO { Name = "Rival", Stats = Best(800) }));
            LeagueRoomModel room = game.App.Network.LeagueRoom;
            var told = new List<List<LeagueRoomEntryModel>>();
            room.RefreshLeagueRoomEntries.AddListener(told.Add);
            // The menu's league leaderboard asks for the room when it shows.
            game.App.Network.RefreshLeaderboardData();
            Assert.True(game.Step(() => told.Count == 1, 500));
            // The player is in the room with 0 until a race sends a best.
            Assert.Equal(new[] { (rival.Clide, 800L), (Profile.ServerClide, 0L) }, room.Entries.Select(e => (e.Clide, e.Score)));

            // A race ends with a best of 1000 (GameRunner's end stats, App.GameEnded's save and send); back at the menu the room is asked for again.
            Profile.UpdateScoreStats(1000);
            game.App.ProfileUtil.SaveAndSend();
            game.App.Network.RefreshLeaderboardData();
            // A second notification means the second refresh was answered.
            Assert.True(game.Step(() => told.Count == 2, 500));

            // The new best of 1000 puts the player above the rival's 800.
            Assert.Equal(new[] { (Profile.ServerClide, 1000L), (rival.Clide, 800L) }, room.Entries.Select(e => (e.Clide, e.Score)));
            Assert.Equal("Racer", room.Entries[0].PlayerInfo.Name);
        }

        [Fact]
        public void ALiveEventsMissionIsStartedAndCompletedOnTheServer()
        {
            var config = GameConfigHandler.Instance.Data;
            var mission = new MissionTemplate { id = "collect-1", MissionCategory = MissionCategoryType.Event, Stat = StatType.PickupsCollected, Amount = 1 };
            long now = DateTime.UtcNow.DateTimeToUnixMs();
            // Millisecond dates: shown and started a minute ago, ending in an hour, hidden in two.
            var live = new EventTemplate { id = "spring-event", Enabled = true, ShowDateMsecs = now - 60000, StartDateMsecs = now - 60000, EndDateMsecs = now + 3600000, HideDateMsecs = now + 7200000 };
            live.EventMissions = new[] { mission };
            live.VehicleSprite = "Events/spring-event"; // the menu's event panel shows the event's vehicle
            // The mission is added to the mission database as well as to the event.
            config.MissionDatabase = config.MissionDatabase.Concat(new[] { mission }).ToArray();
            config.EventDatabase = new[] { live };
            // Replaces the whole flag list, so live events is the only flag set.
            config.FeatureFlagDatabase = new[] { new FeatureFlag { id = "feature-live-events", enabled = true } };

            // What the app does on its way back to the menu: the event starts (the server allows it) with its first mission.
            Profile.Events.CheckEvents();
            Assert.True(game.Step(() => game.Started.Server.Received.Contains("gameservice StartEventMission"), 500));
            Assert.Equal(mission.id, Profile.Events.ActiveMission.Template.id);

            // A pickup collected in a race completes it; the player claims it on the missions menu.
            Profile.Stats.Add(StatType.PickupsCollected);
            Assert.True(Profile.Events.ActiveMission.Entry.Complete);
            Assert.Equal(PlayerMissions.ResolveMissionResult.Success, Profile.Missions.ResolveMission(Profile.Events.ActiveMission));
            Assert.True(game.Step(() => game.Started.Server.Received.Contains("gameservice CompleteEventMission"), 500));

            // Exactly one start and one completion reached the server, in that order.
            Assert.Equal(new[] { "gameservice StartEventMission", "gameservice CompleteEventMission" }, game.Started.Server.Received.Where(r => r.Contains("EventMission")));
            Assert.Equal(new[] { mission.id }, Profile.Events.EventLog.Single(e => e.ActiveEvent == live.id).CompletedMissions);
            Assert.Null(Profile.Events.ActiveMission);
        }
    }
}
