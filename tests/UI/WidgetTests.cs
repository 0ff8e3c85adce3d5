/*
 * Each test boots a named game, drives it with server commands, profile edits and frame steps,
 * then reads widget child texts and active flags. It also checks the requests the server received.
 * Helpers build the shared pieces: rivals, the opened league view and a CMS config whose event is
 * running.
 */
using System.Linq;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using Pangolin.Tests.Support;
using UnityEngine;
using UnityEngine.UI;
using valvivex;
using Xunit;

namespace Pangolin.Tests.UI
{
    // The widgets the start program's main menu and league view carry, on the booted game: what they show and what their
    // taps do (a tap is the handler the button calls). Any exception the game logs fails a test.
    public class WidgetTests
    {
        /// <summary>
        /// The cast throws if another dialog is on top, so this only works while the main menu is
        /// current.
        /// </summary>
        static MainMenu Menu(BootedGame game) { return (MainMenu)game.App.RootUI.Dialogs.CurrentDialog; }

        /// <summary>
        /// Looks up a child by path and reads its Text; a missing child gives a null reference, not
        /// a clear failure.
        /// </summary>
        static string Shown(Component widget, string part) { return widget.transform.Find(part).GetComponent<Text>().text; }

        /// <summary>
        /// Matches any log line holding "Exception: ", wherever it appears.
        /// </summary>
        static void NoExceptions(BootedGame game) { Assert.DoesNotContain(game.Log, line => line.Contains("Exception: ")); }

        // Other players in the player's league room (and on the global leaderboard), each with a best of 100 times its number.
        static void Rivals(BootedGame game, int count)
        {
            // Rival i gets a high score of 100 * i, so Rival 14 has 1400. Each rival joins
            // "league-1" through its own OtherPlayer.
            for (int i = 1; i <= count; i++)
                new OtherPlayer(game).Run(new UpdateLeagueRoomCommand(new LeagueRoomModel(), "league-1",
                    new UserProfileTO { Name = "Rival " + i, Stats = new[] { new StatEntryTO { Stat = StatType.HighScore, Amount = 100 * i } } }));
        }

        static BaseDialog LeagueView(BootedGame game)
        {
            // Presses the menu's league-room info button; the dialog it opens is taken as the
            // view.
            Menu(game).OnLeagueRoomInfoButtonPressed();
            var view = (BaseDialog)game.App.RootUI.Dialogs.CurrentDialog;
            // The condition is never true, so this always runs the full 60 frames to let the view
            // fill in.
            game.Step(() => false, 60);
            return view;
        }

        // The baked config as the CMS serves a newer one: its live event on, from a minute ago for a week.
        static byte[] EventScheduledNow()
        {
            // Starts from the config baked into Resources, so only the fields set below differ.
            var config = ProtoInput.FromBytes<GameConfig>(((TextAsset)Resources.Load("config/GameConfig")).bytes, new ValvivexRoot());
            // Matches the version key "2" that the CMS is given in the event-panel test.
            config.version = "2";
            EventTemplate liveEvent = config.EventDatabase[0];
            long now = DateUtils.DateTimeToUnixMs(System.DateTime.UtcNow);
            liveEvent.Enabled = true;
            // Shown and started 60 * 1000 ms, one minute, before now.
            liveEvent.ShowDateMsecs = liveEvent.StartDateMsecs = now - 60 * 1000;
            // 7 * 24 * 3600 * 1000 = 604,800,000 ms, a week ahead, for both end and hide.
            liveEvent.EndDateMsecs = liveEvent.HideDateMsecs = now + 7 * 24 * 3600 * 1000L;
            return config.ToBytes();
        }

