/*
 * Payload with the previous body and the current vehicle profile.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
	public struct CurrentVehicleSkinChanged
	{
		public VehicleBodyConfig    prevBody;
		public VehicleProfileTO     currentVehicle;
    }
}
