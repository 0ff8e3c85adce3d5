/*
 * Event value that wraps the UserProfileTO that was sent.
 */
using pelvotro.pangolin.model;

namespace pelvotro.pangolin.events
{
	public struct UserProfileSent
	{
		public UserProfileTO profileTo;
	}
}
