namespace pelvotro.pangolin.alliances
{
    public class AcceptJoinAllianceCommand : pelvotro.rpc.AbstractRpcCommand<pelvotro.alliances.rpc.AcceptJoinAllianceRequest, pelvotro.alliances.rpc.AcceptJoinAllianceResponse>
    {
        public AcceptJoinAllianceCommand() 
        {
            
        }
        
        public override int RpcTypeCode {
            get {
                return 22;
            }
        }

        protected override void PopulateRequest(pelvotro.alliances.rpc.AcceptJoinAllianceRequest request)
        {
        }

        protected override void HandleResponse(pelvotro.alliances.rpc.AcceptJoinAllianceResponse response)
        {
        }
    }
}
