/*
 * Adds one test console entry per transformation vehicle in the config database. Choosing an entry
 * spawns loot from the transformation loot table at a position that varies with time. If the
 * player's garage holds that vehicle, the entry also spawns the transformation in the running
 * session. Nothing happens when the transformations feature flag is off or no GameRunner exists.
 */
using System;
using UnityEngine;
using pelvotro.pangolin.config;
using DebugConsole;
using JsonFx.Json;
using pelvotro.eventbus;
using pelvotro.pangolin.Util;
using pelvotro.pangolin.analytics;
using Fabric;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuTestSpawnPickup : IDebugMenu
    {
        #region Member methods
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            var transformations = GameConfigHandler.Instance.Data.TransformationVehicleDatabase;
            for (var i = 0; i < transformations.Length; i++)
            {
                // A for-loop variable is shared by all closures, so without this copy every entry
                // would see the final value of i.
                var index = i;
                menu.Register("test/race/Spawn " + transformations[index].id, () => SpawnTransformationVehicle(index));
            }
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
        #endregion Member methods

        #region Local methods
        private static void SpawnTransformationVehicle(int index)
        {
            if (!FeatureFlags.Transformations)
            {
                return;
            }

            var runner = (GameRunner)UnityEngine.Object.FindObjectOfType(typeof(GameRunner));
            if (runner == null)
            {
                return;
            }
            // Mathf.Sin(Time.time) lies in -1..1, so the position spans ±467.5; at Sin = 0.5 it is
            // 233.75.
            runner.GameSession.PickupSpawnStrategy.Runner.Position = Mathf.Sin(Time.time) * 935f * 0.5f;
            runner.GameSession.PickupSpawnStrategy.SpawnFromLootTable(
                GameConfigHandler.Instance.Data.GlobalConfig.TransformationLootTable,
                runner.GameSession.PickupSpawnStrategy);

            var transformations = GameConfigHandler.Instance.Data.TransformationVehicleDatabase;
            VehicleTemplate vehicle = transformations[index];
            // The loot spawn above runs either way; only a vehicle for which the garage returns a
            // record is spawned as a transformation.
            if (runner.GameSession.Player.Garage.GetVehicleTO(vehicle) != null)
            {
                runner.GameSession.SpawnTransformation(vehicle);
            }
        }
        #endregion Local methods
    }
}
