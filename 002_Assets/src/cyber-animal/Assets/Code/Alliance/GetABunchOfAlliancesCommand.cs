/*
 * Asks the server for a given number of alliances and passes them to the caller as new Alliance
 * objects. Errors go to an optional callback with their code and message, while the success
 * callback gets the converted array.
 */
using System;
using pelvotro.pangolin.events;
using pelvotro.alliances;
using pelvotro.alliances.rpc;
using pelvotro.alliances.model;
using pelvotro.pangolin.model;
using pelvotro.rpc;

namespace pelvotro.pangolin.alliances
{
    public class GetABunchOfAlliancesCommand : AbstractRpcCommand<GetABunchOfAlliancesRequest, GetABunchOfAlliancesResponse>
    {
        /// <summary>
        /// Copied into the request unchanged; the debug panel asks for 3.
        /// </summary>
        protected int count;
        protected Action<Alliance[]> onSuccess;
        private AllianceCommandError onError;

        public GetABunchOfAlliancesCommand(int count, Action<Alliance[]> onSuccess, AllianceCommandError onError)
        {
            this.count = count;
            this.onSuccess = onSuccess;
            this.onError = onError;
        }

        public override int RpcTypeCode
        {
            get
            {
                return 15;
            }
        }

        public override bool ReceivedError(RpcError error)
        {
            bool result = base.ReceivedError(error);
            if (this.onError != null)
            {
                this.onError(error.code, error.message);
            }
            return result;
        }

        protected override void PopulateRequest(GetABunchOfAlliancesRequest request)
        {
            request.count = count;
        }

        protected override void HandleResponse(GetABunchOfAlliancesResponse response)
        {
            // Each transfer object becomes a fresh Alliance filled by Load, keeping the response's
            // order and length: three entries in the response give a three-element array.
            onSuccess(Array.ConvertAll(response.alliance, to =>
            {
                Alliance alliance = new Alliance();
                alliance.Load(to);
                return alliance;
            }));
        }

    }
}
