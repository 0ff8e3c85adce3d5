/*
 * Mission categories; Legacy is the zero default value.
 */
namespace pelvotro.pangolin.config
{
	public enum MissionCategoryType
	{
		Legacy,
		Tutorial,
		Daily,
		Event,
		Storyline,
	}
}
