/*
 * Event value that carries one flag, the requested visibility for event currency 1.
 */
namespace pelvotro.pangolin.events
{
	public struct SetEventCurrency1VisibilityEvent
	{

		public bool wantVisible;

	}
}
