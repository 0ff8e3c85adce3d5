/*
 * Event value for a resource change, carrying the new total, the delta and a RewardTerminal.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
	public struct ResourceChangedEvent
	{
		public ResourceType type;
		public int newValue;
		public int delta;
		public RewardTerminal terminal;
	}
}
