/*
 * Event value for a resource set directly to a new value; unlike the change event, it carries no
 * delta.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
	public struct ResourceSetEvent {
		public ResourceType type;
		public int newValue;
		public RewardTerminal terminal;
	}
}
