/*
 * Builds the user service's RecoverLogin request from a recovery code and keeps the cinta the
 * reply carries, while RpcType tells the base command which request and reply fields are its own.
 */
using pelvotro.rpc;
using pelvotro.rpc.userservice;

namespace TorviNex.NetLib.Utils
{
    /// <summary>Asks the server which account a recovery code belongs to; RecoveredCinta stays null when none does.</summary>
    public class RecoverLoginCommand : AbstractUserServiceCommand
    {
        private readonly string recoveryCode;

        public RecoverLoginCommand(string recoveryCode)
        {
            this.recoveryCode = recoveryCode;
        }

        public string RecoveredCinta { get; private set; }

        public override ReqRepType RpcType
        {
            get { return ReqRepType.RecoverLogin; }
        }

        public override void PopulateRequest(BaseReq request)
        {
            // A null code goes out as an empty string, not as a null field.
            request.reqRecoverLogin = new ReqRecoverLogin() { recoveryCode = recoveryCode ?? string.Empty };
        }

        public override void HandleResponse(BaseResp response)
        {
            // A missing reply body or an empty cinta leaves RecoveredCinta as it was.
            if (response.respRecoverLogin != null && !string.IsNullOrEmpty(response.respRecoverLogin.cinta))
            {
                RecoveredCinta = response.respRecoverLogin.cinta;
            }
        }
    }
}
