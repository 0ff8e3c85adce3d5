/*
 * Whether a stat award sets the value or adds to it.
 */
namespace pelvotro.pangolin.config
{
	public enum StatAwardType
	{
		Set,
		Add,
	}
}
