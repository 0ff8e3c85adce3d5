/*
 * Sends a request that accepts a pending join into an alliance, using the alliance id and clide
 * taken from a membership request. The outcome goes to two optional callbacks: onSuccess gets the
 * response result, and onError gets the error code and message.
 */
namespace pelvotro.pangolin.alliances
{
    public class AcceptJoinAllianceCommand : pelvotro.rpc.AbstractRpcCommand<pelvotro.alliances.rpc.AcceptJoinAllianceRequest, pelvotro.alliances.rpc.AcceptJoinAllianceResponse>
    {
        private readonly pelvotro.alliances.IAllianceMembershipRequest membershipRequest;
        private readonly System.Action<pelvotro.alliances.rpc.AcceptJoinAllianceResult> onSuccess;
        private readonly pelvotro.alliances.AllianceCommandErrorHandle onError;

        public AcceptJoinAllianceCommand(pelvotro.alliances.IAllianceMembershipRequest membershipRequest, System.Action<pelvotro.alliances.rpc.AcceptJoinAllianceResult> onSuccess, pelvotro.alliances.AllianceCommandErrorHandle onError) 
        {
            this.membershipRequest = membershipRequest;
            this.onSuccess = onSuccess;
            this.onError = onError;
        }
        
        public override int RpcTypeCode {
            get {
                return 22;
            }
        }

        public override bool ReceivedError(pelvotro.rpc.RpcError error)
        {
            // The base error handling runs first and its return value is passed back unchanged;
            // the callback only adds a notification.
            bool result = base.ReceivedError(error);
            if (this.onError != null)
                this.onError(error.code, error.message);
            return result;
        }

        protected override void PopulateRequest(pelvotro.alliances.rpc.AcceptJoinAllianceRequest request)
        {
            // The membership request is read only here, and the command keeps nothing but a
            // reference to it.
            request.allianceId = membershipRequest.AllianceId;
            request.clide = membershipRequest.Clide;
        }

        protected override void HandleResponse(pelvotro.alliances.rpc.AcceptJoinAllianceResponse response)
        {
            // The result object from the response is handed over as is, without being copied or
            // checked.
            if (onSuccess != null)
                onSuccess(response.result);
        }
    }
}
