/*
 * Base for alliance commands. RpcTypeCode is looked up in AllianceRpcTypeRegistry by the request
 * type, and ReceivedError runs the base handling before passing the error's code and message to
 * onError.
 */
using pelvotro.alliances;
using pelvotro.alliances.rpc;
using pelvotro.rpc;
using valvivex;

namespace pelvotro.pangolin.alliances
{
    // An alliance command whose rpc type is the one registered for its request (PlayerAlliance.SetupAllianceRegistry);
    // the server's refusal goes to onError.
    public abstract class AllianceRpcCommand<TRequest, TResponse> : AbstractRpcCommand<TRequest, TResponse> where TRequest : ProtoItem, new() where TResponse : ProtoItem
    {
        private readonly AllianceCommandErrorHandle onError;

        protected AllianceRpcCommand(AllianceCommandErrorHandle onError)
        {
            this.onError = onError;
        }

        public override int RpcTypeCode
        {
            get
            {
                return AllianceRpcTypeRegistry.GetRpcTypeCode<TRequest>();
            }
        }

        public override bool ReceivedError(RpcError error)
        {
            // The base result is returned unchanged. onError, when set, runs in addition to the
            // base handling, not in its place.
            bool result = base.ReceivedError(error);
            if (this.onError != null)
            {
                this.onError(error.code, error.message);
            }
            return result;
        }
    }
}
