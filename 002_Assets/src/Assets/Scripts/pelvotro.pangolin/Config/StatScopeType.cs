/*
 * Stat scopes; Game aliases Race and Permanent aliases Global.
 */
namespace pelvotro.pangolin.config
{
	public enum StatScopeType
	{
		Global,
		Race,
		Transformation,
		Session,
		Day,
		Event,
		Game = Race,
		Permanent = Global,
	}
}
