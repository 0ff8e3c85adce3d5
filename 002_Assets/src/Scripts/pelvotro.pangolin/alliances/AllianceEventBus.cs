using pelvotro.eventbus;

namespace pelvotro.alliances
{
	// Where the alliance commands announce what they got (AllianceCreated, GetAllianceResult, GetAllianceMembershipResult).
	public static class AllianceEventBus
	{
		public static readonly EventBus EventBus = new EventBus("Alliance");
	}
}
