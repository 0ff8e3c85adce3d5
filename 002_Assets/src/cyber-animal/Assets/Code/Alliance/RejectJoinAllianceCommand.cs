/*
 * Sends a request to reject one pending request to join an alliance. Both the alliance id and the
 * applicant's clide come from the membership request given at construction. HandleResponse passes
 * the server's result value to the success callback. The error handler goes to the base class
 * unchanged.
 */
using System;
using pelvotro.alliances;
using pelvotro.alliances.rpc;

namespace pelvotro.pangolin.alliances
{
    public class RejectJoinAllianceCommand : AllianceRpcCommand<RejectJoinAllianceRequest, RejectJoinAllianceResponse>
    {
        private readonly IAllianceMembershipRequest membershipRequest;
        private readonly Action<RejectJoinAllianceResult> onSuccess;

        public RejectJoinAllianceCommand(IAllianceMembershipRequest membershipRequest, Action<RejectJoinAllianceResult> onSuccess, AllianceCommandErrorHandle onError) : base(onError)
        {
            this.membershipRequest = membershipRequest;
            this.onSuccess = onSuccess;
        }

        protected override void PopulateRequest(RejectJoinAllianceRequest request)
        {
            request.allianceId = membershipRequest.AllianceId;
            // membershipRequest must be non-null; no other data is needed to identify the
            // rejection.
            request.clide = membershipRequest.Clide;
        }

        protected override void HandleResponse(RejectJoinAllianceResponse response)
        {
            // Unlike the other alliance commands, the callback receives a value: response.result,
            // passed on as is.
            if (onSuccess != null)
                onSuccess(response.result);
        }
    }
}
