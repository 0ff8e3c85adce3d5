/*
 * Drone arrangement modes: in a line or in an orbit.
 */
namespace pelvotro.pangolin.config
{
	public enum DronePlacementType
	{
		Linear,
		Orbit,
	}
}
