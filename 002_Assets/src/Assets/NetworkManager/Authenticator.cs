/*
 * Runs a login against the user service: each credential provider loads its stored credentials,
 * all of them write into one login command, and that command is executed as a coroutine. The
 * returned ticket decides the outcome. A cinta that differs from the stored one is kept and raises
 * OnNewSetup. A non-empty Clide gives an Ok result plus OnAuthenticated; otherwise OnAuthFailure
 * fires and the result is Failed. Only one command is tracked at a time, and starting a login
 * cancels the previous one.
 */
using System.Collections;
using Fabric.Core;
using TorviNex.NetLib.Utils;

public class Authenticator {
    public delegate void OnNewDeviceHandler();

    public event OnNewDeviceHandler OnNewSetup;
    public event System.Action<string> OnAuthenticated;
    public event System.Action OnAuthFailure;
    public const string LOG_CH = "auth";
    UserService UserService;

    public CintaProvider CintaProvider;
    public UsernameProvider UsernameProvider;

    /// <summary>
    /// Fixed order in which the providers load credentials and populate the command; it is built
    /// once in the constructor from the two public providers.
    /// </summary>
    readonly AuthTokenProvider[] providers;

    AllInOneLoginCommand loginCommand;

    public Authenticator(UserService userService) {
        UserService = userService;

        CintaProvider = new CintaProvider();
        UsernameProvider = new UsernameProvider();
        providers = new AuthTokenProvider[]
        {
            CintaProvider,
            UsernameProvider
        };
    }

    public IEnumerator Login(pelvotro.rpc.userservice.LoginBy loginBy, System.Action<AuthResult> authCallback) {
        // The previous command is cancelled only if it already has a call status; otherwise it is
        // simply replaced below.
        Cancel();

        loginCommand = new AllInOneLoginCommand();
        loginCommand.LoginBy = loginBy;

        yield return PopulateProviderTokens(loginCommand);

        yield return UserService.ExecuteCoroutine(loginCommand);

        Logger.InfoCh(LOG_CH, "login complete ", GetHashCode(),
            (loginCommand.CallStatus != null ? loginCommand.CallStatus.Status.ToString() : "no call status"));

        // The ticket's cinta is stored before the result is reported, so a later login offers it;
        // an empty or unchanged cinta leaves the stored one alone.
        if (loginCommand.AuthTicket != null &&

            !string.IsNullOrEmpty(loginCommand.AuthTicket.Cinta) &&
            loginCommand.AuthTicket.Cinta != CintaProvider.Cinta) {
            Logger.InfoCh(LOG_CH, "new cinta");
            CintaProvider.Cinta = loginCommand.AuthTicket.Cinta;
            if (OnNewSetup != null) {
                OnNewSetup();
            }
        }

        if (loginCommand.AuthTicket != null &&

            !string.IsNullOrEmpty(loginCommand.AuthTicket.Clide)) {
            if (OnAuthenticated != null) {
                OnAuthenticated(loginCommand.AuthTicket.Clide);
            }
            authCallback(new AuthResult(AuthResult.Code.Ok, loginCommand.AuthTicket.Cinta, loginCommand.AuthTicket.Clide));
        } else {
            if (OnAuthFailure != null) {
                OnAuthFailure();
            }
            authCallback(new AuthResult(AuthResult.Code.Failed, null, null));
        }

        yield break;
    }

    IEnumerator PopulateProviderTokens(AllInOneLoginCommand loginCommand) {
        foreach (var provider in providers) {
            UserService.Parent.StartProfiledCoroutine("LoadCredentials", provider.LoadCredentials());
        }

        var tokensReady = false;
        // Polls once per frame until no provider reports LoadingCredentials, so Populate never
        // runs against half-loaded credentials.
        while (!tokensReady) {
            // check if all providers have finished loading credentials
            var loading = ArrayUtils.FindAll(providers, provider => provider.LoadingCredentials);
            if (loading.Length == 0) {
                tokensReady = true;
            } else {
                yield return null;
            }
        }

        // once credentials are available, populate them on the request
        foreach (var provider in providers) {
            provider.Populate(loginCommand);
        }
    }

    /// <summary>
    /// Cancel a login if it's in progress.
    /// </summary>
    public void Cancel() {
        if (loginCommand != null && loginCommand.CallStatus != null) {
            Logger.WarnCh(LOG_CH, "Cancelling login");
            loginCommand.CallStatus.Cancel();
            loginCommand = null;
        }
    }
}
