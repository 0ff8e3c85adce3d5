/*
 * Debug menu for dev counters whose test and production hooks register nothing.
 */
using UnityEngine;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuDevCounters : IDebugMenu
    {
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
    }
}
