namespace pelvotro.pangolin.alliances
{
    public class CancelJoinAllianceCommand : pelvotro.rpc.AbstractRpcCommand<pelvotro.alliances.rpc.CancelJoinAllianceRequest, pelvotro.alliances.rpc.CancelJoinAllianceResponse>
    {
        public CancelJoinAllianceCommand() 
        {

        }

        public override int RpcTypeCode {
            get {
                return 24;
            }
        }

        protected override void PopulateRequest(pelvotro.alliances.rpc.CancelJoinAllianceRequest request)
        {
        }

        protected override void HandleResponse(pelvotro.alliances.rpc.CancelJoinAllianceResponse response)
        {
        }
    }
}
