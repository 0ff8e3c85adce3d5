/*
 * Sets up the game's RPC communications. The base SAComms is built from a config drawn from
 * GameConfigHandler's network settings, and the game and CMS services are then registered on it.
 * StartLogin creates a LoginManager, makes its authenticator the active one and logs in. Depending
 * on the result, it then either shows the developer login dialog or records a quick login.
 */
using pelvotro.network;
using pelvotro.pangolin.config;
using pelvotro.rpc;
using DevHelpers;
using pangolin;

namespace pelvotro.pangolin
{
    public class PangolinComms : SAComms
    {
        public GameService GameService { get; private set; }
        public PangolinCmsService CMSService { get; private set; }

        /// <summary>
        /// DefaultRPCServicesConfig runs inside the base initializer, before this constructor body,
        /// so GameConfigHandler data must already be loaded when a PangolinComms is created.
        /// </summary>
        public PangolinComms()
            : base( DefaultRPCServicesConfig() )
		{
			Services.Register( GameService = new GameService() );
			Services.Register( CMSService = new PangolinCmsService() );
        }

        public override string AppVersion
        {
            get { return "1.43.1.6360"; }
        }
        
        public bool IsAuthenticated
        {
            // Gives false rather than throwing while the services or the authentication service
            // are not set.
            get { return Services != null && Services.Authentication != null && Services.Authentication.Authorised; }
        }

	    private static RpcServicesConfig DefaultRPCServicesConfig()
		{
            NetworkConfig networkConfig = GameConfigHandler.Instance.Data.NetworkConfig;

			return new RpcServicesConfig {
				AutoPauseResume          = true,
				DefaultSecondsGivenToPause = 10f,
				Mocked                   = false,

				NetConfig = new NetworkConfiguration {

                    connectionTimeout   = networkConfig.connectionTimeout,
                    responseTimeout     = networkConfig.responseTimeout,
                    keepAliveTimer      = networkConfig.keepAliveTimer,
                    soReadTimeout       = networkConfig.soReadTimeout,
                    soWriteTimeout      = networkConfig.soWriteTimeout,
                    timeTravelTolerance = networkConfig.timeTravelTolerance,
                    retryCount          = 0,
                    retryWaitTime       = 333,
 
                    logger = new PangolinNetworkLoggable()
				}
			};
		}
        
        private LoginManager loginManager;

        /// <summary>
        /// Each call replaces loginManager, which HandleShowDevLogin later hands to the dialog.
        /// LoginPrefs.Start is set before Login runs.
        /// </summary>
        public void StartLogin(LoginPrefs.StartMode startMode, AuthProvider[] authProviders)
        {
            loginManager = new LoginManager(this, AppConfig.EnvLogins, UserService);
            LoginPrefs.Start = startMode;
            Authenticator = loginManager.Authenticator;
            loginManager.Login(result =>
            {
                if (result == LoginResult.ShowDevLogin)
                    HandleShowDevLogin();
                else if (result.code == LoginResult.Code.Online)
                    loginManager.AddLogin(new QuickLogin { environment = loginManager.DefaultLogin.environment, cinta = result.cinta }); // for the developer's quick login
            });
        }

        private void HandleShowDevLogin()
        {
            DevLoginDialog.Show(loginManager);
        }
	}

    /// <summary>
    /// Routes network log lines to the "comms" channel, with errors logged as warnings.
    /// </summary>
    public class PangolinNetworkLoggable : INetworkLoggable
    {
        void INetworkLoggable.LogNetwork( string message )
        {
            Di.InfoCh( "comms", message );
        }

        void INetworkLoggable.LogNetworkError( string message )
        {
            Di.WarnCh( "comms", message );
        }
    }
}
