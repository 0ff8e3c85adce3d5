/*
 * Targeting modes, from fixed and input through homing to random.
 */
namespace pelvotro.pangolin.config
{
	public enum TargetType
	{
		Fixed,
		Input,
		HomingNearest,
		HomingFurthest,
		HomingRandom,
		Random,
	}
}
