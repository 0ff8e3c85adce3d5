/*
 * Adds a production debug-console entry that files a bug report. It gathers recent log messages
 * and a pretty-printed JSON dump of the player profile as two attachments, hides the console, and
 * starts report preparation as a coroutine on the App, asking for app info, device info and a
 * screenshot.
 */
using System.Text;
using pelvotro.bugreport;
using JsonFx.Json;
using DebugConsole;
using UnityEngine;

namespace pelvotro.pangolin.DebugConsoleMenus
{
	public class MenuBugReport : IDebugMenu
	{
		public void RegisterTest(DebugConsoleMenu menu) { }

		public void RegisterProd(DebugConsoleMenu menu)
		{
			menu.Register("bugreport/Send Bug Report", SendBugReport);
		}

        void SendBugReport()
        {
            var logData = new StringBuilder();
            LogCollator.CollateLatestMessagesTo( logData, 8192 );
            
            var files = new[]{
                new FileData{ dataId = "Logs", data = logData.ToString() },
                new FileData{ dataId = "Profile", data = JsonWriter.Serialize(App.Instance.Profile.PopulateToTO(), new JsonWriterSettings{ PrettyPrint=true })},
            };
            
            // The console is hidden before the report coroutine starts, so it is off screen when
            // the screenshot is taken.
            JBConsole.instance.Visible = false;
            Report report = new Report {
                fileData            = files,
                includeAppInfo      = true,
                includeDeviceInfo   = true,
                subject             = "They don't want you to ",
                takeScreenshot      = true,
                body                = "Enter a bug description & your name if not obvious from email address: ",
            };
            // Started on App.Instance because this menu class is not a MonoBehaviour and cannot
            // run coroutines itself.
            App.Instance.StartCoroutine( BugReport.Prepare(report, true) );
        }
	}
}
