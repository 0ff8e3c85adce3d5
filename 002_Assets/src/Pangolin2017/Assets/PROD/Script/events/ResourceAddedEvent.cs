/*
 * Event value for a resource increase, carrying the type, the delta and a RewardTerminal.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
	public struct ResourceAddedEvent
	{
		public ResourceType type;
		public int delta;
		public RewardTerminal terminal;
	}
}
