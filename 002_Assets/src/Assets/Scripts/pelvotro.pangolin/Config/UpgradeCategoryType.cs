/*
 * Upgrade categories; Drone and Pickup alias the values of the plural names.
 */
namespace pelvotro.pangolin.config
{
	public enum UpgradeCategoryType
	{
		NA,
		Vehicles,
		Drones,
		Pickups,
		Drone = Drones,
		Pickup = Pickups,
	}
}
