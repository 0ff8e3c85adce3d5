using System;
using System.Collections;
using pelvotro.network;
using pelvotro.network.proto;
using pelvotro.rpc;
using pelvotro.rpc.userservice;

namespace pangolin
{
    /// <summary>
    /// The client's line to its servers: the RpcServices with the user service registered, the handler of what the
    /// gateway says about each reply, and the IConnectionProvider a LoginManager logs in through (connect to the
    /// environment's gateway, then authenticate).
    /// </summary>
    public abstract class SAComms : IRpcServicesHandler, IConnectionProvider
    {
        /// <summary>
        /// When set (host:port), the gateway every login connects to instead of the environment's, without TLS: the
        /// game-server stand-in on this machine.
        /// </summary>
        public const string GameServerVariable = "PANGOLIN_GAME_SERVER";

        public RpcServices Services { get; private set; }
        public UserService UserService { get; private set; }
        protected Authenticator Authenticator { get; set; }

        public bool LoginInProgress { get; private set; }

        protected SAComms(RpcServicesConfig config)
        {
            Services = RpcServices.Create(config, this);
            Services.Register(UserService = new UserService());
        }

        public abstract string AppVersion { get; }

        /// <summary>Connected to the gateway and logged in.</summary>
        public bool IsOnline
        {
            get { return Services != null && Services.Connected && !LoginInProgress && Services.Authentication != null && Services.Authentication.Authorised; }
        }

        public void Connect(LoginConfig loginConfig, Action<LoginResult> loginCallback)
        {
            NetworkConfiguration netConfig = Services.Config.NetConfig;
            netConfig.host = loginConfig.host;
            netConfig.port = loginConfig.port;
            netConfig.useSsl = loginConfig.useSsl;

            string gameServer = Environment.GetEnvironmentVariable(GameServerVariable);
            if (!string.IsNullOrEmpty(gameServer))
            {
                int colon = gameServer.LastIndexOf(':');
                netConfig.host = gameServer.Substring(0, colon);
                netConfig.port = int.Parse(gameServer.Substring(colon + 1));
                netConfig.useSsl = false;
            }

            // A new login gets a new ticket: until then, nothing goes out on the old one.
            Services.Authentication = null;
            LoginInProgress = true;
            Services.StartCoroutine(ConnectAndAuthenticate(loginConfig.loginBy, loginCallback));
        }

        private IEnumerator ConnectAndAuthenticate(LoginBy loginBy, Action<LoginResult> loginCallback)
        {
            if (!Services.Connected)
            {
                Services.Connect();
                while (Services.HasConnection && !Services.Connected)
                {
                    yield return null;
                }
            }

            if (!Services.Connected)
            {
                LoginInProgress = false;
                loginCallback(LoginResult.NoConnection);
                yield break;
            }

            if (Authenticator == null)
            {
                Authenticator = new Authenticator(UserService);
            }

            AuthResult auth = null;
            yield return Authenticator.Login(loginBy, result => auth = result);
            LoginInProgress = false;

            if (auth != null && auth.code == AuthResult.Code.Ok)
            {
                loginCallback(new LoginResult(LoginResult.Code.Online, auth.cinta, auth.clide));
            }
            else
            {
                Services.Disconnect(0f);
                loginCallback(new LoginResult(LoginResult.Code.Failed, null, null));
            }
        }

        public void OnNetworkConnected()
        {
            Logger.InfoCh(RpcServices.LOG_CH, "Connected to", Services.Config.NetConfig.host, Services.Config.NetConfig.port);
        }

        public void OnNetworkDisconnected()
        {
            Logger.InfoCh(RpcServices.LOG_CH, "Disconnected from", Services.Config.NetConfig.host);
        }

        public void OnNetworkError(NetworkErrorType errorType)
        {
            Logger.WarnCh(RpcServices.LOG_CH, "Network error", errorType, Services.Config.NetConfig.host, Services.Config.NetConfig.port);
        }

        public virtual void PopulateClientServerHeader(ClientServerMessageHeader header)
        {
        }

        /// <summary>The gateway's word on a reply: only an OK reply is handed to the service.</summary>
        public bool ReceiveServerClientHeader(ServerClientMessageHeader header)
        {
            if (header.timestamp > 0)
                ServerTime.Instance.SetCurrentTime(header.timestamp);

            if (header.status == GatewayStatus.GW_OK)
            {
                if (App.HasProfile)
                    App.Instance.Profile.StopMaintenanceMode();

                return true;
            }

            if (header.status == GatewayStatus.GW_MAINTENANCE)
            {
                Logger.WarnCh(RpcServices.LOG_CH, "Gateway in maintenance, reply", header.tokenid, "dropped");
                if (App.HasProfile)
                    App.Instance.Profile.StartMaintenanceMode();
                // Logged out while the gateway is down: the network logs in again after its interval until it is back.
                Services.Disconnect(0f);
            }
            else
            {
                Logger.ErrorCh(RpcServices.LOG_CH, ErrorCodes.SocketGatewayError, "Gateway error", header.status);
            }

            return false;
        }

        public void ReceivedUnhandledError(RpcError error)
        {
            Logger.ErrorCh(RpcServices.LOG_CH, ErrorCodes.Network, "Unhandled rpc error", error.code, error.message);
        }
    }
}
