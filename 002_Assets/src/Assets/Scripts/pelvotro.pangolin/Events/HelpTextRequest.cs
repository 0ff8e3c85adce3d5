namespace pelvotro.pangolin.events
{
	/// <summary>
	/// Sent to the UI system that an icon has been tapped, and its help text should be displayed
	/// </summary>
	public struct HelpTextRequest
	{
		/// <summary>
		/// Text to display; the request carries no reference to the icon.
		/// </summary>
		public string text;
	}
}
