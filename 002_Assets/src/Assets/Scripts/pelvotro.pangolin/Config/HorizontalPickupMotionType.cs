/*
 * Horizontal pickup motion modes; Physics is the zero default.
 */
namespace pelvotro.pangolin.config
{
	public enum HorizontalPickupMotionType
	{
		Physics,
		Fixed,
		Curve,
	}
}
