/*
 * Event value for a UI currency update, with separate delta and bonus-delta amounts.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
	public struct UpdateUICurrencyEvent
	{
		public ResourceType resourceType;
		public int delta;
		public int bonusDelta;
	}
}
