/*
 * Applies server config loaders that were queued elsewhere, and at startup drops cached game and
 * language configs that the running app does not accept. LoadPendingConfig drains the queue in
 * FIFO order and calls Apply on each loader. In the editor it discards them instead, unless
 * UseServerCMSInEditor is set, and in both cases the queue ends empty. StartupLoadConfig checks
 * the GameConfigHandler and LangConfigHandler singletons, logs the versions that will run, and
 * only then updates the culture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace pelvotro.pangolin
{
    public class AppConfigLoader : MonoBehaviour
    {
        /// <summary>
        /// Static switch that matters only in the editor: while false, queued server configs are
        /// logged and discarded there rather than applied.
        /// </summary>
        public static bool UseServerCMSInEditor = false;
        
        public readonly Queue<ConfigLoader> PendingConfigLoaders = new Queue<ConfigLoader>();

        public void LoadPendingConfig()
        {
            if (PendingConfigLoaders != null)
            {
                ConfigLoader configLoader;
                
                // Outside the editor the queue is always applied, whatever the flag says.
                if (!Application.isEditor || AppConfigLoader.UseServerCMSInEditor)
                {
                    Logger.InfoCh("config", "Applying ", PendingConfigLoaders.Count, " ConfigLoaders");
                    
                    while (PendingConfigLoaders.Count > 0)
                    {
                        configLoader = PendingConfigLoaders.Dequeue();
                        // Null entries are dequeued and skipped without a log line.
                        if (configLoader != null)
                        {
                            Logger.InfoCh("config", $" - Applying {configLoader.ServerInfo.type} version={configLoader.ServerInfo.version} variant={configLoader.ServerInfo.variant}");
                            
                            configLoader.Apply();
                        }
                    }
                }
                else
                {
                    Logger.InfoCh("config", "Ignoring ", PendingConfigLoaders.Count, " ConfigLoaders");
                }

                // In the editor branch this is what throws the loaders away; after the apply loop
                // the queue is already empty.
                PendingConfigLoaders.Clear();
            }
        }

        public static void StartupLoadConfig()
        {
            var gameConfigHandler = GameConfigHandler.Instance;
            // Only a cache file on disk is checked; the logged min and max client versions show
            // the range the data was rejected for.
            if (File.Exists(gameConfigHandler.GetCachePath()) && !global::pangolin.Utility.ConfigExtensions.IsConfigCompatibleWithApp(gameConfigHandler.Data))
            {
                Logger.InfoCh("config", "Deleting cached gameconfig version ", gameConfigHandler.Data.version, " it has client acceptable range min=", gameConfigHandler.Data.minimumClientVersion, " max=", gameConfigHandler.Data.maximumClientVersion);
                // The delete comes before Reload, so the handler reloads with the rejected file
                // already gone from disk.
                gameConfigHandler.DeleteCached();
                gameConfigHandler.Reload();
            }

            var langConfigHandler = LangConfigHandler.Instance;
            if (File.Exists(langConfigHandler.GetCachePath()) && !global::pangolin.Utility.ConfigExtensions.IsConfigCompatibleWithApp(langConfigHandler.Data))
            {
                Logger.InfoCh("config", "Deleting cached langconfig version ", langConfigHandler.Data.version, " it has client acceptable range min=", langConfigHandler.Data.minimumClientVersion, " max=", langConfigHandler.Data.maximumClientVersion);
                langConfigHandler.DeleteCached();
                langConfigHandler.Reload();
            }
            
            // Logged after both checks, so it reports the configs actually kept, next to the baked
            // version of each.
            Logger.InfoCh("config", $"Running Config Data:\n - GameConfig {gameConfigHandler.Data.version} {gameConfigHandler.Checksum} (baked: {gameConfigHandler.BakedConfig.version})\n - LangConfig {langConfigHandler.Data.version} {langConfigHandler.Checksum} (baked: {langConfigHandler.BakedConfig.version})");

            // The culture is updated last, once the language config has been settled.
            DeviceSettings.UpdateCulture();
            Logger.InfoCh("startup", "Updating SALang.Culture to", Lang.Culture.Name);
        }
    }
}
