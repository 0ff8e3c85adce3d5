/*
 * Event value that carries the VehicleTemplate of the vehicle that was unlocked.
 */
using pelvotro.pangolin.config;

namespace pelvotro.pangolin.events
{
	public struct VehicleUnlocked
	{
		public VehicleTemplate template;
	}
}
