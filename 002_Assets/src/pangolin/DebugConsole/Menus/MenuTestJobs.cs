/*
 * Registers one test console entry per configured active-mission slot, labelled from 1. Its action
 * marks the mission in that slot complete, but only if the mission exists and is active. The
 * production hook is empty.
 */
using System.Linq;
using UnityEngine;
using pelvotro.pangolin.config;
using DebugConsole;
using JsonFx.Json;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    internal class MenuTestJobs : IDebugMenu
    {
        #region Member methods
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            for (var i = 0; i < GameConfigHandler.Instance.Data.GlobalConfig.ActiveMissionCount; i++)
            {
                var missionIndex = i;
                menu.Register("test/jobs/Complete mission " + (missionIndex + 1), () => CompleteMission(missionIndex));
            }
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }

        internal static void CompleteMission(int missionIndex)
        {
            // ElementAtOrDefault yields null for an index past the profile's current active
            // missions, so a slot that the config counts but the profile lacks does nothing.
            PlayerMissions.MissionEntry missionEntry = App.Instance.Profile.Missions.ActiveMissions.ElementAtOrDefault(missionIndex);
            if (missionEntry != null
                && missionEntry.Entry != null
                && missionEntry.Entry.Active)
            {
                
                missionEntry.Entry.Complete = true;
            }
        }

        #endregion Member methods
    }
}
