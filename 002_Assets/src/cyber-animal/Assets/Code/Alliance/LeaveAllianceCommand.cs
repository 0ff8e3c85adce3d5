/*
 * Sends a request to leave an alliance. PopulateRequest needs only an alliance id, taken from the
 * alliance if one was given and otherwise from the member. HandleResponse calls the success
 * callback, if any, and ignores the response contents. The error handler goes to the base class
 * unchanged.
 */
using System;
using pelvotro.alliances;
using pelvotro.alliances.rpc;

namespace pelvotro.pangolin.alliances
{
    public class LeaveAllianceCommand : AllianceRpcCommand<LeaveAllianceRequest, LeaveAllianceResponse>
    {
        private readonly IAlliance alliance;
        private readonly IAllianceMember allianceMember;
        private readonly Action onSuccess;

        public LeaveAllianceCommand(IAlliance alliance, IAllianceMember allianceMember, Action onSuccess, AllianceCommandErrorHandle onError) : base(onError)
        {
            this.alliance = alliance;
            this.allianceMember = allianceMember;
            this.onSuccess = onSuccess;
        }

        protected override void PopulateRequest(LeaveAllianceRequest request)
        {
            // Either argument may be null, but not both. With alliance null and a member whose
            // AllianceId is 7, for example, the request carries 7.
            request.allianceId = alliance != null ? alliance.Id : allianceMember.AllianceId;
        }

        protected override void HandleResponse(LeaveAllianceResponse response)
        {
            // The response carries nothing this command uses.
            if (onSuccess != null)
                onSuccess();
        }
    }
}
