/*
 * Fetches the member list of an existing alliance by its Id and loads it into that same alliance
 * object, then runs an optional success callback. Unlike the single-alliance fetch, it fires no
 * event. Errors are passed with their code and message to an optional callback after the base
 * class has handled them.
 */
using System;
using pelvotro.pangolin.events;
using pelvotro.alliances;
using pelvotro.alliances.rpc;
using pelvotro.alliances.model;
using pelvotro.rpc;

namespace pelvotro.pangolin.alliances
{
    public class GetAllianceMembersCommand : AbstractRpcCommand<GetAllianceMembersRequest, GetAllianceMembersResponse>
    {
        protected IAlliance alliance;
        private Action onSuccess;
        private AllianceCommandErrorHandle onError;

        public GetAllianceMembersCommand(IAlliance alliance, Action onSuccess, AllianceCommandErrorHandle onError)
        {
            this.alliance = alliance;
            this.onSuccess = onSuccess;
            this.onError = onError;
        }

        public override int RpcTypeCode {
            get {
                return 17;
            }
        }

        protected override void PopulateRequest(GetAllianceMembersRequest request)
        {
            request.allianceId = alliance.Id;
        }

        public override bool ReceivedError(RpcError error)
        {
            bool result = base.ReceivedError(error);

            if (onError != null)
                onError(error.code, error.message);

            return result;
        }

        protected override void HandleResponse(GetAllianceMembersResponse response)
        {
            // The response's member list is handed to the alliance as is; the list rows in the
            // debug panel are drawn from it.
            alliance.LoadMembers(response.members);

            if (onSuccess != null)
                onSuccess();
        }
    }
}
