/*
 * Livery slots numbered by declared order; Normal aliases None, so both are zero.
 */
namespace pelvotro.pangolin.config
{
	public enum LiverySlot
	{
		None,
		Plain,
		TwoTone1,
		TwoTone2,
		TwoTone3,
		TwoTone4,
		TwoTone5,
		ThreeTone1,
		ThreeTone2,
		ThreeTone3,
		ThreeTone4,
		ThreeTone5,
		Normal = None,
	}
}
