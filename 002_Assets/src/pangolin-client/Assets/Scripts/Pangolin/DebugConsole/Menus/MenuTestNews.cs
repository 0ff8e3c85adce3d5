/*
 * Sorts the configured news entries by id in ordinal order, then has
 * DebugConsoleMenu.GroupWithNamePrefix group those ids into blocks of 16 by shared name prefix;
 * the production hook does nothing.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using DebugConsole;
using JsonFx.Json;
using pelvotro.eventbus;
using pelvotro.pangolin.Util;
using pelvotro.pangolin.analytics;
using Fabric;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuTestNews : IDebugMenu
    {
        #region Member methods
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            NewsConfig[] configs = GameConfigHandler.Instance.Data.NewsConfigs;
            // Ordinal comparison gives the same culture-independent order on every device, and the
            // array returned by NewsConfigs is sorted in place.
            Array.Sort<NewsConfig>(configs, (a, b) => string.Compare(a.id, b.id, StringComparison.Ordinal));

            int countPerBlock = 16;
            List<string> groupPrefixes 
                = DebugConsoleMenu.GroupWithNamePrefix<NewsConfig>(configs, countPerBlock, (c) => c.id);
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
        #endregion Member methods
    }
}
