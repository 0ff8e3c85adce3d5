/*
 * Wire values of a member's role: 0 is Member and 1 is Leader.
 */
namespace pelvotro.alliances.commands
{
	public enum AllianceRole
	{
		Member = 0,
		Leader = 1
	}
}
