/*
 * Event value for an unlocked vehicle upgrade, with the vehicle template and the upgrade type.
 */
namespace pelvotro.pangolin.events
{
	using pelvotro.pangolin.config;

	public struct VehicleUpgradeUnlocked
	{
		public VehicleTemplate template;
		private UpgradeType upgrade;
		public UpgradeType type;
	}
}
