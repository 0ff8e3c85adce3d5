/*
 * Event value that wraps the UserProfileTO that was received.
 */
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
	public struct UserProfileReceived
	{
		public UserProfileTO profileTo;
	}
}
