using System;
using System.IO;
using System.Reflection;
using pelvotro.cms.model;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Config
{
    // The baked GameConfig and LangConfig are the ones in Resources/config, copied beside the tests.
    public class ConfigTests
    {
        const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Static | BindingFlags.Instance;
        readonly App app;

        public ConfigTests()
        {
            EngineLoop.Reset();
            string dataPath = Path.Combine(Path.GetTempPath(), "pangolin-config-tests");
            if (Directory.Exists(dataPath))
                Directory.Delete(dataPath, true);
            Environment.SetEnvironmentVariable(Application.DataPathVariable, dataPath);
            GameConfigHandler.Instance = null;
            LangConfigHandler.Instance = null;

            // What App.Start has done by the time it loads the config: it is the instance, with its coroutine runner.
            typeof(App).GetField("_instance", Hidden).SetValue(null, null);
            app = new GameObject("App").AddComponent<App>();
            typeof(App).GetField("_instance", Hidden).SetValue(null, app);
            var runner = new GameObject("CoroutineRunner").AddComponent<PangolinCoroutineRunner>();
            typeof(App).GetProperty("CoroutineRunner").GetSetMethod(true).Invoke(app, new object[] { runner });
        }

        static void StartupLoadConfig()
        {
            typeof(App).GetMethod("StartupLoadConfig", Hidden).Invoke(null, null);
        }

        static byte[] Config(string version, string min, string max)
        {
            return new GameConfig { version = version, minimumClientVersion = min, maximumClientVersion = max }.ToBytes();
        }

        [Fact]
        public void ConfigLoadsFromTheBakedDataAndAnOlderIncompatibleCachedCopyIsThrownAway()
        {
            string cache = GameConfigHandler.Instance.GetCachePath();
            File.WriteAllBytes(cache, Config("old", "1.20", "1.39"));

            StartupLoadConfig();

            Assert.False(File.Exists(cache));
            Assert.Equal("1", GameConfigHandler.Instance.Data.version);
            Assert.Equal("1", LangConfigHandler.Instance.Data.version);
        }

        [Fact]
        public void ACompatibleCachedCopyComesBeforeTheBakedData()
        {
            File.WriteAllBytes(GameConfigHandler.Instance.GetCachePath(), Config("cached", AppConfig.APP_VERSION, "1.40"));

            StartupLoadConfig();

            Assert.Equal("cached", GameConfigHandler.Instance.Data.version);
        }

        [Fact]
        public void ATemplateIsFoundByItsId()
        {
            var config = GameConfigHandler.Instance;

            Assert.Equal(1f, config.GetVehicleById("vehicle-1").level);
            Assert.Equal("zone-1", config.Data.GetZoneDatabaseById("zone-1").id);
            Assert.Null(config.GetVehicleById("no-such-vehicle"));
        }

        [Fact]
        public void AConfigFromTheCmsIsAppliedAtTheNextMainMenuVisit()
        {
            var info = new CMSMetaInfo { type = "GameConfig", version = "2" };
            app.PendingConfigLoaders.Enqueue(new ConfigLoader(GameConfigHandler.Instance, info, Config("2", AppConfig.APP_VERSION, "1.40")));
            Assert.Equal("1", GameConfigHandler.Instance.Data.version);

            app.GotoMainMenu();

            Assert.Equal("2", GameConfigHandler.Instance.Data.version);
            Assert.Empty(app.PendingConfigLoaders);
            Assert.True(File.Exists(GameConfigHandler.Instance.GetCachePath()));
        }

        [Fact]
        public void ACmsConfigThisAppCannotRunIsNeitherSavedNorApplied()
        {
            var info = new CMSMetaInfo { type = "GameConfig", version = "3" };
            var loader = new ConfigLoader(GameConfigHandler.Instance, info, Config("3", "1.40", "1.41"));
            Assert.Equal("1", GameConfigHandler.Instance.Data.version);

            loader.Apply();

            Assert.Equal("1", GameConfigHandler.Instance.Data.version);
            Assert.False(File.Exists(GameConfigHandler.Instance.GetCachePath()));
        }
    }
}
