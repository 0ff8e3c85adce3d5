/*
 * Vertical pickup motion modes; Physics is the zero default.
 */
namespace pelvotro.pangolin.config
{
	public enum VerticalPickupMotionType
	{
		Physics,
		Relative,
		Fixed,
	}
}
