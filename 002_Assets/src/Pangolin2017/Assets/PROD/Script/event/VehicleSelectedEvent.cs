/*
 * Event value that carries the VehicleProfileTO of the vehicle that was selected.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
	public struct VehicleSelectedEvent
	{
		public VehicleProfileTO vehicle;
	}
}
