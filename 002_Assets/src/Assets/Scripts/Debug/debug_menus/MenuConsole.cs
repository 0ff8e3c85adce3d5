/*
 * Adds a production toggle that shows or hides channel names in JBConsole and stores the choice in
 * PlayerPrefs, so it survives restarts.
 */
using UnityEngine;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuConsole : IDebugMenu
    {
        private static System.Action unparentJBConsole;

        private static System.Func<bool> isJBConsoleParentedToCanvas;

        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
            // Restores the saved setting before the toggle is added. A missing key reads as 0, so
            // channels are hidden by default.
            JBConsole.ShowChannel = PlayerPrefs.GetInt("JBCONSOLE_SHOW_CHANNELS", 0) > 0;
            JBConsole.AddToggle("console/Show Channels", () => {
                JBConsole.ShowChannel = !JBConsole.ShowChannel;
                PlayerPrefs.SetInt("JBCONSOLE_SHOW_CHANNELS", JBConsole.ShowChannel ? 1 : 0);
                // Writes PlayerPrefs to disk right away instead of waiting for a normal quit.
                PlayerPrefs.Save();
                return;
            }, () => JBConsole.ShowChannel);
        }
    }
}
