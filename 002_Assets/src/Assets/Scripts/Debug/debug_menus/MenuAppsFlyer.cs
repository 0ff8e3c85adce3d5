/*
 * Debug menu named for AppsFlyer whose test and production registration hooks are both empty, so
 * it adds nothing to the console.
 */
using System;
using pelvotro.pangolin.config;
using UnityEngine;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuAppsFlyer : IDebugMenu
    {
        private static Action sendBuyComplete;

        private static Action sendBuyPending;

        private static Action sendBuyTwiceWithIncrementedPI;

        private static Action sendBegineFreeOneDayTrial;

        private static Action sendLandingPageVisitForAchievement;

        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
    }
}
