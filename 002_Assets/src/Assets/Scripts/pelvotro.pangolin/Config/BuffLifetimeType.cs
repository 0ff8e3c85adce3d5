/*
 * How long a buff lasts: timed, permanent or consumed once.
 */
namespace pelvotro.pangolin.config
{
	public enum BuffLifetimeType
	{
		Timed,
		Permanent,
		SingleUse,
	}
}
