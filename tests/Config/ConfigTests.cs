/*
 * Tests how the game and language configs are chosen at boot and replaced later. Config and Lang
 * read the baked assets, change only the version and client-version range, and serialise them
 * again. BootWithCached writes such bytes to the cache path before boot, and BootWithCms puts them
 * on the test server's CMS. Each test then checks which version GameConfigHandler and
 * LangConfigHandler hold and whether the cache file exists. A config fetched after login waits in
 * App.PendingConfigLoaders until GotoMainMenu applies it.
 */
using System.IO;
using pelvotro.pangolin.config;
using Pangolin.Tests.Support;
using UnityEngine;
using valvivex;
using Xunit;

namespace Pangolin.Tests.Config
{
    // The baked GameConfig and LangConfig are the ones in Resources/config, copied beside the tests (version "1").
    public class ConfigTests
    {
        /// <summary>The baked GameConfig under another version and range of client versions.</summary>
        static byte[] Config(string version, string min = AppConfig.APP_VERSION, string max = "1.40")
        {
            // min defaults to the app's own version and max to 1.40, so a config built with the
            // defaults is one this app accepts. The compatible-cache test relies on that.
            var config = ProtoInput.FromBytes<GameConfig>(((TextAsset)Resources.Load("config/GameConfig")).bytes, new ValvivexRoot());
            config.version = version;
            config.minimumClientVersion = min;
            config.maximumClientVersion = max;
            // These bytes are exactly what the cache file or the CMS entry will hold.
            return config.ToBytes();
        }

        /// <summary>The baked LangConfig under another version and range of client versions.</summary>
        static byte[] Lang(string version, string min, string max)
        {
            var lang = ProtoInput.FromBytes<pelvotro.sharedlang.LangConfig>(((TextAsset)Resources.Load("config/LangConfig")).bytes, new ValvivexRoot());
            lang.version = version;
            lang.minimumClientVersion = min;
            lang.maximumClientVersion = max;
            return lang.ToBytes();
        }

        /// <summary>Boots a new device that has this config cached from an earlier run.</summary>
        static BootedGame BootWithCached(byte[] cached)
        {
            return new BootedGame("config", beforeBoot: game =>
            {
                // The folder may not exist yet on a new device, and File.WriteAllBytes throws when
                // the directory is missing.
                Directory.CreateDirectory(Application.persistentDataPath);
                // The write happens inside beforeBoot so the file is already on disk when boot
                // looks for a cached copy.
                File.WriteAllBytes(GameConfigHandler.Instance.GetCachePath(), cached);
            });
        }

        /// <summary>Boots a new device against a server whose CMS holds this GameConfig.</summary>
        static BootedGame BootWithCms(string version, byte[] config)
        {
            // The version given to Put names the CMS entry and is separate from the version field
            // inside the bytes. The tests give both the same value.
            return new BootedGame("config", beforeBoot: game => game.Started.Server.Cms.Put("GameConfig", version, config));
        }

        [Fact]
        public void ConfigLoadsFromTheBakedDataAndAnOlderIncompatibleCachedCopyIsThrownAway()
        {
            // The range 1.20 to 1.39 is expected to leave out this app's version. Boot therefore
            // falls back to the baked version "1", deletes the cached file and logs the rejected
            // version "old".
            using (var game = BootWithCached(Config("old", "1.20", "1.39")))
            {
                Assert.False(File.Exists(GameConfigHandler.Instance.GetCachePath()));
                Assert.Equal("1", GameConfigHandler.Instance.Data.version);
                Assert.Equal("1", LangConfigHandler.Instance.Data.version);
                Assert.Contains(game.Log, line => line.StartsWith("[config] Deleting cached gameconfig") && line.Contains("old"));
            }
        }

        [Fact]
        public void ACompatibleCachedCopyComesBeforeTheBakedData()
        {
            // With the default range the cached copy is accepted, and its version "cached"
            // replaces the baked "1".
            using (BootWithCached(Config("cached")))
                Assert.Equal("cached", GameConfigHandler.Instance.Data.version);
        }

        [Fact]
        public void ATemplateIsFoundByItsId()
        {
            using (new BootedGame("config"))
            {
                var config = GameConfigHandler.Instance;
                // A known id returns its template; an unknown id returns null rather than
                // throwing.
                Assert.Equal(1f, config.GetVehicleById("vehicle-1").level);
                Assert.Equal("zone-1", config.Data.GetZoneDatabaseById("zone-1").id);
                Assert.Null(config.GetVehicleById("no-such-vehicle"));
            }
        }

        [Fact]
        public void ANewerConfigFromTheCmsIsFetchedAtLoginAndAppliedAtTheNextMainMenuVisit()
        {
            using (var game = BootWithCms("2", Config("2")))
            {
                // The fetched version 2 is expected to be queued as a pending loader within 300
                // steps. It is not applied yet, so the live data still reads "1".
                Assert.True(game.Step(() => game.App.PendingConfigLoaders.Count > 0, 300));
                Assert.Equal("1", GameConfigHandler.Instance.Data.version);

                // GotoMainMenu is where queued loaders are applied. Afterwards the profile's
                // mission rank must point into the new data, which the Assert.Same below checks.
                game.App.GotoMainMenu();

                Assert.Equal("2", GameConfigHandler.Instance.Data.version);
                Assert.Same(GameConfigHandler.Instance.Data.MissionRankDatabase[0], game.App.Profile.Missions.MissionRank); // not the old config's
                Assert.Empty(game.App.PendingConfigLoaders);
                Assert.True(File.Exists(GameConfigHandler.Instance.GetCachePath()));
                // The main menu must still be reached after the swap.
                Assert.True(game.Step(() => Pangolin.Start.Program.ReachedMainMenu(), 300));
            }
        }

        [Fact]
        public void ACmsConfigThisAppCannotRunIsNeitherSavedNorApplied()
        {
            using (var game = new BootedGame("config", beforeBoot: booting =>
            {
                // The range 1.40 to 1.41 is expected to leave out this app's version. Both configs
                // are served, so two loaders must queue before the menu visit.
                booting.Started.Server.Cms.Put("GameConfig", "3", Config("3", "1.40", "1.41"));
                booting.Started.Server.Cms.Put("LangConfig", "3", Lang("3", "1.40", "1.41"));
            }))
            {
                Assert.True(game.Step(() => game.App.PendingConfigLoaders.Count > 1, 300));

                game.App.GotoMainMenu();

                // Both configs stay at the baked "1", and neither cache file is written.
                Assert.Equal("1", GameConfigHandler.Instance.Data.version);
                Assert.Equal("1", LangConfigHandler.Instance.Data.version);
                Assert.False(File.Exists(GameConfigHandler.Instance.GetCachePath()));
                Assert.False(File.Exists(LangConfigHandler.Instance.GetCachePath()));
            }
        }
    }
}
