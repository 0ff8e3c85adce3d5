using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using Pangolin.Server;
using Pangolin.Start;
using UnityEngine;

namespace Pangolin.Tests.Support
{
    // The game as the start program boots it: the first scene, the frame loop and the server stand-in, App.Start's
    // steps on the game's own classes, to the main menu with a named profile logged in. Disposing it puts back the
    // statics the boot leaves beside the engine's objects (App's instance, the loaded configs, the log's outlets, the
    // deep-link handler and the analytics session), so the next test starts from a new device.
    public sealed class BootedGame : IDisposable
    {
        /// <summary>
        /// Data path in force before the boot; Dispose puts it back.
        /// </summary>
        readonly string dataPath = Environment.GetEnvironmentVariable(Application.DataPathVariable);
        public readonly List<string> Log = new List<string>();
        public readonly Program.Started Started;
        /// <summary>The server stand-in the game logs in on.</summary>
        public readonly GameServer Server;

        /// <summary>Boots the game on a new data folder; beforeBoot runs once the scene is set up and before its first frame.</summary>
        public BootedGame(string name, string answers = "y\nRacer\n", Action<BootedGame> beforeBoot = null) : this(name, null, true, answers, beforeBoot) { }

        /// <summary>
        /// Boots on the given server stand-in (one the test keeps across boots), on a new device or, when newDevice is
        /// false, on the device (data folder) an earlier boot of that name left: a restart.
        /// </summary>
        public BootedGame(string name, GameServer server, bool newDevice = true, string answers = "y\nRacer\n", Action<BootedGame> beforeBoot = null)
        {
            // Each name gets its own temp folder. Deleting it gives a new device; keeping it makes
            // a restart on the same data.
            string path = Path.Combine(Path.GetTempPath(), "pangolin-" + name + "-tests");
            if (newDevice && Directory.Exists(path))
                Directory.Delete(path, true);
            if (server != null)
                Environment.SetEnvironmentVariable(GameServer.ServerVariable, "127.0.0.1:" + server.Port);
            Environment.SetEnvironmentVariable(Application.DataPathVariable, path);
            // The statics are reset before Program.Setup, so nothing left by an earlier test
            // reaches this boot.
            EngineLoop.Reset();
            GameConfigHandler.Instance = null;
            LangConfigHandler.Instance = null;
            PlayerPrefKeys.RefreshCaches();
            AppsFlyerUtils.DeepLinkAttributionReferences.Clear(); // a new device has no deep link waiting
            // Subscribed before Setup so the boot's own log lines are captured.
            Application.logMessageReceived += Heard;
            Started = Program.Setup(new StringReader(answers));
            Server = server ?? Started.Server;
            // Runs after Setup and before the first frame is stepped.
            if (beforeBoot != null)
                beforeBoot(this);
            // Up to 1500 frames to reach the main menu.
            Step(() => Program.ReachedMainMenu(), 1500);
        }

        public App App { get { return App.Instance; } }

        /// <summary>Steps the frame loop until the condition holds (false if it never did within the frames).</summary>
        public bool Step(Func<bool> until, int maxFrames)
        {
            // The condition is checked before each frame, so a condition that already holds steps
            // no frames.
            for (int frame = 0; frame < maxFrames && !until(); frame++)
            {
                EngineLoop.Step();
                Thread.Sleep(2); // the server stand-in answers on its own threads
            }
            // Checked once more after the last frame, so a condition met by the final frame still
            // counts.
            return until();
        }

        /// <summary>How many lines of the log hold all the texts (the network's threads log too: read it through this).</summary>
        public int Logged(params string[] texts)
        {
            // Locked because Heard is also called from the network's threads.
            lock (Log)
                return Log.FindAll(line => Array.TrueForAll(texts, line.Contains)).Count;
        }

        void Heard(string message, string stackTrace, LogType type) { lock (Log) Log.Add(message); }

        public void Dispose()
        {
            // Unsubscribed first so no later line lands in this Log.
            Application.logMessageReceived -= Heard;
            // The engine's objects first: the network closes its connection before the server stand-in stops, so that no
            // thread of it logs while the log's outlets are put back.
            EngineLoop.Reset();
            Started.Dispose();
            // App's private static instance is cleared through reflection, so App.Instance is
            // empty before the next boot.
            typeof(App).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            GameConfigHandler.Instance = null;
            LangConfigHandler.Instance = null;
            // The log's outlets go back to Unity's logger alone.
            Logger.Init(new Loggable[] { new LoggerToUnity() });
            AppsFlyerUtils.OnDeepLinkAttributionRecieved = null;
            Analytics.EndSession();
            Analytics.ApplicationAnalytics = new BaseApplicationAnalytics();
            Environment.SetEnvironmentVariable(Application.DataPathVariable, dataPath);
            // Only a server passed in set the variable; cleared so the next boot falls back to its
            // own server.
            if (Server != Started.Server)
                Environment.SetEnvironmentVariable(GameServer.ServerVariable, null);
        }
    }
}
