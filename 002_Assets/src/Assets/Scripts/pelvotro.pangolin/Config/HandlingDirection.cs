/*
 * Axis choices for handling, with Horizontal as the zero default.
 */
namespace pelvotro.pangolin.config
{
	public enum HandlingDirection
	{
		Horizontal,
		Vertical,
	}
}
