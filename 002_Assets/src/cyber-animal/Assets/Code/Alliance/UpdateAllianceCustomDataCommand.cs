/*
 * Replaces an alliance's custom data on the server. The constructor keeps the data object, the
 * alliance and a success callback. PopulateRequest puts the alliance Id and that same data object
 * into the request. HandleResponse only calls the callback, if any.
 */
using System;
using pelvotro.alliances;
using pelvotro.alliances.model;
using pelvotro.alliances.rpc;

namespace pelvotro.pangolin.alliances
{
    public class UpdateAllianceCustomDataCommand : AllianceRpcCommand<UpdateAllianceCustomDataRequest, UpdateAllianceCustomDataResponse>
    {
        private readonly CustomAllianceDataTO customData;
        private readonly IAlliance alliance;
        private readonly Action onSuccess;

        public UpdateAllianceCustomDataCommand(CustomAllianceDataTO customData, IAlliance alliance, Action onSuccess, AllianceCommandErrorHandle onError) : base(onError)
        {
            this.customData = customData;
            this.alliance = alliance;
            this.onSuccess = onSuccess;
        }

        protected override void PopulateRequest(UpdateAllianceCustomDataRequest request)
        {
            // alliance must be non-null here; customData is passed on without a null check.
            request.allianceId = alliance.Id;
            // The request refers to the caller's CustomAllianceDataTO. Any change the caller makes
            // before the request is written is therefore sent as well.
            request.customData = customData;
        }

        protected override void HandleResponse(UpdateAllianceCustomDataResponse response)
        {
            if (onSuccess != null)
                onSuccess();
        }
    }
}
