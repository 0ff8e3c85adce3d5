using pelvotro.rpc;
using pelvotro.rpc.userservice;

namespace TorviNex.NetLib.Utils
{
    /// <summary>
    /// Logs in with whatever tokens the providers put on it. The server answers with the identity (clide), the
    /// device's cinta (new on a first login) and the ticket that authenticates every later request.
    /// </summary>
    public class AllInOneLoginCommand : AbstractUserServiceCommand
    {
        public LoginBy LoginBy = LoginBy.UNKNOWN;
        public string Cinta;
        public string Username;

        public AuthTicket AuthTicket { get; private set; }

        public override ReqRepType RpcType
        {
            get { return ReqRepType.AllInOneLogin; }
        }

        public override void PopulateRequest(BaseReq request)
        {
            request.reqAllInOneLogin = new ReqAllInOneLogin()
            {
                loginBy = LoginBy,
                cinta = Cinta ?? string.Empty,
                username = Username ?? string.Empty,
            };
        }

        public override void HandleResponse(BaseResp response)
        {
            RespAllInOneLogin login = response.respAllInOneLogin;
            if (login == null || string.IsNullOrEmpty(login.authenticationTicket))
            {
                Logger.WarnCh("auth", "login answered without a ticket", response.clide);
                return;
            }

            AuthTicket = new AuthTicket()
            {
                Ticket = login.authenticationTicket,
                Clide = response.clide,
                Cinta = login.cinta,
                ExpiryTime = login.expiryTime,
            };
            Service.Parent.Authentication = AuthTicket;
        }
    }
}
