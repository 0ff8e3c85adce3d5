/*
 * Event value that carries the VehicleTemplate of a vehicle that has become available.
 */
namespace pelvotro.pangolin.events
{
	using config;

	public struct VehicleAvailableEvent
	{
		public VehicleTemplate VehicleTemplate;
	}
}
