/*
 * Sets an alliance's description on the server. The constructor keeps the text, the alliance and a
 * success callback. PopulateRequest sends the alliance Id together with the text exactly as given.
 * HandleResponse calls the callback, if any, and reads nothing from the response.
 */
using System;
using pelvotro.alliances;
using pelvotro.alliances.rpc;

namespace pelvotro.pangolin.alliances
{
    public class UpdateAllianceDataDescriptionCommand : AllianceRpcCommand<UpdateAllianceDescriptionRequest, UpdateAllianceDescriptionResponse>
    {
        private readonly string description;
        private readonly IAlliance alliance;
        private readonly Action onSuccess;

        public UpdateAllianceDataDescriptionCommand(string description, IAlliance alliance, Action onSuccess, AllianceCommandErrorHandle onError) : base(onError)
        {
            this.description = description;
            this.alliance = alliance;
            this.onSuccess = onSuccess;
        }

        protected override void PopulateRequest(UpdateAllianceDescriptionRequest request)
        {
            request.allianceId = alliance.Id;
            // Unlike the search term in SearchAlliancesCommand, a null description is not replaced
            // with an empty string here.
            request.description = description;
        }

        protected override void HandleResponse(UpdateAllianceDescriptionResponse response)
        {
            // A null callback is skipped.
            if (onSuccess != null)
                onSuccess();
        }
    }
}
