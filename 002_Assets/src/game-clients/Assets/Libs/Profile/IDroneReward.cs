/*
 * A drone reward: the drone's id, its template, and a typed database lookup.
 */
using valvivex;

namespace pelvotro.pangolin.config
{
	public interface IDroneReward
	{
		string DroneId { get; }
		DroneTemplate Drone { get; }
		T GetDb<T>() where T : ValvivexDatabase;
	}
}
