/*
 * Where obstacles spawn: at a fixed position, at the player, or at a random position.
 */
namespace pelvotro.pangolin.config
{
	public enum ObstacleSpawnType
	{
		FixedPosition,
		PlayerPosition,
		RandomPosition,
	}
}
