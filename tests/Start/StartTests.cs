using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Pangolin.Start;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Start
{
    // The game as the start program boots it: the first scene, the frame loop and the server stand-in, App.Start's steps
    // on the game's own classes, to the main menu.
    public class StartTests : IDisposable
    {
        readonly string dataPath = Environment.GetEnvironmentVariable(Application.DataPathVariable);
        readonly List<string> log = new List<string>();

        public StartTests()
        {
            string path = Path.Combine(Path.GetTempPath(), "pangolin-start-tests");
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            Environment.SetEnvironmentVariable(Application.DataPathVariable, path);
            EngineLoop.Reset();
            GameConfigHandler.Instance = null;
            LangConfigHandler.Instance = null;
            PlayerPrefKeys.RefreshCaches();
            AppsFlyerUtils.DeepLinkAttributionReferences.Clear(); // a new device has no deep link waiting
            Application.logMessageReceived += Heard;
        }

        // What the boot leaves in statics beside the engine's objects: App's instance, the loaded configs, the log's outlets,
        // the deep-link handler and the analytics session.
        public void Dispose()
        {
            Application.logMessageReceived -= Heard;
            EngineLoop.Reset();
            typeof(App).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            GameConfigHandler.Instance = null;
            LangConfigHandler.Instance = null;
            Logger.Init(new Loggable[] { new LoggerToUnity() });
            AppsFlyerUtils.OnDeepLinkAttributionRecieved = null;
            Analytics.EndSession();
            Analytics.ApplicationAnalytics = new BaseApplicationAnalytics();
            Environment.SetEnvironmentVariable(Application.DataPathVariable, dataPath);
        }

        void Heard(string message, string stackTrace, LogType type) { log.Add(message); }

        [Fact]
        public void TheStartProgramBootsAppToTheMainMenuWithAProfileLoggedInOnTheServerStandIn()
        {
            using (var started = Program.Setup(new StringReader("y\nRacer\n")))
            {
                for (int frame = 0; frame < 1500 && !Program.ReachedMainMenu(); frame++)
                {
                    EngineLoop.Step();
                    Thread.Sleep(2); // the server stand-in answers on its own threads
                }

                Assert.True(Program.ReachedMainMenu());
                var profile = App.Instance.Profile;
                Assert.Equal("Racer", profile.Name);
                Assert.Contains(started.Server.Accounts, account => account.clide == profile.ServerClide);
                Assert.Contains(log, line => line.StartsWith("[startup] StartupTask finished"));
            }
        }
    }
}
