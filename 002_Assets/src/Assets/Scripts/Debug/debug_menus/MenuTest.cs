/*
 * Adds one test-build toggle per PrecachingTypes enum value under "test/precaching/". The toggles
 * act like radio buttons: picking one stores it in PlayerPrefKeys.PrecachingValue, and only the
 * matching toggle shows as on.
 */
using System;
using UnityEngine;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    internal class MenuTest : IDebugMenu
    {
        private static System.Action unlockIncResources;

        private static System.Action restoreIncResources;

        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            foreach (PlayerPrefKeys.PrecachingTypes type in Enum.GetValues(typeof(PlayerPrefKeys.PrecachingTypes)))
            {
                var captureValue = type;
                JBConsole.AddToggle("test/precaching/" + captureValue, () => PlayerPrefKeys.PrecachingValue = captureValue, () => PlayerPrefKeys.PrecachingValue == captureValue);
            }
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }
    }
}
