/*
 * Difficulty modes; Linear is an alias that shares Scaling's value of zero.
 */
namespace pelvotro.pangolin.config
{
	public enum DifficultyType
	{
		Scaling,
		Fixed,
		Linear = Scaling,
	}
}
