/*
 * Sends a request that cancels a join request for the given alliance, which is identified only by
 * its Id, and reports back through two optional callbacks.
 */
namespace pelvotro.pangolin.alliances
{
    public class CancelJoinAllianceCommand : pelvotro.rpc.AbstractRpcCommand<pelvotro.alliances.rpc.CancelJoinAllianceRequest, pelvotro.alliances.rpc.CancelJoinAllianceResponse>
    {
        private readonly pelvotro.alliances.IAlliance alliance;
        private readonly System.Action onSuccess;
        private readonly pelvotro.alliances.AllianceCommandErrorHandle onError;

        public CancelJoinAllianceCommand(pelvotro.alliances.IAlliance alliance, System.Action onSuccess, pelvotro.alliances.AllianceCommandErrorHandle onError) 
        {
            this.alliance = alliance;
            this.onSuccess = onSuccess;
            this.onError = onError;
        }

        public override int RpcTypeCode {
            get {
                return 24;
            }
        }

        public override bool ReceivedError(pelvotro.rpc.RpcError error)
        {
            // Base error handling runs before onError and its result is returned unchanged;
            // onError gets the RPC error's code and message.
            bool result = base.ReceivedError(error);
            if (this.onError != null)
                this.onError(error.code, error.message);
            return result;
        }

        protected override void PopulateRequest(pelvotro.alliances.rpc.CancelJoinAllianceRequest request)
        {
            request.allianceId = alliance.Id;
        }

        protected override void HandleResponse(pelvotro.alliances.rpc.CancelJoinAllianceResponse response)
        {
            // Nothing from the response is used, so the plain callback is the only sign that the
            // call succeeded.
            if (onSuccess != null)
                onSuccess();
        }
    }
}
