using UnityEngine;
using System.Collections.Generic;

public static class AppConfig
{
	/// <summary>
	/// The app name.  Used for Notifications (and some other services) when starting up.
	/// </summary>
	public const string APP_NAME = "Fastlane: Road to Revenge";
	
	/// <summary>
	/// The current version of the game.  Should be 4 numerical parts: Major.Minor.Release.Build.
	/// </summary>
	public const string APP_VERSION = "1.39.1.5667";

	/// <summary>
	/// The Fyber application ID for iOS.  MUST be correct for Fyber plugin.
	/// </summary>
	public const string FYBER_APPID_IOS = "YOUR_FYBER_APPID_IOS";
	
	/// <summary>
	/// The Fyber application ID for Android.  MUST be correct Fyber plugin active.
	/// </summary>
	public const string FYBER_APPID_ANDROID = "YOUR_FYBER_APPID_ANDROID";
	
	/// <summary>
	/// Fyber security token for iOS
	/// </summary>
	public const string FYBER_SECURITYTOKEN_IOS = "YOUR_FYBER_SECURITYTOKEN_IOS";

	/// <summary>
	/// Fyber security token for Android
	/// </summary>
	public const string FYBER_SECURITYTOKEN_ANDROID = "YOUR_FYBER_SECURITYTOKEN_ANDROID";
	
	/// <summary>
	/// The Fyber UnityAds ID for iOS.
	/// </summary>
	public const string FYBER_UNITYADS_IOS = "YOUR_FYBER_UNITYADS_IOS";
	
	/// <summary>
	/// The Fyber UnityAds ID for Android.
	/// </summary>
	public const string FYBER_UNITYADS_ANDROID = "YOUR_FYBER_UNITYADS_ANDROID";
	
	/// <summary>
	/// Google Play Public Key.  Can be viewed in the Google Play Developer Console.
	/// This is used for locking Google Play IAP purchase verification down to just your app (APK)
	/// </summary>
	public const string GOOGLE_PLAY_PUBLIC_KEY =
		"YOUR_GOOGLE_PLAY_PUBLIC_KEY";

	// -----------------------------------------------------------
	//	Analytics AppIDs
	// -----------------------------------------------------------
	
	/// <summary>
	/// Heap Analytics iOS App Id
	/// </summary>
	public const string ANALYTICS_APP_ID_IOS = "YOUR_ANALYTICS_APP_ID_IOS";
	
	/// <summary>
	/// Heap Analytics Android App Id
	/// </summary>
	public const string ANALYTICS_APP_ID_ANDROID = "YOUR_ANALYTICS_APP_ID_ANDROID";
	
	/// <summary>
	/// Kinesis AppId
	/// </summary>
	public const string KINESIS_APP_ID = "YOUR_KINESIS_APP_ID";
	
	/// <summary>
	/// Kinesis Identity Pool Id
	/// </summary>
	public const string KINESIS_IDENTITY_POOL_ID = "YOUR_KINESIS_IDENTITY_POOL_ID";
	
	/// <summary>
	/// If true, AppsFlyer will be used.  For safety it may need to be disabled for specific markets, such as CN.
	/// </summary>
	public static readonly bool APPSFLYERENABLED = true;

	// ------------------------------------------------------------
	// JBConsole
	// ------------------------------------------------------------
	public const bool JBCONSOLE_ENABLED_WITH_PASSWORD = false;
	public const bool JBCONSOLE_REDUCED_COMMANDS = true;

	/// <summary>
	/// The UnityAds game ID for iOS.  MUST be correct for UnityAds plugin.
	/// </summary>
	public const string UNITYADS_GAMEID_IOS = "YOUR_UNITYADS_GAMEID_IOS";

	/// <summary>
	/// The UnityAds game ID for Android.  MUST be correct UnityAds plugin active.
	/// </summary>
	public const string UNITYADS_GAMEID_ANDROID = "YOUR_UNITYADS_GAMEID_ANDROID";

	// ENVIRONMENT AND SERVER INFO CONFIGS
	// These are internal settings.  I.E. AppConfig.Selected.[data_item].
	// These are set up by default for normal environment changes.   See EnvConfig.cs for all settings available.
	public static Dictionary<string, EnvConfig> envConfigs = new Dictionary<string, EnvConfig>();
	public const string DEFAULT_ENVIRONMENT = "prod";
	// -------------------------------------------------------

	public static EnvLogins EnvLogins = new EnvLogins ();

	/// <summary>
	/// Returns the config for the stored environment. If the stored name is not registered, it is
	/// overwritten with DEFAULT_ENVIRONMENT, so the bad value does not come back on the next
	/// launch. This relies on the default entry always being registered.
	/// </summary>
	public static EnvConfig Selected()
	{
		var env = EnvironmentPrefs.environment;
		if (!envConfigs.ContainsKey (env))
		{
			EnvironmentPrefs.environment = env = DEFAULT_ENVIRONMENT;
		}
		return envConfigs [env];
	}
	
	/// <summary>
	/// Fills envConfigs before any member of AppConfig is first used, so Selected() and EnvLogins
	/// never see an empty table.
	/// </summary>
	static AppConfig()
	{
		InitEnvConfigs ();
	}

