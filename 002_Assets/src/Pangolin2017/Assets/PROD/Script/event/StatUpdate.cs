/*
 * Event value for a stat change within one tracking scope, with old and new long amounts.
 */
namespace pelvotro.pangolin.events
{
	using config;

	public struct StatUpdate
	{
		public StatType StatType;
		public StatScopeType TrackingScope;
		public long NewAmount;
		public long OldAmount;
	}
}
