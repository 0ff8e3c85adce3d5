/*
 * Filled from the same member transfer object as AllianceMember, but keeps no role and has private
 * setters, so PopulateFromTO is its only way to change; it cannot be turned back into a transfer
 * object.
 */
using pelvotro.alliances;
using pelvotro.alliances.model;

namespace pelvotro.pangolin.model
{
    // A player asking to join an alliance, as its leader sees them.
    public class AllianceMembershipRequest : IAllianceMembershipRequest
    {
        public AllianceMembershipRequest()
        {
            CustomData = new PangolinAllianceMemberDataTO();
        }

        public string AllianceId { get; private set; }

        public string Clide { get; private set; }

        public string Name { get; private set; }

        public PangolinAllianceMemberDataTO CustomData { get; private set; }

        public AllianceMembershipRequestState State { get; private set; }

        public void PopulateFromTO(AllianceMemberTO to)
        {
            AllianceId = to.allianceId;
            // The state is not read from the transfer object; every loaded request is Pending.
            State = AllianceMembershipRequestState.Pending;
            // With no data block, Clide and Name stay null and CustomData keeps its constructor
            // default.
            if (to.data != null)
            {
                Clide = to.data.clide;
                Name = to.data.name;
                CustomData = to.data.customData as PangolinAllianceMemberDataTO ?? new PangolinAllianceMemberDataTO();
            }
        }
    }
}
