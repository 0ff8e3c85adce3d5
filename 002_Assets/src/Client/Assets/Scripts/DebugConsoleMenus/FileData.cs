namespace pelvotro.bugreport
{
	/// <summary>
	/// A named text attached to a bug report.
	/// </summary>
	public class FileData
	{
		public string dataId;
		public string data;
	}
}
