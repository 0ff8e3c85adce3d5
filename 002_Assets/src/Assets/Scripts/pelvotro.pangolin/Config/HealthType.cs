/*
 * Health calculation modes; Scaling is the zero default and Fixed is two.
 */
namespace pelvotro.pangolin.config
{
	public enum HealthType
	{
		Scaling,
		DPSMultiplier,
		Fixed,
	}
}
