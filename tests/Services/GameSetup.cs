using System;
using System.IO;
using System.Reflection;
using pelvotro.pangolin.config;
using pelvotro.servertime;
using pelvotro.sharedlang;
using UnityEngine;

namespace Pangolin.Tests.Services
{
    // What App.Start has set up by the time the player is in the menu: App is the instance (its own Start and Update
    // are not run), with its coroutine runner, the baked config and a fresh profile.
    static class GameSetup
    {
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;

        public static App App(string name)
        {
            EngineLoop.Reset();
            string dataPath = Path.Combine(Path.GetTempPath(), "pangolin-" + name + "-tests");
            if (Directory.Exists(dataPath))
                Directory.Delete(dataPath, true);
            Environment.SetEnvironmentVariable(Application.DataPathVariable, dataPath);
            GameConfigHandler.Instance = null;
            LangConfigHandler.Instance = null;
            ServerTime.Instance = new BasicServerTime();
            PlayerPrefKeys.RefreshCaches();

            typeof(App).GetField("_instance", Hidden).SetValue(null, null);
            var app = new GameObject("App").AddComponent<App>();
            app.enabled = false;
            typeof(App).GetField("_instance", Hidden).SetValue(null, app);
            Set(app, "CoroutineRunner", new GameObject("CoroutineRunner").AddComponent<PangolinCoroutineRunner>());
            app.ProfileUtil = new PlayerProfileUtil(app.Bus);
            app.ProfileUtil.LoadFromDisk();
            return app;
        }

        public static void Set(App app, string property, object value)
        {
            typeof(App).GetProperty(property).GetSetMethod(true).Invoke(app, new[] { value });
        }

        public static Action<T> Handler<T>(App app, string method)
        {
            return (Action<T>)Delegate.CreateDelegate(typeof(Action<T>), app, typeof(App).GetMethod(method, Hidden));
        }
    }
}
