using pelvotro.unityui;

namespace pelvotro.pangolin.ui
{
	// These may be used to safety guard against typical issues when interacting with a dialog that can be closed by the player
	// Useful because when clicking a dialog button that results in another dialog displaying, nothing says the player won't also click the
	// dialog below it before the next one opens up, or be able to hit the back button and close the dialog

	public static class DialogExtensions
	{
		/// <summary>
		/// True only for a non-null dialog that is not yet marked closed.
		/// </summary>
		public static bool IsAliveAndOpen(this SABaseDialog dialog) { return (dialog != null && !dialog.IsClosed); }
	}
}
