/*
 * Loads one alliance by id into an IAlliance instance that the caller supplies, so the caller
 * keeps its own reference and sees the data once the response arrives. After loading, the optional
 * success callback runs and a GetAllianceResult event carrying that same instance is fired on the
 * alliance event bus. Errors go to the optional error callback.
 */
using System;
using pelvotro.pangolin.events;
using pelvotro.alliances;
using pelvotro.alliances.rpc;
using pelvotro.alliances.model;
using pelvotro.rpc;

namespace pelvotro.pangolin.alliances
{
    public class GetAllianceCommand : AbstractRpcCommand<GetAllianceRequest, GetAllianceResponse>
    {
        protected string allianceId;
        protected IAlliance resultAlliance;
        private readonly Action onSuccess;
        private readonly AllianceCommandErrorHandle onError;

        public GetAllianceCommand(string allianceId, IAlliance resultAlliance, Action onSuccess, AllianceCommandErrorHandle onError)
        {
            this.allianceId = allianceId;
            this.resultAlliance = resultAlliance;
            this.onSuccess = onSuccess;
            this.onError = onError;
        }

        public override int RpcTypeCode {
            get {
                return 16;
            }
        }

        protected override void PopulateRequest(GetAllianceRequest request)
        {
            request.allianceId = this.allianceId;
        }

        public override bool ReceivedError(RpcError error)
        {
            bool result = base.ReceivedError(error);

            if (onError != null)
                onError(error.code, error.message);

            return result;
        }

        protected override void HandleResponse(GetAllianceResponse response)
        {
            // The caller's instance is filled in place; no new object is created.
            resultAlliance.Load(response.alliance);

            if (onSuccess != null)
                onSuccess();

            AllianceEventBus.EventBus.Fire(new GetAllianceResult()
            {
                alliance = resultAlliance
            });
        }
    }
}
