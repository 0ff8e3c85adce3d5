/*
 * Alliance event payloads. Most of them carry only the IAlliance, while the created and left
 * events also carry an IAllianceMember.
 */
namespace pelvotro.pangolin.events
{
    /// <summary>
    /// Also carries the member record that is tied to the new alliance.
    /// </summary>
    public struct AllianceCreated
    {
        public pelvotro.alliances.IAlliance alliance;
        public pelvotro.alliances.IAllianceMember allianceMember;
    }

    public struct GotMyAlliance
    {
        public pelvotro.alliances.IAlliance alliance;
    }

    public struct GotRequestedAlliance
    {
        public pelvotro.alliances.IAlliance alliance;
    }

    public struct AllianceJoined
    {
        public pelvotro.alliances.IAlliance alliance;
    }

    /// <summary>
    /// Has the same single-field shape as GotRequestedAlliance, but it is a distinct type.
    /// </summary>
    public struct GetAllianceResult
    {
        public pelvotro.alliances.IAlliance alliance;
    }

    /// <summary>
    /// Also carries the IAllianceMember record for the departure.
    /// </summary>
    public struct AllianceLeft
    {
        public pelvotro.alliances.IAlliance alliance;
        public pelvotro.alliances.IAllianceMember allianceMember;
    }

    public struct AllianceRequestedJoin
    {
        public pelvotro.alliances.IAlliance alliance;
    }

    public struct AllianceUpdated
    {
        public pelvotro.alliances.IAlliance alliance;
    }

    public struct AllianceCancelledJoinRequest
    {
        public pelvotro.alliances.IAlliance alliance;
    }
}
