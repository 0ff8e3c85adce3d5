/*
 * Two-way mapping between one alliance member and its transfer object. PopulateFromTO always reads
 * the alliance id and role but reads clide, name and custom data only when the data block is
 * present; PopulateToTO builds a fresh transfer object with a nested data block.
 */
using pelvotro.alliances;
using pelvotro.alliances.commands;
using pelvotro.alliances.model;

namespace pelvotro.pangolin.model
{
    public class AllianceMember : IAllianceMember
    {
        public AllianceMember()
        {
            CustomData = new PangolinAllianceMemberDataTO();
        }

        public string AllianceId { get; set; }

        public string Clide { get; set; }

        public string Name { get; set; }

        public AllianceRole Role { get; set; }

        public PangolinAllianceMemberDataTO CustomData { get; set; }

        /// <summary>
        /// Set by Alliance.AddMember and Alliance.LoadMembers through the internal setter.
        /// </summary>
        public Alliance BaseAlliance { get; internal set; }

        public void PopulateFromTO(AllianceMemberTO to)
        {
            AllianceId = to.allianceId;
            Role = to.role;
            // With no data block, the previous Clide, Name and CustomData are kept.
            if (to.data != null)
            {
                Clide = to.data.clide;
                Name = to.data.name;
                // Custom data of another type is replaced by an empty one, so CustomData stays
                // non-null.
                CustomData = to.data.customData as PangolinAllianceMemberDataTO ?? new PangolinAllianceMemberDataTO();
            }
        }

        public AllianceMemberTO PopulateToTO()
        {
            return new AllianceMemberTO()
            {
                allianceId = AllianceId,
                role = Role,
                data = new AllianceMemberDataTO()
                {
                    clide = Clide,
                    name = Name,
                    customData = CustomData
                }
            };
        }
    }
}
