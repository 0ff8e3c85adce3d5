/*
 * Contract for one alliance member, filled from and written back to an AllianceMemberTO; only Role
 * is read-only.
 */
using pelvotro.alliances.commands;
using pelvotro.alliances.model;

namespace pelvotro.alliances
{
	public interface IAllianceMember
	{
		string Clide { get; set; }
		string Name { get; set; }
		string AllianceId { get; set; }
		AllianceRole Role { get; }

		void PopulateFromTO(AllianceMemberTO to);
		AllianceMemberTO PopulateToTO();
	}
}
