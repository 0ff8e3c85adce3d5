using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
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
        readonly string dataPath = Environment.GetEnvironmentVariable(Application.DataPathVariable);
        public readonly List<string> Log = new List<string>();
        public readonly Program.Started Started;

        public BootedGame(string name, string answers = "y\nRacer\n")
        {
            string path = Path.Combine(Path.GetTempPath(), "pangolin-" + name + "-tests");
            if (Directory.Exists(path))
                Directory.Delete(path, true);
            Environment.SetEnvironmentVariable(Application.DataPathVariable, path);
            EngineLoop.Reset();
            GameConfigHandler.Instance = null;
            LangConfigHandler.Instance = null;
            PlayerPrefKeys.RefreshCaches();
            AppsFlyerUtils.DeepLinkAttributionReferences.Clear(); // a new device has no deep link waiting
            Application.logMessageReceived += Heard;
            Started = Program.Setup(new StringReader(answers));
            Step(() => Program.ReachedMainMenu(), 1500);
        }

        public App App { get { return App.Instance; } }

        /// <summary>Steps the frame loop until the condition holds (false if it never did within the frames).</summary>
        public bool Step(Func<bool> until, int maxFrames)
        {
            for (int frame = 0; frame < maxFrames && !until(); frame++)
            {
                EngineLoop.Step();
                Thread.Sleep(2); // the server stand-in answers on its own threads
            }
            return until();
        }

        void Heard(string message, string stackTrace, LogType type) { Log.Add(message); }

        public void Dispose()
        {
            Application.logMessageReceived -= Heard;
            EngineLoop.Reset(); // first: the game's network closes its connection before the server stand-in stops (no late log on its threads)
            Started.Dispose();
            typeof(App).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            GameConfigHandler.Instance = null;
            LangConfigHandler.Instance = null;
            Logger.Init(new Loggable[] { new LoggerToUnity() });
            AppsFlyerUtils.OnDeepLinkAttributionRecieved = null;
            Analytics.EndSession();
            Analytics.ApplicationAnalytics = new BaseApplicationAnalytics();
            Environment.SetEnvironmentVariable(Application.DataPathVariable, dataPath);
        }
    }
}
