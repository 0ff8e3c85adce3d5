/*
 * Implements IDebugMenu with empty test and production hooks, so it contributes no debug console
 * entries.
 */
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
    // Vault
    public class MenuTestVault : IDebugMenu
    {
        #region Member methods
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
        #endregion Member methods
    }
}
