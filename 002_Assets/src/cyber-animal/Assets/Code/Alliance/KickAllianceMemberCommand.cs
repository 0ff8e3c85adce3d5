/*
 * Sends a request to kick one member from an alliance. The constructor keeps the alliance, the
 * member and a success callback, and passes the error handler to the base class. PopulateRequest
 * copies the alliance Id and the member's clide into the request. HandleResponse calls the
 * callback without reading anything from the response.
 */
using System;
using pelvotro.alliances;
using pelvotro.alliances.rpc;

namespace pelvotro.pangolin.alliances
{
    public class KickAllianceMemberCommand : AllianceRpcCommand<KickAllianceMemberRequest, KickAllianceMemberResponse>
    {
        private readonly IAlliance alliance;
        private readonly IAllianceMember allianceMember;
        private readonly Action onSuccess;

        public KickAllianceMemberCommand(IAlliance alliance, IAllianceMember allianceMember, Action onSuccess, AllianceCommandErrorHandle onError) : base(onError)
        {
            this.alliance = alliance;
            this.allianceMember = allianceMember;
            this.onSuccess = onSuccess;
        }

        protected override void PopulateRequest(KickAllianceMemberRequest request)
        {
            request.allianceId = alliance.Id;
            // Both alliance and allianceMember must be non-null, because the request takes one
            // field from each.
            request.clide = allianceMember.Clide;
        }

        protected override void HandleResponse(KickAllianceMemberResponse response)
        {
            // A null onSuccess is allowed; the response is then just dropped.
            if (onSuccess != null)
                onSuccess();
        }
    }
}
