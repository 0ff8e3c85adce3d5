namespace pelvotro.bugreport
{
	/// <summary>
	/// What a bug report holds: the mail's subject and body, attachments, and which details to add.
	/// </summary>
	public class Report
	{
		public string subject;
		public string body;
		public FileData[] fileData;
		public bool includeAppInfo;
		public bool includeDeviceInfo;
		public bool takeScreenshot;
	}
}
