/*
 * Counts the process's open file descriptors by listing /proc/<pid>/fd. The test build gets an
 * Android-only menu item that logs the count once. When the WatchOpenFileDescriptors device
 * setting is on, a coroutine also logs the count every 10 seconds. That watcher starts in the
 * static constructor, which runs when the class is first used, and constructing the menu list
 * counts as first use.
 */
using System.Collections;
using UnityEngine;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuDevLsof : IDebugMenu
    {
        static MenuDevLsof()
        {
            if (DeviceSettings.WatchOpenFileDescriptors)
                StartWatchOpenFileDescriptors();
        }

        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
            {
                menu.Register("dev/lsof/Count open file descriptors", () => Logger.InfoCh("lsof", "Number of open descriptors", CountOpenFileDescriptors()));
            }
        }

        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
        }

        /// <summary>
        /// Each entry in /proc/&lt;pid&gt;/fd is one open descriptor, so the number of files is the
        /// descriptor count. The path exists only on Linux-based systems such as Android.
        /// </summary>
        internal static int CountOpenFileDescriptors()
	    {
		    var processId = System.Diagnostics.Process.GetCurrentProcess().Id.ToString();
		    return System.IO.Directory.GetFiles ("/proc/" + processId + "/fd").Length;
	    }

        static IEnumerator watchOpenFileDescriptorsInstance = null;

        static void StartWatchOpenFileDescriptors()
        {
            // The coroutine runs on App.Instance, and its enumerator is kept in a static field.
            App.Instance.StartCoroutine(watchOpenFileDescriptorsInstance = WatchOpenFileDescriptors_Coroutine());
        }

        static IEnumerator WatchOpenFileDescriptors_Coroutine()
        {
            while (true)
            {
                Logger.InfoCh("lsof", "Number of open descriptors", CountOpenFileDescriptors());
                // A realtime wait keeps the 10-second interval independent of Time.timeScale. The
                // loop never exits.
                yield return new WaitForSecondsRealtime(10);
            }
        }
    }
}
