/*
 * Keeps saved quick logins in a JSON file under the persistent data path and picks connection
 * settings for each login attempt. Entries are ordered newest-first by lastUsed, and each change
 * is written back to disk at once. Login routes by the start mode held in the environment
 * delegate. The online paths build a LoginConfig from the default or from a saved entry, let a
 * custom host override the environment's, and pass it to the connection provider.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using JsonFx.Json;

public class LoginManager : IEnvLogins {
	public QuickLogin[] QuickLogins = new QuickLogin[0];

	private string QuickLoginInfos = UnityEngine.Application.persistentDataPath + "/l.info";

	private IConnectionProvider ConnectionProvider;
	private IEnvLogins EnvLoginDelegate;
	private Authenticator _authenticator;

	public Authenticator Authenticator {
		get {
			return _authenticator;
		}
	}

	private const int MAX_LOGINS = 100;

	public LoginManager(IConnectionProvider connectionProvider, IEnvLogins envLogins, UserService userService) {
		ConnectionProvider = connectionProvider;
		EnvLoginDelegate = envLogins;
		_authenticator = new Authenticator(userService);

		// Only the cinta provider starts enabled; UsernameLogin switches the username provider on
		// and AutoLogin switches it back off.
		_authenticator.CintaProvider.Enabled = true;
		_authenticator.UsernameProvider.Enabled = false;

		if (File.Exists(QuickLoginInfos)) {
			QuickLogins = JsonReader.Deserialize<QuickLogin[]>(File.ReadAllText(QuickLoginInfos));

			SortByLastUsed();
		}
	}

	public void Save() {
		// Trims from the end down to MAX_LOGINS entries, which drops the least recently used when
		// the array is sorted; for example, 103 entries remove indexes 102, 101 and 100.
		for (int i = QuickLogins.Length - 1; i >= MAX_LOGINS; i--) {
			if (QuickLogins.Length > MAX_LOGINS) {
				ArrayUtils.RemoveIndexFromArray(ref QuickLogins, i);
			}
		}

		File.WriteAllText(QuickLoginInfos, JsonWriter.Serialize(QuickLogins));
	}

	private void SortByLastUsed() {
		// Compares login2 to login1, giving descending order so the most recent login sits at
		// index 0.
		Array.Sort(QuickLogins, (QuickLogin login1, QuickLogin login2) => login2.lastUsed.CompareTo(login1.lastUsed));
	}

	public void AddLogin(QuickLogin login) {
		// Matches by QuickLogin.Equals, so a duplicate only refreshes the stored entry's lastUsed
		// instead of adding a second copy.
		var foundLogin = ArrayUtils.Find(QuickLogins, (quickLogin) => {
			return quickLogin.Equals(login);
		});

		if (foundLogin == null) {
			foundLogin = login;
			ArrayUtils.AddToArray(ref QuickLogins, foundLogin);
		}

		foundLogin.lastUsed = DateTime.Now;

		SortByLastUsed();

		Save();
	}

	public void DeleteLogin(QuickLogin login) {
		ArrayUtils.RemoveFromArray(ref QuickLogins, login);

		Save();
	}

	public void DeleteAllLogins() {
		QuickLogins = new QuickLogin[0];

		Save();
	}

	public void Login(Action<LoginResult> loginCallBack) {
		switch (StartMode) {
			case LoginStartMode.Offline:
				OfflineMode(loginCallBack);
				break;
			case LoginStartMode.Mock:
				OfflineMode(loginCallBack);
				break;
			case LoginStartMode.DevLogin:
				loginCallBack(LoginResult.ShowDevLogin);
				break;
			default:
				AutoLogin(loginCallBack);
				break;
        }
	}

	public void OfflineMode(Action<LoginResult> loginCallBack) {
		loginCallBack(LoginResult.OfflineMode);
	}

	public void Mock(Action<LoginResult> loginCallBack) {
		loginCallBack(LoginResult.Mock);
	}

	public void AutoLogin(Action<LoginResult> loginCallBack) {
		// Writes through to the environment delegate, so later Login calls take the default online
		// branch.
		StartMode = LoginStartMode.Online;

		_authenticator.UsernameProvider.Enabled = false;

		LoginConfig login = EnvLoginDelegate.DefaultLogin;

		// A saved entry whose cinta equals the provider's stored cinta supplies the environment;
		// EnvironmentLogins must contain that environment, or the dictionary lookup throws.
		if (_authenticator.CintaProvider != null &&
			_authenticator.CintaProvider.Enabled &&
			!string.IsNullOrEmpty(_authenticator.CintaProvider.Cinta)) {
			QuickLogin foundLogin = ArrayUtils.Find(QuickLogins, l => l.cinta == _authenticator.CintaProvider.Cinta);

			if (foundLogin != null) {
				login.environment = foundLogin.environment;
				login.loginBy = pelvotro.rpc.userservice.LoginBy.UNKNOWN;

				LoginConfig environmentLogin = EnvironmentLogins[login.environment];
				login.host = environmentLogin.host;
				login.port = environmentLogin.port;
				login.useSsl = environmentLogin.useSsl;

				if (foundLogin.isCustom) {
					login.host = foundLogin.customLogin.host;
					login.port = foundLogin.customLogin.port;
					login.useSsl = foundLogin.customLogin.useSsl;
				}
			}
		}

		// Only a SocketException thrown synchronously by Connect becomes NoConnection; other
		// exceptions reach the caller.
		try {
			ConnectionProvider.Connect(login, loginCallBack);
		} catch (SocketException e) {
			Logger.InfoCh("comms", "Exception trying to connect: ", e.SocketErrorCode, e.Message);
			loginCallBack(LoginResult.NoConnection);
		}
	}

	public void NewInstall(Action<LoginResult> loginCallBack) {
		// Cleared before AutoLogin so no saved entry can match the cinta and the default login is
		// used.
		_authenticator.CintaProvider.Cinta = null;
		_authenticator.UsernameProvider.Username = null;

		AutoLogin(loginCallBack);
	}

	public void UsernameLogin(QuickLogin login, Action<LoginResult> loginCallBack) {
		_authenticator.CintaProvider.Cinta = login.cinta;
		_authenticator.UsernameProvider.Enabled = true;
		_authenticator.UsernameProvider.Username = login.username;

		login.lastUsed = DateTime.Now;
		Save();

		LoginConfig loginConfig = new LoginConfig();
		loginConfig.environment = login.environment;
		loginConfig.loginBy = pelvotro.rpc.userservice.LoginBy.UNKNOWN;
		LoginConfig environmentLogin = EnvironmentLogins[login.environment];
		loginConfig.host = environmentLogin.host;
		loginConfig.port = environmentLogin.port;
		loginConfig.useSsl = environmentLogin.useSsl;
		if (login.isCustom) {
			loginConfig.host = login.customLogin.host;
			loginConfig.port = login.customLogin.port;
			loginConfig.useSsl = login.customLogin.useSsl;
		}

		// The server may return a different cinta; it is stored on the entry so a later AutoLogin
		// can match it.
		ConnectionProvider.Connect(loginConfig, (result) => {
			if (login.cinta != result.cinta) {
				login.cinta = result.cinta;
				Save();
			}

			loginCallBack(result);
		});
	}

    public IEnumerator Authenticate(pelvotro.rpc.userservice.LoginBy loginBy, Action<AuthResult> authResult) {
        // Returns the enumerator unstarted; the caller has to run it as a coroutine for the login
        // to happen.
        return _authenticator.Login(loginBy, authResult);
    }

	// IEnvLogins Implementation
	public LoginStartMode StartMode {
		get {
			return EnvLoginDelegate.StartMode;
		}
		set {
			EnvLoginDelegate.StartMode = value;
		}
	}
	public LoginConfig DefaultLogin {
		get {
			return EnvLoginDelegate.DefaultLogin;
		}
	}
	public Dictionary<string, LoginConfig> EnvironmentLogins {
		get {
			return EnvLoginDelegate.EnvironmentLogins;
		}
	}

	public void ResetQuickLoginCintas() {
		// Without a cinta no entry can match in AutoLogin, so the next automatic login falls back
		// to the default config.
		foreach (QuickLogin quickLogin in QuickLogins) {
			quickLogin.cinta = null;
		}

		Save();
	}

	public void TearDown() {
		_authenticator.Cancel();
	}
}