        [Fact]
        public void TheLiveEventsMissionIsClaimedFromTheMenusEventPanel()
        {
            // The newer config is put on the CMS before boot, so the game starts on the baked
            // config and must fetch this one.
            using (var game = new BootedGame("event-panel", beforeBoot: booting => booting.Started.Server.Cms.Put("GameConfig", "2", EventScheduledNow())))
            {
                // Still on the baked config at boot, the event panel shows its inactive root.
                Assert.True(Menu(game).transform.Find("EventInactiveRoot").gameObject.activeSelf);
                Assert.True(game.Step(() => game.App.PendingConfigLoaders.Count > 0, 300));
                // The next visit to the menu applies the CMS's config: the event starts, its first mission on the server.
                game.App.GotoMainMenu();
                // Waits for both the server's StartEventMission request and the return to the main
                // menu.
                Assert.True(game.Step(() => game.Started.Server.Received.Contains("gameservice StartEventMission") && Pangolin.Start.Program.ReachedMainMenu(), 300));
                var running = Menu(game).transform.Find("EventActiveRoot");
                Assert.True(running.gameObject.activeSelf);
                Assert.Equal("Live event", Shown(running, "Title"));
                game.App.Profile.Stats.Add(StatType.GamesPlayed, 1); // a race played

                // Taps the event panel's call-to-action button.
                Menu(game).GetComponent<EventsDisplayWidget>().OnCTAButtonClicked();

                Assert.True(game.Step(() => game.Started.Server.Received.Contains("gameservice CompleteEventMission"), 300));
                // Single fails unless exactly one log entry is for "event-1", and its completed
                // missions must be only "event-race".
                Assert.Equal(new[] { "event-race" }, game.App.Profile.Events.EventLog.Single(e => e.ActiveEvent == "event-1").CompletedMissions);
                // The reward is awaited until the soft currency balance is exactly 100.
                Assert.True(game.Step(() => game.App.Profile.Resources.Get(ResourceType.SoftCurrency1) == 100, 300));
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheMenuShowsTheLeaguesBossToBeat()
        {
            using (var game = new BootedGame("league-info"))
            {
                // Single fails unless the menu carries exactly one leaderboard entry, the boss.
                var boss = Menu(game).GetComponentsInChildren<LeaderboardElement>().Single();

                // The tuple compares name and score text in one assert.
                Assert.Equal(("The Boss", "500"), (Shown(boss, "Name"), Shown(boss, "Score")));
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheMenusGarageRoosterShowsOnceThePlayerCanAffordAnUpgrade()
        {
            using (var game = new BootedGame("roosters"))
            {
                var garage = Menu(game).transform.Find("garageRooster/RoosterObject").gameObject;
                Assert.False(garage.activeSelf);

                // After adding 100 soft currency and marking the profile dirty, the test waits up
                // to 120 steps for the rooster to appear.
                game.App.Profile.Resources.Add(new Resource { type = ResourceType.SoftCurrency1, amount = 100 }, false, false, false, RewardTerminal.RaceResources);
                game.App.Profile.MarkDirty();

                Assert.True(game.Step(() => garage.activeSelf, 120));
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheLeagueViewShowsTheLeagueRoomsFifteenPlayers()
        {
            using (var game = new BootedGame("league-room"))
            {
                // Fourteen rivals plus the player make the fifteen entries expected.
                Rivals(game, 14);

                var room = LeagueView(game).transform.Find("LeaderboardContent").GetComponentsInChildren<LeaderboardElement>();

                // Highest score first: Rival 14 down to Rival 1, then the player "Racer", with no
                // score, last, ranked 1 to 15.
                Assert.Equal(Enumerable.Range(1, 14).Reverse().Select(i => "Rival " + i).Append("Racer"), room.Select(entry => Shown(entry, "Name")));
                Assert.Equal(Enumerable.Range(1, 15).Select(rank => rank.ToString()), room.Select(entry => Shown(entry, "Rank")));
                NoExceptions(game);
            }
        }

        [Fact]
        public void TheLeagueViewFetchesAndShowsTheGlobalLeaderboard()
        {
            using (var game = new BootedGame("global-board"))
            {
                Rivals(game, 2);

                // Unlike the room's "LeaderboardContent", this path begins with a lowercase l.
                var board = LeagueView(game).transform.Find("leaderboardContent").GetComponentsInChildren<LeaderboardElement>();

                Assert.Contains("gameservice GetLeaderboard", game.Started.Server.Received);
                // Scores 200, 100 and 0 give ranks 1, 2 and 3.
                Assert.Equal(new[] { ("Rival 2", "1", "200"), ("Rival 1", "2", "100"), ("Racer", "3", "0") }, board.Select(entry => (Shown(entry, "Name"), Shown(entry, "Rank"), Shown(entry, "Score"))));
                NoExceptions(game);
            }
        }
    }
}
