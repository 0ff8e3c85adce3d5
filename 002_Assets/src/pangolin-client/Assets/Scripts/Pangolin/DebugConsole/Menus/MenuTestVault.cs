using UnityEngine;
using pelvotro.alliance;
using pelvotro.pangolin.config;
using DebugConsole;
using JsonFx.Json;
using pelvotro.eventbus;
using pelvotro.fabric;
using pelvotro.valvivex;
using pelvotro.pangolin.Util;
using pelvotro.pangolin.analytics;
using pelvotro.analytics.core.data;
using pelvotro.analytics.unity;
using pelvotro.pangolin.respins;
using pelvotro.pangolin.sinks;
using Fabric;
using pelvotro.pangolin.currency;
using pelvotro.pangolin.vo.garage;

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
