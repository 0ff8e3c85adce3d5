/*
 * Tests the JBConsole debug console. The constructor routes Logger output into the console, and
 * Dispose restores the Unity logger and hides channels again. One test checks that the Show
 * Channels toggle changes how lines read and that the choice is kept. Another walks the booted
 * game's menus and runs an entry from each group, from a bug report to spawning transformations in
 * a race. The last checks that a bug report takes the newest log lines that fit a size limit,
 * written oldest first.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using DebugConsole;
using pelvotro.pangolin.config;
using Pangolin.Start;
using pelvotro.pangolin.DebugConsoleMenus;
using Pangolin.Tests.Support;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.DebugConsole
{
    public class ConsoleTests : IDisposable
    {
        public ConsoleTests()
        {
            Environment.SetEnvironmentVariable(Application.DataPathVariable, Path.Combine(Path.GetTempPath(), "pangolin-console-tests"));
            EngineLoop.Reset();
            // Lines must go to the console so GetLines can read them.
            Logger.Init(new Loggable[] { new JBConsoleLogger() });
        }

        public void Dispose()
        {
            Logger.Init(new Loggable[] { new LoggerToUnity() });
            JBConsole.ShowChannel = false;
        }

        [Fact]
        public void TheConsoleMenusToggleShowsChannelsAndIsKept()
        {
            // Deleted so the toggle starts off, whatever an earlier run saved.
            PlayerPrefs.DeleteKey("JBCONSOLE_SHOW_CHANNELS");
            IDebugMenu menu = new MenuConsole();
            menu.RegisterProd(new DebugConsoleMenu());
            Logger.InfoCh(DebugConsoleMenu.LogCh, 3, "queued network requests:");
            var console = JBConsole.instance;
            console.Select("console");
            Assert.Equal(new[] { "Show Channels [off]" }, console.GetMenuEntries());
            // With channels off, a line shows only its number and text.
            Assert.Equal("3 queued network requests:", console.GetLines().Last());

            console.Select("console/Show Channels");

            Assert.Equal(new[] { "Show Channels [on]" }, console.GetMenuEntries());
            // With channels on, the same line gains its channel in brackets.
            Assert.Equal("[DebugConsole] 3 queued network requests:", console.GetLines().Last());
            // The static flag is cleared and the engine reset. Registering the menu again must
            // still turn it on, so the choice has to be stored outside that field.
            JBConsole.ShowChannel = false;
            EngineLoop.Reset();
            menu.RegisterProd(new DebugConsoleMenu());
            Assert.True(JBConsole.ShowChannel);
        }

        [Fact]
        public void TheBootedGamesConsoleListsTheMenusAndItsEntriesDoTheirWork()
        {
            using (var game = new BootedGame("console"))
            {
                var console = JBConsole.instance;
                console.Visible = true;
                console.Select("");
                // Top-level groups are listed in this order; entries ending in "/" are sub-menus.
                Assert.Equal(new[] { "console/", "switches/", "loc/", "bugreport/", "dev/", "test/" }, console.GetMenuEntries());
                console.Select("test");
                Assert.Equal(new[] { "precaching/", "bodies/", "buffs/", "chests/", "event/", "holiday/", "jobs/", "music/", "race/" }, console.GetMenuEntries());

                // diagnostics: a bug report of the log and the profile
                console.Select("bugreport/Send Bug Report");
                Assert.True(game.Step(() => game.Logged("Bug report prepared in") > 0, 10));
                // Sending a bug report is expected to hide the console.
                Assert.False(console.Visible);
                // Substring(23) drops the 23-character prefix "Bug report prepared in ", leaving
                // the folder path.
                string folder = console.GetLines().Last(l => l.StartsWith("Bug report prepared in ")).Substring(23);
                Assert.Contains("\"Racer\"", File.ReadAllText(Path.Combine(folder, "Profile.txt")));

                // switches and settings: a setting toggles, a precaching mode is chosen, the language is the one shown on
                console.Select("switches/pangolin.AppsFlyerEnabled");
                // Selecting a switch flips it; this one is expected to start on.
                Assert.False(DeviceSettings.AppsFlyerEnabled);
                console.Select("test/precaching/Off");
                Assert.Equal(PlayerPrefKeys.PrecachingTypes.Off, PlayerPrefKeys.PrecachingValue);
                console.Select("test/precaching");
                Assert.Contains("Off [on]", console.GetMenuEntries());
                console.Select("loc");
                Assert.Equal(new[] { "en [on]", "fr [off]" }, console.GetMenuEntries());
                // The finally block puts English back even if the French check fails, so later
                // steps and tests read English text.
                try
                {
                    console.Select("loc/fr");
                    Assert.Equal(("fr", "Pas assez de pièces"), (DeviceSettings.Language, Lang.Tran("insufficent-funds-title-softcurrency1")));
                }
                finally
                {
                    console.Select("loc/en");
                }
                Assert.Equal("en", DeviceSettings.Language);

                // economy, progression, live-ops, sound: a chest awarded, a mission completed, an event set up, the music's speed
                var profile = game.App.Profile;
                console.Select("test/chests");
                // The first chests entry is a sub-menu name ending in "/", so appending "coins"
                // selects its coins entry.
                console.Select("test/chests/" + console.GetMenuEntries()[0] + "coins");
                // The coins arrive over later frames, so the test waits up to 60.
                Assert.True(game.Step(() => profile.Resources.Get(ResourceType.SoftCurrency1) > 0, 60));
                console.Select("test/jobs/Complete mission 1");
                Assert.True(profile.Missions.ActiveMissions[0].Entry.Complete);
                console.Select("test/event/Latest/event-1");
                // Waits until the event is active and the main menu has been reached.
                Assert.True(game.Step(() => profile.Events.ActiveEvent != null && Program.ReachedMainMenu(), 300));
                console.Select("test/music/Speed 2");
                Assert.Equal(2f, GameObject.Find("Audio/MUSIC").GetComponent<Fabric.GroupComponent>().Pitch);

                // in the race: each transformation comes onto the road in turn (one at a time, each for its ten seconds)
                ((MainMenu)game.App.RootUI.Dialogs.CurrentDialog).OnPlayButtonPressed();
                // Pressing play starts a race. The wait lasts until a GameRunner exists and its
                // session is Playing.
                Assert.True(game.Step(() => UnityEngine.Object.FindObjectOfType<GameRunner>() != null && UnityEngine.Object.FindObjectOfType<GameRunner>().GameSession.State == GameSessionModel.GameState.Playing, 300));
                var session = UnityEngine.Object.FindObjectOfType<GameRunner>().GameSession;
                foreach (var transformation in new[] { "talon", "vulcan", "tempest" })
                {
                    // Waits up to 600 frames for the previous transformation to leave the road.
                    Assert.True(game.Step(() => session.TransformationVehicle == null, 600));
                    console.Select("test/race/Spawn " + transformation);
                    Assert.Equal(transformation, session.TransformationVehicle.Template.id);
                    // Gives the vehicle's view 30 frames to appear for the spawned model.
                    game.Step(() => false, 30);
                    Assert.Contains(UnityEngine.Object.FindObjectsOfType<VehicleView>(), view => view.ModelValid && view.Model == session.TransformationVehicle);
                }
                // Any exception logged during the whole walk fails the test.
                Assert.DoesNotContain(game.Log, line => line.Contains("Exception: "));
            }
        }

        [Fact]
        public void ABugReportTakesTheLatestLinesThatFitOldestFirst()
        {
            // With a limit of 100, only the two newest lines are expected in the report, oldest
            // first. The error's number 8 follows its text in brackets.
            Logger.InfoCh("startup", "first");
            Logger.WarnCh("startup", "second");
            Logger.ErrorCh("network", 8, "third");

            var report = new StringBuilder();
            LogCollator.CollateLatestMessagesTo(report, 100);

            var lines = report.ToString().Split('\n');
            Assert.Equal(3, lines.Length);
            Assert.EndsWith("</b> - startup Warn second", lines[0]);
            Assert.EndsWith("</b> - network Error third (8)", lines[1]);
            // The last line ends with a newline, so Split leaves an empty string after it.
            Assert.Equal("", lines[2]);
        }
    }
}
