using System;
using System.Collections;
using System.IO;
using System.Text;
using UnityEngine;

namespace pelvotro.bugreport
{
	/// <summary>
	/// Puts a bug report together in a folder of its own (the report, its attachments and a screenshot),
	/// then, when asked to send it, opens a mail with its subject and body.
	/// </summary>
	public static class BugReport
	{
		private const string LogCh = "BugReport";

		public static IEnumerator Prepare(Report report, bool send)
		{
			// The screenshot is taken once the frame is drawn.
			yield return new WaitForEndOfFrame();

			string folder = Path.Combine(Application.temporaryCachePath, "BugReports", DateTime.UtcNow.ToString("yyyyMMdd-HHmmss"));
			Directory.CreateDirectory(folder);

			if (report.takeScreenshot)
			{
				ScreenCapture.CaptureScreenshot(Path.Combine(folder, "screenshot.png"));
			}

			var body = new StringBuilder(report.body).Append("\n\n");
			if (report.includeAppInfo)
			{
				body.Append("App: ").Append(Application.productName).Append(' ').Append(Application.version)
					.Append(" (").Append(Application.platform).Append(")\n");
			}
			if (report.includeDeviceInfo)
			{
				body.Append("Device: ").Append(SystemInfo.deviceModel).Append(", ").Append(SystemInfo.operatingSystem)
					.Append(", ").Append(SystemInfo.systemMemorySize).Append(" MB\n");
			}
			if (report.fileData != null)
			{
				foreach (var file in report.fileData)
				{
					string name = string.Join("_", file.dataId.Split(Path.GetInvalidFileNameChars())) + ".txt";
					File.WriteAllText(Path.Combine(folder, name), file.data ?? string.Empty);
					body.Append("Attached: ").Append(name).Append('\n');
				}
			}

			File.WriteAllText(Path.Combine(folder, "report.txt"), report.subject + "\n\n" + body);
			Logger.InfoCh(LogCh, "Bug report prepared in", folder);

			if (send)
			{
				Application.OpenURL("mailto:?subject=" + Uri.EscapeDataString(report.subject ?? string.Empty)
					+ "&body=" + Uri.EscapeDataString(body.ToString()));
			}
		}
	}
}
