/*
 * Prefab override choices for events; the zero default is NormalVehicle, not None.
 */
namespace pelvotro.pangolin.config
{
	public enum EventPrefabOverrideType
	{
		NormalVehicle,
		BigVehicle,
		None,
	}
}
