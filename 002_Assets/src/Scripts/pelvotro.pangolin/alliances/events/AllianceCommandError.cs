/*
 * Delegate type for reporting a failed alliance command by numeric code and message.
 */
namespace pelvotro.pangolin.events
{
	public delegate void AllianceCommandError(int errorCode, string errorMessage);
}
