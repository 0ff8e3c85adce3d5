/*
 * The only member, Sequence, is 1, so the default zero value is unnamed.
 */
namespace pelvotro.pangolin.config
{
	public enum EventMissionType
	{
		Sequence = 1,
	}
}
