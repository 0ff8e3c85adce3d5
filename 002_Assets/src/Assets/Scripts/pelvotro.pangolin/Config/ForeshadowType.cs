/*
 * Foreshadow placement modes, with Screen as the zero default.
 */
namespace pelvotro.pangolin.config
{
	public enum ForeshadowType
	{
		Screen,
		World,
	}
}
