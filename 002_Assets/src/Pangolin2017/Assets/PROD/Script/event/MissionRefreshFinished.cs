/*
 * An empty struct: its type alone is the whole message.
 */
namespace pelvotro.pangolin.events
{
	public struct MissionRefreshFinished
	{
	}
}
