/*
 * Sends a request to join an alliance, naming it by Id and carrying the member's data from
 * PopulateToTO, then hands the server's join result to onSuccess.
 */
using System;
using pelvotro.alliances;
using pelvotro.alliances.rpc;

namespace pelvotro.pangolin.alliances
{
    public class JoinAllianceRequestCommand : AllianceRpcCommand<JoinAllianceRequest, JoinAllianceResponse>
    {
        private readonly IAlliance alliance;
        private readonly IAllianceMember allianceMember;
        private readonly Action<JoinAllianceResult> onSuccess;

        public JoinAllianceRequestCommand(IAlliance alliance, IAllianceMember allianceMember, Action<JoinAllianceResult> onSuccess, AllianceCommandErrorHandle onError) : base(onError)
        {
            this.alliance = alliance;
            this.allianceMember = allianceMember;
            this.onSuccess = onSuccess;
        }

        protected override void PopulateRequest(JoinAllianceRequest request)
        {
            request.allianceId = alliance.Id;
            request.member = allianceMember.PopulateToTO();
        }

        /// <summary>
        /// The local alliance and member objects are not updated here; only the result value
        /// reaches the caller.
        /// </summary>
        protected override void HandleResponse(JoinAllianceResponse response)
        {
            if (onSuccess != null)
                onSuccess(response.result);
        }
    }
}