	public static void InitEnvConfigs()
	{
		Debug.LogFormat ("APP_NAME={0}", APP_NAME);
		Debug.LogFormat ("APP_VERSION={0}", APP_VERSION);
		Debug.LogFormat ("DEFAULT_ENVIRONMENT={0}", DEFAULT_ENVIRONMENT);

		// Clearing first lets this run again without leaving stale entries behind.
		envConfigs.Clear ();
		
		// CHANGE ENVIRONMENT AND SERVER INFO HERE
		AddEnvironment (new EnvConfig ()
		{
			Login = new LoginConfig()
			{
				environment = "local", // location of the environment
				host  = "localhost",
				port  = 8000,
				useSsl = false,
			},
			logEnv = "int",
			group = "test",
		});
		// This shares its host with "dev" below. They stay separate entries because the key is
		// Login.environment, not the host.
		AddEnvironment (new EnvConfig ()
		{
			group = "test",
			logEnv = "int",
			Login = new LoginConfig ()
			{
				environment = "int",
				host = "gateway.int.pangolin.labs.example",
			},
		});
		AddEnvironment (new EnvConfig ()
		{
			group = "test",
			logEnv = "int",
			Login = new LoginConfig ()
			{
				environment = "dev", 
				host = "gateway.int.pangolin.labs.example",
			},
		});
		AddEnvironment (new EnvConfig ()
		{
			group = "test",
			logEnv = "staging",
			Login = new LoginConfig ()
			{
				environment = "staging", 
				host = "gateway.staging.pangolin.labs.example",
			},
		});
		AddEnvironment (new EnvConfig ()
		{
			group = "test",
			logEnv = "loc",
			Login = new LoginConfig ()
			{
				environment = "loc",
				host = "gateway.loc.pangolin.labs.example",
			},
		});
		AddEnvironment (new EnvConfig ()
		{
			group = "test",
			logEnv = "review",
			Login = new LoginConfig ()
			{
				environment = "review",
				host = "gateway.review.pangolin.labs.example",
			},
		});

		AddEnvironment (new EnvConfig ()
		{
			group = "test",
			logEnv = "external",
			Login = new LoginConfig ()
			{
				environment = "external",
				host = "gateway.external.pangolin.labs.example",
			},
		});

		AddEnvironment (new EnvConfig ()
		{
			group = "test",
			logEnv = "preprod",
			Login = new LoginConfig ()
			{
				environment = "preprod",
				host = "gateway.preprod.pangolin.labs.example",
			},
		});

		AddEnvironment (new EnvConfig ()
		{
			group = "test",
			logEnv = "prodtest",
			Login = new LoginConfig ()
			{
				environment = "prodtest",
				host = "gateway.review.pangolin.labs.example",
			},
		});
		
		// Group is left unset, so it keeps EnvConfig's default "live". This entry must stay,
		// because Selected() and DefaultLogin index by DEFAULT_ENVIRONMENT and would throw
		// KeyNotFoundException without it.
		AddEnvironment (new EnvConfig ()
		{
			logEnv = DEFAULT_ENVIRONMENT,
			Login = new LoginConfig ()
			{
				environment = DEFAULT_ENVIRONMENT,
				host = "gateway.pangolin.grid.example"
			},
		});
	}
	
	/// <summary>
	/// Entries are keyed by Login.environment, so Login must be non-null. A second entry with the
	/// same name replaces the first.
	/// </summary>
	public static void AddEnvironment(EnvConfig envConfig)
	{
		envConfigs[envConfig.Login.environment] = envConfig;
	}
	
	/// <summary>
	/// The minimum version is inclusive and the maximum is exclusive. For example, min 1.39.0 with
	/// max 1.40.0 accepts 1.39.1.5667, while a max of 1.39.1.5667 rejects it.
	/// </summary>
	public static bool IsConfigCompatibleWithApp(this pelvotro.pangolin.config.GameConfig config)
	{
		return (VersionCompare.Compare(APP_VERSION, config.minimumClientVersion) >= 0 && VersionCompare.Compare(APP_VERSION, config.maximumClientVersion) < 0);
	}

	public static bool IsConfigCompatibleWithApp(this pelvotro.sharedlang.LangConfig config)
	{
		return (VersionCompare.Compare(APP_VERSION, config.minimumClientVersion) >= 0 && VersionCompare.Compare(APP_VERSION, config.maximumClientVersion) < 0);
	}
}

/*
 * EnvLogins are a mix of Environment-related configs and Log-in specific configs.
 */
public class EnvLogins : IEnvLogins
{
	public EnvLogins() {}
	
	/// <summary>
	/// This is persisted through DeviceSettings, so it survives restarts. IsStartOffline below is
	/// held in memory only.
	/// </summary>
	public LoginStartMode StartMode 
	{
		set { DeviceSettings.StartMode = value; }
		get { return DeviceSettings.StartMode; }
	}
	
	public bool IsStartOffline { get; set;}
	
	/// <summary>
	/// Each read builds a new dictionary, so adding or removing keys here does not touch
	/// envConfigs. The LoginConfig objects are the same shared instances.
	/// </summary>
	public Dictionary<string, LoginConfig> EnvironmentLogins {
		get {
			var dict = new Dictionary<string, LoginConfig>();
			foreach (var pair in AppConfig.envConfigs) 
			{
				dict[pair.Key] = pair.Value.Login;
			}
			return dict;
		}
	}
	
	public LoginConfig DefaultLogin
	{
		get { return AppConfig.envConfigs[AppConfig.DEFAULT_ENVIRONMENT].Login; }
	}
}
