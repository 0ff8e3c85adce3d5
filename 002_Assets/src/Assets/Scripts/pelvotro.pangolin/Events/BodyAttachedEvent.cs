/*
 * Payload for a body attach, giving the previous and new body configs, the vehicle template and
 * its profile.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{

	public struct BodyAttachedEvent
	{
		public VehicleBodyConfig previousBodyConfig;
        public VehicleBodyConfig bodyConfig;
    	public VehicleTemplate vehicleTemplate;

    	public VehicleProfileTO profileVehicleTo;
    }
}
