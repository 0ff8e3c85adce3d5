/*
 * Renames an alliance on the server. The constructor keeps the new name, the alliance and a
 * success callback. PopulateRequest sends the alliance Id with the name unchanged. HandleResponse
 * calls the callback, if any.
 */
using System;
using pelvotro.alliances;
using pelvotro.alliances.rpc;

namespace pelvotro.pangolin.alliances
{
    public class UpdateAllianceDataNameCommand : AllianceRpcCommand<UpdateAllianceNameRequest, UpdateAllianceNameResponse>
    {
        private readonly string name;
        private readonly IAlliance alliance;
        private readonly Action onSuccess;

        public UpdateAllianceDataNameCommand(string name, IAlliance alliance, Action onSuccess, AllianceCommandErrorHandle onError) : base(onError)
        {
            this.name = name;
            this.alliance = alliance;
            this.onSuccess = onSuccess;
        }

        protected override void PopulateRequest(UpdateAllianceNameRequest request)
        {
            request.allianceId = alliance.Id;
            // Neither null nor length is checked here; validating the name is left to the server
            // and the error handler.
            request.name = name;
        }

        protected override void HandleResponse(UpdateAllianceNameResponse response)
        {
            if (onSuccess != null)
                onSuccess();
        }
    }
}
