/*
 * Handling source modes, fixed or from input; Fixed is zero.
 */
namespace pelvotro.pangolin.config
{
	public enum HandlingType
	{
		Fixed,
		Input,
	}
}
