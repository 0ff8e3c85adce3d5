/*
 * Event value for an applied vehicle upgrade, with the vehicle template and the upgrade type.
 */
namespace pelvotro.pangolin.events
{
	using pelvotro.pangolin.config;

	public struct VehicleUpgraded
	{
		public VehicleTemplate template;
		public UpgradeType type;
	}
}
