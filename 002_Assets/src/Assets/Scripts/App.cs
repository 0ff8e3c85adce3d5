/*
 * App is a persistent MonoBehaviour singleton that boots the game and then coordinates menus and
 * races. Its Start coroutine runs startup in a fixed order: splash, cached config checks, terms
 * acceptance, services, profile load or dev login, network, precaching and then the main menu,
 * holding on a loading screen while account recovery runs and finally reporting startup timings.
 * Two SequenceRunners stay paused until GotoMenuTask has built the menu; StartNewGameTask and
 * GameEnded pause them again around races. A race loads a blank scene and spawns a GameRunner, and
 * GameEnded applies the race rewards and goes back to the menu by the same menu path. Update and
 * LateUpdate refresh the profile and save it only while no race is running, and bus events, deep
 * links and ban info raise dialogs in between.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;
using System.IO;
using pelvotro.eventbus;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.iap;
using pelvotro.pangolin.model;
using pelvotro.pangolin.ui;
using pelvotro.pangolin.ui.transitions;
using pelvotro.unityui;
using pangolin.Utility;

public class App : MonoBehaviour
{
    
    /// <summary>
    /// When false, GotoMainMenu discards queued server config loaders in the editor instead of
    /// applying them; outside the editor they are always applied.
    /// </summary>
    public static bool UseServerCMSInEditor;
    
    /// <summary>
    /// Startup timestamps in seconds from Time.realtimeSinceStartup; Start turns their differences
    /// into the "appstart" performance report.
    /// </summary>
    private float awakeTime = 0;
    private float splashStart = 0;
    private float splashFinish = 0;
    private float startupTaskFinished = 0;

    /// <summary>
    /// Set by StartNewGame and GameReady; their difference is reported as game_startup_time.
    /// </summary>
    private float startNewGameStarted = 0;
    private float startNewGameFinished = 0;
    
    public PlayerProfileUtil ProfileUtil;

    
    
    public string FakeGameConfigVersionForServer;
    public string FakeLangConfigVersionForServer;

    
    public SAStereoNS.SAStereo Stereo;

    public GlobalLeaderboardModel GlobalLeaderboard;
    
    /// <summary>
    /// Both runners are activated on CoroutineRunner during Start but left paused, so queued tasks
    /// such as the shop deep link or holiday menu wait until GotoMenuTask unpauses them.
    /// </summary>
    public readonly SequenceRunner SequenceRunner = new SequenceRunner();
    public readonly SequenceRunner TutorialSequenceRunner = new SequenceRunner();
    
    public readonly EventBus Bus = new EventBus("Master");

    /// <summary>
    /// Drained by GotoMainMenu, which applies or discards every loader and then clears the queue.
    /// </summary>
    public readonly Queue<ConfigLoader> PendingConfigLoaders = new Queue<ConfigLoader>();
    
    private bool isStartingGame;
    
    /// <summary>
    /// Milliseconds spent loading each precached path; a path loaded twice keeps only its last
    /// duration.
    /// </summary>
    Dictionary<string, float> PrecacheDurations = new Dictionary<string, float>();

    /// <summary>
    /// Flows StartOnboardingFlow has already fired in this App instance; nothing in this class
    /// removes entries, so a flow's phases are fired at most once per instance.
    /// </summary>
    private readonly List<OnboardingFlowTemplate> ActiveOnboardingFlows = new List<OnboardingFlowTemplate>();

    public App()
    {
    }
    
    public static App Instance
    { 
        get
        {
            // Null until Start has run past its first frame, and null again after Restart.
            return _instance;
        }
    }
    
    public RootUI RootUI { get; private set; }
    public IPangolinCoroutineRunner CoroutineRunner { get; private set; }
    public RewardHandler RewardHandler { get; private set; }
    

    public PlayerProfile Profile
    {
        get {
            // Null whenever ProfileUtil has not been created yet, so callers during early startup
            // must check for null.
            return ProfileUtil != null ? ProfileUtil.Profile : null;
        }
    }

    public static bool HasProfile
    {
        get {
            // Static check that can be called before App exists; it is false until Start has
            // created ProfileUtil and a profile is loaded.
            return Instance != null && Instance.ProfileUtil != null && Instance.Profile != null;
        }
    }

    public Radio RadioManager { get; private set; }
    public Sound Sound { get; private set; }
    public NetworkManager Network { get; private set; }
    public AppHolidays Holidays { get; private set; }
    /// <summary>
    /// Reads through RootUI, which only exists once Start has instantiated the RootUI prefab.
    /// </summary>
    public PangolinUITransitions Transitions { get { return RootUI.Transitions; } }
    public IAds Ads { get; set; }
    
    /// <summary>
    /// True from StartNewGameTask creating the runner until GameEnded clears it; Update and
    /// LateUpdate skip profile work while it is true.
    /// </summary>
    public bool IsGameActive { get { return gameRunner != null; } }
    public GameObject RadioView { get; private set; }
    public GameObject ResourcesView { get; private set; }
    public static float DPI { get; private set; }
    /// <summary>
    /// Screens taller than this are scaled down by CheckResolutionCap, keeping the aspect ratio.
    /// </summary>
    public const int MaxResolutionHeight = 1920;
    public RaceSettingOverrides RaceOverrides { get; set; }
    /// <summary>
    /// Each read goes through AddMissingComponent on this object, so the getter returns a component
    /// from this GameObject rather than a cached field.
    /// </summary>
    public AppRace Race { get { return gameObject.AddMissingComponent<AppRace>(); } }
    /// <summary>
    /// Uses Unity's object truth test, so a destroyed or unset runner falls back to the runner held
    /// by AppRace.
    /// </summary>
    public GameRunner GameRunner { get { return gameRunner ? gameRunner : Race.GameRunner; } }
    
    public SplashDialog SplashScreen { get; private set; }

    protected void Awake()
    {
        // _instance is only assigned in Start, so this guard catches a second App created after an
        // earlier one has finished its first frame.
        if (_instance != null)
        {
            Debug.LogError("You already have an App object!");
            Destroy(gameObject);
            return;
        }

        // App must outlive LoadBlank and every other scene load, since it owns the UI root,
        // network and profile.
        DontDestroyOnLoad(gameObject);
        awakeTime = Time.realtimeSinceStartup;
    }

    /// <summary>
    /// Reduces the resolution of the game if it is too high
    /// </summary>
    private static void CheckResolutionCap()
    {
        // DPI is kept in step with any resolution change below, so UI sizing based on it still
        // matches the physical screen.
        DPI = Screen.dpi;
        if (Screen.height > MaxResolutionHeight)
        {
            int width = Screen.width;
            int height = Screen.height;
            // Example: a 1440x2560 screen gives ratio 0.5625, targetWidth round(1920*0.5625)=1080
            // and factor 1080/1440=0.75, so the game runs at 1080x1920 and DPI is multiplied by
            // 0.75.
            float ratio = width / (float)height;
            int targetHeight = MaxResolutionHeight;
            int targetWidth = Mathf.RoundToInt(MaxResolutionHeight * ratio);
            float factor = targetWidth / (float)width;
            Screen.SetResolution(targetWidth, targetHeight, true);
            DPI = DPI * factor;
        }
    }

    private IEnumerator Start()
    {
        #pragma warning disable 618
        Logger.LogCh("startup", "StartupTask starting");
        // Waiting one frame lets every object's Awake and the first Start calls settle before
        // startup begins.
        yield return null;
        
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 60;
        splashStart = Time.realtimeSinceStartup;
        // Flag file that keeps a ban across launches; CheckForBanned reads it and OnBanInfo writes
        // or deletes it.
        bannedFilePath = Application.persistentDataPath + "/extra.info";

        // The singleton is published here, before any other subsystem is built, because many of
        // the calls below reach back through App.Instance.
        _instance = this;

        CheckResolutionCap();
        Screen.orientation = ScreenOrientation.Portrait;

        LogSetup.Init();
        
        var rootPrefab = Resources.Load("RootUI") as GameObject;
        RootUI = Instantiate(rootPrefab).GetComponentInChildren<RootUI>();
        // The splash sits on the overlay layer and stays open through startup; GotoMenuTask uses
        // its presence to skip the usual loading transition.
        SplashScreen = RootUI.AddPrefabToLayer<SplashDialog>(Resources.Load<SplashDialog>("Transitions/Transition_Splash"), RootUI.OverlayLayer);
        while (SplashScreen != null && SplashScreen.TransitionIn.IsPlaying())
        {
            yield return null;
        }
        splashFinish = Time.realtimeSinceStartup;
        
        // Caches are refreshed before the config is loaded and before the terms flag below is
        // read.
        PlayerPrefKeys.RefreshCaches();
        StartupLoadConfig();
        
        float termsAndConditionsStart = Time.realtimeSinceStartup;
        // The dialog is shown again each time it closes without acceptance, so startup cannot
        // continue until the terms are accepted.
        while (!PlayerPrefKeys.TermsAcceptedValue)
        {
            var acceptDialog = RootUI.AddPrefabToLayer<BaseDialog>(
                Resources.Load<BaseDialog>("UIPrefabs/StartupTermsAcceptDialog"),
                RootUI.OverlayLayer
            );

            // Waits for both the close and its out transition before checking the flag again, so a
            // new dialog never overlaps the old one.
            while (!acceptDialog.IsClosed || acceptDialog.IsTransitioning)
            {
                yield return null;
            }
        }

        float termsAndConditionsEnd = Time.realtimeSinceStartup;
        // Time spent on the terms dialog is subtracted from the reported startup durations so a
        // slow reader does not inflate them.
        float termsAndConditionsDuration = termsAndConditionsEnd - termsAndConditionsStart;

        if (AppConfig.APPSFLYERENABLED && DeviceSettings.AppsFlyerEnabled)
        {
            AppsFlyerUtils.Start();
        }

        // The runner gets its own GameObject that survives scene loads; the sequence runners,
        // leaderboard, holidays, network and game tasks all run their coroutines on it.
        GameObject coroutineGo = new GameObject("CoroutineRunner", new Type[] { typeof(PangolinCoroutineRunner) });
        DontDestroyOnLoad(coroutineGo);
        CoroutineRunner = coroutineGo.GetComponent<PangolinCoroutineRunner>();
        GlobalLeaderboard = new GlobalLeaderboardModel(CoroutineRunner);

        // Runners are paused right after activation and stay paused until GotoMenuTask has shown
        // the menu.
        SequenceRunner.Activate(CoroutineRunner);
        SequenceRunner.Pause(true);
        TutorialSequenceRunner.Activate( CoroutineRunner );
        TutorialSequenceRunner.Pause( true );
        
        // The profile helper is created before leaderboard listeners, holidays and tutorials are
        // wired to the same bus.
        ProfileUtil = new PlayerProfileUtil(Bus);
        GlobalLeaderboard.SetupProfileUtilListeners();
        gameObject.AddMissingComponent<AppRace>(); // AppHolidays takes the race from its object when it wakes
        Holidays = gameObject.AddComponent<AppHolidays>();
        Holidays.Init(Bus, CoroutineRunner);
        gameObject.AddComponent<AppTutorial>().InitWithBus(Bus); // shows the phases of the onboarding flows App starts
        
        // The server time implementation is chosen once at startup from the feature flag.
        if (FeatureFlags.MonotonicClock) {
            ServerTime.Instance = new pelvotro.pangolin.time.MonotonicServerTime();
        }
        else {
            ServerTime.Instance = new pelvotro.servertime.BasicServerTime();
        }
        
        // Ensure registration time is set
        if (DeviceSettings.RegistrationTimestamp <= 0) {
            // Set only on the first run, when no timestamp is stored, as Unix milliseconds in UTC.
            DeviceSettings.RegistrationTimestamp = DateUtils.DateTimeToUnixMs(System.DateTime.UtcNow);
        }
        new DebugConsoleMenu().Initialize();

        // The ads object always exists so Ads is never null, but it is only initialised when video
        // ads are enabled.
        Ads = CreateVideoAds();
        if (FeatureFlags.VideoAds) {
            Ads.Init(CoroutineRunner);
        }
        
        PlayerAlliance.SetupAllianceRegistry();

        #pragma warning restore 618

        Logger.InfoCh( "startup", "StartupTask starting analytics" );
        
        // Application analytics are set up before any logger is added and before the session is
        // started further below.
        Analytics.ApplicationAnalytics = new PangolinApplicationAnalytics();
        PangolinAnalytics.Init();
        
        // The optional Kinesis Firehose logger is only added when the device setting enables it.
        if (DeviceSettings.KinesisFirehoseEnabled)
        {
            Analytics.AddLogger<KinesisFirehoseAnalyticsLogger, KinesisFirehoseAnalyticsLoggerSettings>(new KinesisFirehoseAnalyticsLoggerSettings()
            {
                AppId = "YOUR_ANALYTICS_APP_ID",
                RegionEndpoint = Amazon.RegionEndpoint.USEast1,
                IdentityPoolId = "YOUR_COGNITO_IDENTITY_POOL_ID",
                SendEventDispatchTimes = true,
                implementation = KinesisFirehoseAnalyticsLoggerSettings.KinesisImplementation.ServerProxy
            }, new PangolinObjectSchemaMapper());
        }
        
        Amazon.UnityInitializer uniIiInitializer = GameObject.FindObjectOfType<Amazon.UnityInitializer>();
        // Polls once per frame until an Amazon.UnityInitializer exists in the scene, and only then
        // sets the AWS HTTP client option.
        while (uniIiInitializer == null)
        {
            yield return null;
            uniIiInitializer = GameObject.FindObjectOfType<Amazon.UnityInitializer>();
        }

        Amazon.AWSConfigs.HttpClient = Amazon.AWSConfigs.HttpClientOption.UnityWebRequest;

        // Stays Online unless the dev login branch below switches it to DevLogin.
        LoginStartMode StartMode = LoginStartMode.Online;
        
        // Dev menu login: go directly to the chosen profile.
        if (PlayerPrefs.HasKey("DEV_LOGIN"))
        {
            // The dev login branch first syncs the current profile, then tears down that session
            // and starts a fresh one for the chosen account.
            Logger.InfoCh( "startup", "StartupTask starting dev login" );
            
            // Login isn't really a PlayerPref but it's the easiest way to pass a 1-time flag
            PlayerPrefs.DeleteKey("DEV_LOGIN");
            
            // The old profile is loaded and sent so pending changes are not lost when the session
            // is torn down.
            ProfileUtil.LoadFromDisk();
            Network = new NetworkManager();
            Network.Init(CoroutineRunner, Bus, StartMode);
            
            Network.ForceFlushAllPending();
            DateTime startWait = DateTime.UtcNow;
            // The flush wait is capped at five seconds; past that startup goes on and unsent
            // changes may be lost.
            TimeSpan waitTime = TimeSpan.FromSeconds(5);
            while (Network.IsForceFlushPending || Network.IsAwaitingResponses || !Network.HaveDoneInitialSync)
            {
                if (DateTime.UtcNow - startWait > waitTime)
                {
                    Logger.ErrorCh("startup", 8, "Dev logout network flush took too long, skipping. Recent profile changes may be lost if you log in to a new account now.");
                    break;
                }
                yield return null;
            }

            // The splash is closed before the session switch and set to null, so GotoMenuTask
            // later treats the menu as a normal transition.
            if (SplashScreen != null && !SplashScreen.IsClosed)
            {
                SplashScreen.Close();
                while (SplashScreen.TransitionOut.IsPlaying())
                {
                    yield return null;
                }
                SplashScreen = null;
            }
            
            // These will forcibly kill any prior login session
            Network.Teardown(Bus);
            // The new NetworkManager created here does not have OnBanInfo attached; only the
            // network created in the later branch gets that handler.
            Network = new NetworkManager();
            // Network.Init() will destroy the current profile
            // Make a new one to ALSO drop any references with callbacks
            ProfileUtil = new PlayerProfileUtil(Bus);

            StartMode = LoginStartMode.DevLogin;
            Network.Init(CoroutineRunner, Bus, StartMode);
            
            // Blocks startup until the new account's first sync is done, so the profile used below
            // belongs to that account.
            while (!Network.HaveDoneInitialSync)
            {
                yield return null;
            }
        }
        else
        {
            // The normal path loads the saved profile from disk; the network session is created
            // further below.
            ProfileUtil.LoadFromDisk();
        }
        
        // Disable multi-touch
        Input.multiTouchEnabled = false;

        // Sound is set up after the profile is loaded and caches are refreshed again.
        Sound = Sound.EnsureInitialized();
        PlayerPrefKeys.RefreshCaches();

        // iPhone builds get the stereo player parented to App; other platforms get the Radio
        // prefab, and SpawnPersistentUIs makes the same split for the UI.
        if (GetEffectiveRuntimePlatform() == RuntimePlatform.IPhonePlayer)
        {
            Stereo = SAStereoNS.SAStereo.CreateInstance();
            Stereo.transform.SetParent(transform, false);
        }
        else
        {
            var radioObj = Resources.Load<Radio>("Radio");
            RadioManager = Instantiate(radioObj);
            RadioManager.transform.SetParent(transform, false);            
        }
        

        // These listeners are tied to App's GameObject; GameStarted and GameEnded both watch
        // GameStateChange and each filter for their own transition.
        Bus.AddListener<GameReadyEvent>(GameReady, gameObject);
        Bus.AddListener<GameStateChange>(GameStarted, gameObject);
        Bus.AddListener<GameStateChange>(GameEnded, gameObject);
        Analytics.StartSession();
        // This dereferences Profile, so a profile must be loaded by this point on both startup
        // paths.
        Analytics.OnLoggedIn(Profile.LocalClide);
        
        GameConfigHandler gameConfigHandler = GameConfigHandler.Instance;
        // Removing before adding keeps at most one subscription of this handler from this code if
        // Start runs again after Restart.
        gameConfigHandler.ConfigChanged -= PangolinAnalytics.TrackConfigChange;
        gameConfigHandler.ConfigChanged += PangolinAnalytics.TrackConfigChange;
        PangolinAnalytics.TrackSessionStart();
        
        // Only the normal path gets here with no network; the dev login path already created and
        // initialised its own.
        if (Network == null)
        {
            Logger.InfoCh( "startup", "StartupTask starting network" );
            
            Network = new NetworkManager();
            Network.OnBanInfo += OnBanInfo;
            Network.Init(CoroutineRunner, Bus, StartMode);
        }
        pelvotro.social.ApeSocial.Init(new PangolinSocial(this), new PangolinSocial.Config());

        // Random loading screens come from config when the flag is on and the config has them;
        // otherwise one default wipe transition is registered.
        if (FeatureFlags.RandomLoadingScreens && gameConfigHandler.GlobalConfig.LoadingScreenConfig != null)
        {
            foreach (LoadingScreenTemplate loadingScreenTemplate in gameConfigHandler.GlobalConfig.LoadingScreenConfig.LoadingScreens)
            {
                GameObject loadingScreenGo = Resources.Load<GameObject>(loadingScreenTemplate.prefab);
                RootUI.RegisterRandomTransition(loadingScreenGo.GetComponent<SAUITransition>());
            }
        }
        else
        {
            GameObject wipeTransitionResource = Resources.Load<GameObject>("Transitions/WipeTransition_old");
            RootUI.Transitions.RegisterDefaultTransition(wipeTransitionResource.GetComponent<SAUITransition>());
        }

        // Registered under its own name so the recovery loading screen can be shown by name
        // further below.
        string recoveryTransition = "accountrecover";
        if (Network.AccountRecoveryInProgress)
        {
            GameObject wipeTransitionResource = Resources.Load<GameObject>("Transitions/WipeTransition_accountrecover");
            RootUI.Transitions.RegisterTransitionType(wipeTransitionResource.GetComponent<SAUITransition>(), recoveryTransition);
        }
        
        SAUITransitionLock transition = null;
        
        // RewardHandler gets App itself in Init, after the network and UI transitions are set up.
        RewardHandler = new RewardHandler();
        RewardHandler.Init(this);
        
        #pragma warning restore 618
        // Precaching runs before the menu task starts so menu, vehicle and weapon assets are
        // already loaded when first used.
        PrecacheCommonResources();
        Logger.LogCh("startup", "StartupTask start mode = ", StartMode);
        
        // StartMode is only ever Online or DevLogin in this method, so the menu task is started on
        // both paths.
        if (StartMode == LoginStartMode.Online || StartMode == LoginStartMode.DevLogin)
        {
            GotoMainMenu();
        }

        // These checks only append dialogs or sequences; they run after the menu task has started
        // and are shown as the UI allows.
        CheckForDeviceSupport();
        CheckForBanned();
        UpdateMaintenanceMode();

        // Runs again from GotoMenuTask; ActiveOnboardingFlows keeps a flow from firing its phases
        // twice.
        CheckOnboardingFlow();

        #pragma warning disable 618
        // Login time is recorded in local time, unlike the UTC registration timestamp.
        Profile.Stats.RegisterLoginTime(DateTime.Now);
        Profile.Subscriptions.TryClaimAnyReward();
        PangolinIAP.Initialise();
        // Deep links buffered before now are replayed here, once the profile and sequence runner
        // exist.
        SetupDeepLinkCallbacks();

        #pragma warning restore 618
        yield return null;

        // The session count is bumped one frame after the deep link and IAP setup.
        Profile.Stats.Add(StatType.Sessions, 1);
        #pragma warning restore 618

        yield return null;

        Logger.LogCh("startup", "StartupTask finished");

        // HandleGameEnd is added without an owner object, unlike the earlier listeners.
        Bus.AddListener<GameStateChange>(HandleGameEnd);
        Bus.AddListener<UserProfileReceived>(TriggerExternalPUrchaseOnProfileReceived);

        // While account recovery runs, the splash is closed and the recovery loading screen is
        // held over everything until recovery ends.
        if(Network.AccountRecoveryInProgress)
        {
            Logger.LogCh("startup", "Account recovery in progress, holding at loading screen");
            
            if (SplashScreen != null && !SplashScreen.IsClosed)
            {
                SplashScreen.Close();
                while (SplashScreen.TransitionOut.IsPlaying())
                {
                    yield return null;
                }
                SplashScreen = null;
            }

            transition = RootUI.Transitions.Show(recoveryTransition);
        }

        // Startup waits here for recovery to end; with no recovery this loop exits at once.
        while (Network.AccountRecoveryInProgress)
        {
            yield return null;
        }

        NewsDialog.Check();
        // NewsDialog.Check runs now and on every later config change, subscribed once in the same
        // way as the analytics handler.
        GameConfigHandler.Instance.ConfigChanged -= NewsDialog.Check;
        GameConfigHandler.Instance.ConfigChanged += NewsDialog.Check;

        // transition is only set on the recovery path; releasing it and waiting for its fade out
        // reveals the UI underneath.
        if(transition != null)
        {
            transition.Release();
            yield return transition.WaitForFadeOut();
        }
        
        #region Time logging
        // The connecting dialog is only driven by network state changes from this point on, after
        // startup.
        Bus.AddListener<NetworkStateChange>(HandleNetworkStateChange, gameObject);
        
        startupTaskFinished = Time.realtimeSinceStartup;

        string msg = "appstart";
        Dictionary<string, object> optional = new Dictionary<string, object>();
        optional.Add("wakeup_time", awakeTime);
        optional.Add("wakeup_to_splash", splashStart - awakeTime);
        optional.Add("splash_duration", splashFinish - splashStart);
        // Example: awake at 0.5 s, startup done at 12.0 s and 4.0 s spent on the terms dialog
        // gives awake_to_menu 12.0-0.5-4.0 = 7.5 s.
        optional.Add("awake_to_menu", startupTaskFinished - awakeTime - termsAndConditionsDuration);
        optional.Add("startup_to_menu", startupTaskFinished - termsAndConditionsDuration);
        LogSetup.SendPerformanceData( msg, optional );
        #endregion
        
        // External promoted purchases need a server id; when it is still empty here,
        // TriggerExternalPUrchaseOnProfileReceived retries once the profile arrives.
        if (FeatureFlags.ExternalPromotedIAP && !string.IsNullOrEmpty(Instance.Profile.ServerClide))
        {
            PangolinIAP.TriggerExternalPurchasesIfNecessary();
        }
        
    }
    void HandleGameEnd( GameStateChange m )
    {
        // Only a terminated race re-registers notifications and reschedules them on a profiled
        // coroutine.
        if( m.newState == GameSessionModel.GameState.Terminated )
        {
            Notifications.Register();
            this.StartProfiledCoroutine("RescheduleNotifications", PangolinNotifications.RescheduleAll());
        }
    }
    void HandleNetworkStateChange(NetworkStateChange change)
    {
        NetworkConfig netConfig = GameConfigHandler.Instance.Data.NetworkConfig;
        // The connecting dialog is shown only when disconnected and the feature flag requires
        // being online; every other state hides it.
        bool isConnected = change.newState == NetworkManager.NetworkState.Connected;
        bool showConnecting = !isConnected && FeatureFlags.OnlineRequired;
        if (showConnecting)
        {
            // An existing dialog is reactivated rather than created again, so at most one
            // connecting dialog is made.
            if ( connectingTransitionDialog )
            {
                if (!connectingTransitionDialog.gameObject.activeSelf)
                {
                    connectingTransitionDialog.gameObject.SetActive( true );  
                }
            }
            else
            {
                // The prefab path comes from the network config and is loaded with permanent cache
                // scope, so LoadBlank's scene cache clear does not drop it.
                var prefab = ResourceCache.Load<ConnectingTransition>(
                    netConfig.connectingDialog, ResourceCache.Scope.Permanent );
                connectingTransitionDialog = RootUI.AddPrefabToLayer<ConnectingTransition>( prefab, RootUI.TransitionLayer );        
            }
        }
        else
        {
            HideConnectingTransitionDialog();            
        }
    }

    private void HideConnectingTransitionDialog()
    {
        // Hiding deactivates the dialog object instead of destroying it, so it can be reused by
        // the next disconnect.
        if (connectingTransitionDialog && connectingTransitionDialog.gameObject.activeSelf)
        {
            connectingTransitionDialog.gameObject.SetActive( false );
        }
    }

    private ConnectingTransition connectingTransitionDialog = null;

    /// <summary>
    /// Loads configs for the game
    /// </summary>
    static private void StartupLoadConfig()
    {
        #pragma warning disable 618
        GameConfigHandler gameConfig = GameConfigHandler.Instance;
        // The compatibility check only runs when a cached config file exists; the baked config in
        // the app is not checked.
        if (File.Exists(gameConfig.GetCachePath()))
        {
            // An incompatible cached config is deleted and the handler reloaded, so the game runs
            // on a config whose client version range fits this app.
            if (!AppConfig.IsConfigCompatibleWithApp(gameConfig.Data))
            {
                Logger.InfoCh("config", "Deleting cached gameconfig version ", gameConfig.Data.version,
                    " it has client acceptable range min=", gameConfig.Data.minimumClientVersion,
                    " max=", gameConfig.Data.maximumClientVersion);

                gameConfig.DeleteCached();
                gameConfig.Reload();
            }
        }

        LangConfigHandler langConfig = LangConfigHandler.Instance;
        if (File.Exists(langConfig.GetCachePath()))
        {
            if (!AppConfig.IsConfigCompatibleWithApp(langConfig.Data))
            {
                Logger.InfoCh("config", "Deleting cached langconfig version ", langConfig.Data.version,
                    " it has client acceptable range min=", langConfig.Data.minimumClientVersion,
                    " max=", langConfig.Data.maximumClientVersion);

                langConfig.DeleteCached();
                langConfig.Reload();
            }
        }

        #pragma warning restore 618

        // Logs both active config versions and checksums next to the baked versions, showing
        // whether a cached download or the baked copy is in use.
        Logger.InfoCh("config", string.Format("Running Config Data:\n - GameConfig {0} {1} (baked: {2})\n - LangConfig {3} {4} (baked: {5})",
            gameConfig.Data.version, gameConfig.Checksum, gameConfig.BakedConfig.version,
            langConfig.Data.version, langConfig.Checksum, langConfig.BakedConfig.version
        ));

        // The culture update runs after the language config is settled.
        DeviceSettings.UpdateCulture();

        Logger.InfoCh("startup", "Updating SALang.Culture to", SALang.Culture.Name);
    }

    private IAds CreateVideoAds()
    {
        // Always returns the Unity Ads implementation; Start decides whether to initialise it.
        return new AddImplementation_UnityAds();
    }

    private void TriggerExternalPUrchaseOnProfileReceived(UserProfileReceived evt)
    {
        // Same check as the end of Start, for profiles that gain a server id only after startup.
        if (FeatureFlags.ExternalPromotedIAP && !string.IsNullOrEmpty(Instance.Profile.ServerClide))
        {
            PangolinIAP.TriggerExternalPurchasesIfNecessary();
        }
    }

    private void CheckForDeviceSupport()
    {
        // Each configured model is compared with SystemInfo.deviceModel ignoring case; the first
        // match appends one OK dialog and stops the loop.
        if (GameConfigHandler.Instance.Data.SystemConfig != null)
        {
            if (GameConfigHandler.Instance.Data.SystemConfig.UnsupportedDeviceModels != null &&
                GameConfigHandler.Instance.Data.SystemConfig.UnsupportedDeviceModels.Length > 0)
            {
                foreach (string item in GameConfigHandler.Instance.Data.SystemConfig.UnsupportedDeviceModels)
                {
                    if (string.Equals(SystemInfo.deviceModel, item, StringComparison.InvariantCultureIgnoreCase))
                    {
                        BasicDialog.AppendSequence(
                            Lang.Tran("device-unsupported",
                                "Sorry - Fastlane does not support your device model."), true,
                            new BasicDialog.Button
                            {
                                Text = Lang.Tran("CallToAction_OK", "OK"),
                                IsClose = true
                            });
                        break;
                    }
                }
            }
        }
    }

    private void Precache<T>(string path) where T : UnityEngine.Object
    {
        // Times a single load with wall-clock UTC and stores the result in PrecacheDurations under
        // the path.
        DateTime start = DateTime.UtcNow;
        ResourceCache.Load<T>(path);
        TimeSpan duration = DateTime.UtcNow - start;
        PrecacheDurations[path] = (float)duration.TotalMilliseconds;
    }

    private void PrecacheCommonResources()
    {
        // When precaching is set to Off nothing is loaded here and assets load on first use
        // instead.
        if (PlayerPrefKeys.PrecachingValueCached == PlayerPrefKeys.PrecachingTypes.Off)
            return;

        GameConfigHandler data = GameConfigHandler.Instance;
        
        Logger.InfoCh("Pool", "PrecacheCommonResources START");

        // Each asset group is timed as a whole and logged separately from the per-path durations.
        DateTime start = DateTime.UtcNow;

        // SPRITES
        foreach (string item in data.GlobalConfig.PreCacheSprites)
        {
            Precache<Sprite>(item);
        }
        TimeSpan duration = DateTime.UtcNow - start;
        Logger.InfoCh("Pool", "PreCacheSprites took ", duration.TotalMilliseconds, "ms");

        // TEXTURES
        start = DateTime.UtcNow;
        // Textures listed in the global config are precached after the sprites.
        foreach (string item in data.GlobalConfig.PreCacheTextures)
        {
            Precache<Texture2D>(item);
        }
        duration = DateTime.UtcNow - start;
        Logger.InfoCh("Pool", "PreCacheTextures took ", duration.TotalMilliseconds, "ms");

        // DIALOGS
        start = DateTime.UtcNow;
        foreach (string item in data.GlobalConfig.PreCacheDialogs)
        {
            #pragma warning disable 618
            Precache<BaseDialog>(item);
            #pragma warning restore 618
        }
        duration = DateTime.UtcNow - start;
        Logger.InfoCh("Pool", "PreCacheDialogs took ", duration.TotalMilliseconds, "ms");

        // VEHICLES
        start = DateTime.UtcNow;
        // Each vehicle prefab path is loaded both as a VehicleView and as a SpriteRenderer,
        // followed by armor, specular and every livery's mask and icon.
        foreach (VehicleTemplate item in data.Data.PlayerVehicleDatabase)
        {
            Precache<VehicleView>(item.prefab);
            Precache<SpriteRenderer>(item.prefab);
            Precache<ArmorView>(item.armorPrefab);
            Precache<Texture2D>(item.specular);
            foreach (VehicleLiveryTemplate livery in item.liveries)
            {
                Precache<Texture2D>(livery.mask);
                Precache<Texture2D>(livery.icon);
            }
        }
        duration = DateTime.UtcNow - start;
        Logger.InfoCh("Pool", "PlayerVehicleDatabase took", duration.TotalMilliseconds, "ms");

        // WEAPONS
        start = DateTime.UtcNow;
        // Weapons without a Colors block only cache their prefab.
        foreach (WeaponTemplate item in data.Data.WeaponDatabase)
        {
            Precache<SpriteRenderer>(item.prefab);
            if (item.Colors != null)
            {
                Precache<Texture2D>(item.Colors.Livery);
                Precache<Texture2D>(item.Colors.Specular);
            }
        }
        duration = DateTime.UtcNow - start;
        Logger.InfoCh("Pool", "WeaponDatabase took", duration.TotalMilliseconds, "ms");

        Logger.InfoCh("Pool", "PrecacheCommonResources END");
    }

    private void SetupDeepLinkCallbacks()
    {
        // Links that arrived before the profile was ready are copied out, handled in order and
        // cleared, then later links go straight to the callback.
        string[] buffered = AppsFlyerUtils.DeepLinkAttributionReferences.ToArray();
        for (int i = 0; i < buffered.Length; ++i)
            OnDeepLinkAttributionRecieved(buffered[i]);
        AppsFlyerUtils.DeepLinkAttributionReferences.Clear();

        // Register method to receive callbacks with deeplink data
        AppsFlyerUtils.OnDeepLinkAttributionRecieved = OnDeepLinkAttributionRecieved;
    }

    /// <summary>
    /// Called when we received attribution via appsflyer's deeplink mechanism
    /// Unity:      Called via app object
    /// Android:    Called via app object
    /// iOS:        Called via the game NOT the app object
    /// </summary>
    /// <param name="link"></param>
    private void OnDeepLinkAttributionRecieved(string link)
    {
        // Both the raw link and any value taken from it are unescaped and parsed before use.
        Logger.InfoCh("DeepLinking", "OnDeepLinkAttributionRecieved", link);

        // Null or empty links are logged and dropped.
        if (string.IsNullOrEmpty(link))
        {
            Logger.ErrorCh("DeepLinking", 31, "[NULL DEEP LINK]");
            return;
        }

        // A link that still does not form a valid URI after unescaping is logged with the
        // exception message and dropped.
        link = System.Uri.UnescapeDataString(link);
        System.Uri deepLinkUri = null;
        try
        {
            deepLinkUri = new System.Uri(link);
        }
        catch (Exception ex)
        {
            Logger.ErrorCh("DeepLinking", ex.GetHashCode(), "[ERROR PARSING LINK]", link, ex.Message);
            return;
        }

        // In tests I see:  fastlane://xxxxxxxxxxxx/open/yyyyyyyyyyyyy     where xxxx - refid yyyyy - af_dp URI
        string refId = link;
        // Links with the app's own scheme are used whole; any other link must carry the real
        // target in its af_dp query value, or it is dropped.
        if (deepLinkUri.Scheme != "fastlane")
        {
            Dictionary<string, string> map = deepLinkUri.ParseQueryString();
            if (!map.TryGetValue("af_dp", out refId))
            {
                Logger.ErrorCh("DeepLinking", 31, "Could not find parameter ", "af_dp", " in link: ", link);
                return;
            }
        }

        // Deep links need a loaded profile; without one the link is logged and lost.
        if (Profile != null)
        {
            // Example: a link ending in open/shop/itemA has the scheme prefix stripped, leaving
            // "open/shop/itemA" for TryHandleDeepLink; anything it does not match is tried as a
            // reward ref id.
            refId = refId.Replace("fastlane://", string.Empty);
            bool successfulLink = TryHandleDeepLink(refId);
            if (successfulLink)
            {
                PangolinAnalytics.TrackDeeplinkHandled(refId);
            }
            else
            {
                // Only links that are not navigation links are redeemed as rewards, as a real
                // operation on the profile.
                PlayerProfile.AwardDeepLinkRewardResult result = Profile.AwardDeepLinkReward(refId, OpTypes.Real);
                switch (result)
                {
                    case PlayerProfile.AwardDeepLinkRewardResult.Failed_InvalidRefID:
                    case PlayerProfile.AwardDeepLinkRewardResult.Failed_InvalidDeepLink:
                    case PlayerProfile.AwardDeepLinkRewardResult.Failed_InvalidDeepLinkReward:
                        // Invalid ref ids, links and rewards all get the same invalid link
                        // message.
                        BasicDialog.AppendSequence(Lang.Tran("deeplink-invalid", "This loot link is not valid."), true);
                        Logger.ErrorCh("DeepLinking", 31, "Attempted to redeem deeplink ref ", refId, " with result: ",
                            result.ToString("G"));
                        break;
                    case PlayerProfile.AwardDeepLinkRewardResult.Failed_DeepLinkAlreadyAwarded:
                        BasicDialog.AppendSequence(Lang.Tran("deeplink-redeemed", "This loot link has already been redeemed."), true);
                        Logger.ErrorCh("DeepLinking", 31, "Attempted to redeem deeplink ref ", refId, " with result: ",
                            result.ToString("G"));
                        break;
                    case PlayerProfile.AwardDeepLinkRewardResult.Success:
                        PangolinAnalytics.TrackDeeplinkRedeem(refId);
                        Logger.LogCh("DeepLinking", "Successfully redeemed deeplink ref ", refId, " with result: ",
                            result.ToString("G"));

                        // The ref id is stored on the profile only after a successful redemption.
                        Profile.SetDeeplinkRef(refId);
                        break;
                    default:
                        Logger.ErrorCh("DeepLinking", 31, "Attempted to redeem deeplink ref ", refId, " with result: ",
                            result.ToString("G"));
                        break;
                }
            }
        }
        else
        {
            Logger.ErrorCh("DeepLinking", 31, "Profile was null.");
        }
    }

    /// <summary>
    /// A deeplink may point to a specific item of certain types.
    /// If there is a match we should show dialog accordingly.
    /// Returns TRUE if such deeplink matched
    /// </summary>
    private bool TryHandleDeepLink(string refId)
    {
        // Example: "open/shop" splits into two items and opens the shop unscrolled,
        // "Open/SHOP/itemA" also matches and looks up itemA, and "open" alone does not match.
        bool match = false;
        string[] items = refId.Split('/');

        // open/shop                       Open the shop
        // open/shop/<shop item id>        Open the shop and scroll to the item
        if (items.Length > 1 && string.Equals(items[0], "open", StringComparison.OrdinalIgnoreCase) && string.Equals(items[1], "shop", StringComparison.OrdinalIgnoreCase))
        {
            ShopItemTemplate shopItem = null;
            if (items.Length > 2)
            {
                // Only the third segment is used as the shop item id; later segments are ignored.
                shopItem = GameConfigHandler.Instance.Data.GetShopItemById(items[2]);
            }

            OpenShopWithItem(shopItem, "deeplink");

            match = true;
        }
        
        return match;
    }

    /// <summary>
    /// Opens the shop, ensures no modal UI, scrolls to item
    /// </summary>
    /// <param name="shopItem"></param>
    public void OpenShopWithItem(ShopItemTemplate shopItem, string source)
    {
        // Queued rather than run now, so it waits behind earlier sequences and until the runner is
        // unpaused.
        SequenceRunner.QueueAppend(OpenShopWithItemTask, shopItem, source);
    }

    /// <summary>
    /// Ensures no modal UI, scrolls to item
    /// </summary>
    /// <param name="shopItem"></param>
    /// <param name="source"></param>
    /// <returns></returns>
    private IEnumerator OpenShopWithItemTask(ShopItemTemplate shopItem, string source)
    {
        // OpenShopMenu returns null if the shop is already the active UI state, and then no scroll
        // target is set.
        ShopMenu shopMenu = OpenShopMenu(source);
        if (shopMenu != null && shopMenu.ItemList != null && shopItem != null)
        {
            shopMenu.ItemList.SetInitialScrollToItem(shopItem);
        }
        yield break;
    }

    /// <summary>
    /// Show banned dialog if flag file exists 
    /// </summary>
    void CheckForBanned()
    {
        // The flag file lets a ban from an earlier session show its dialog at startup, before the
        // network reports again.
        if (File.Exists(bannedFilePath))
            SetBannedDialog(true);
    }

    void SetBannedDialog(bool show)
    {
        string debugName = "banned";
        if (show)
        {
            // The dialog gets the debug name "banned" so SetBannedDialog(false) can tell it apart
            // from other confirm dialogs when closing.
            var content = new ConfirmDialog.Parameters(
                String.Empty,
                String.Empty,
                null,
                null,
                "UIPrefabs/AccountSuspendedDialog",
                debugName);
            
            ConfirmDialog.AppendSequence(content);
        }
        else
        {
            // Only closes the banned dialog if it is the current dialog; a banned dialog lower in
            // the stack stays open.
            var bannedDialog = App.Instance.RootUI.Dialogs.CurrentDialog as ConfirmDialog;
            if (bannedDialog != null && bannedDialog.DebugName == debugName)
            {
                bannedDialog.Close();
            }
        }
    }

    void OnBanInfo(bool isBanned)
    {
        // The flag file is written on ban and deleted on unban, so the next launch shows or skips
        // the dialog to match.
        if (isBanned)
        {
            SetBannedDialog(true);
            File.WriteAllText(bannedFilePath, "banned");
        }
        else
        {
            SetBannedDialog(false);
            File.Delete(bannedFilePath);
        }
    }
    
    public BasicDialog ActiveMaintenanceModeDialog { get; private set; }
    string bannedFilePath;
    
    #region State management
    public GameSessionModel.GameState GameStatus
    {
        get
        {
            // Returns Invalid while no race runner or session exists.
            if (gameRunner != null && gameRunner.GameSession != null)
            {
                return gameRunner.GameSession.State;
            }
            return GameSessionModel.GameState.Invalid;
        }
    }

    /// <summary>
    /// Should be called whenever the config has been updated
    /// </summary>
    public void CheckOnboardingFlow()
    {
        // Skips silently when config or profile is not ready, so it is safe to call early in
        // startup.
        if (GameConfigHandler.Instance == null)
            return;

        if (Profile == null)
            return;

        foreach (var t in GameConfigHandler.Instance.Data.GlobalConfig.onboardingFlows)
        {
			// Flows are started when their requirements pass and their id is not in the profile's
			// completed list.
			if (t != null && t.CheckRequirements(Profile))
			{
				if (!Profile.CompletedOnboardingFlows.Contains(t.id))
				{
					StartOnboardingFlow(t);
				}
			}
        }
    }
    
    public void StartOnboardingFlow(OnboardingFlowTemplate onboardingFlow)
    {
        // An already started flow is skipped, so repeated calls from startup, the menu task and
        // config updates fire its phases only once.
        if (ActiveOnboardingFlows.Contains(onboardingFlow))
        {
            //Flow already exists, don't restart it.
            return;
        }
        
        Logger.InfoCh("Onboarding", "Starting onboarding flow", onboardingFlow.id);
        ActiveOnboardingFlows.Add(onboardingFlow);

        for (int x = 0; x < onboardingFlow.tutorialPhases.Length; x++)
        {
            var tutorialPhase = onboardingFlow.tutorialPhases[x];
            // The last phase always saves, and so does any checkpoint phase; for three phases with
            // a checkpoint at index 0, Save is true, false, true.
            bool save = (x == onboardingFlow.tutorialPhases.Length - 1) || tutorialPhase.IsCheckpoint;

            // Every phase is fired at once on the bus; AppTutorial receives them and shows them.
            Bus.Fire(new TutorialPhaseEvent()
            {
                OnboardingFlowTemplate = onboardingFlow,
                TutorialPhaseTemplate = tutorialPhase,
                Save = save
            });
        }
    }
    #endregion

    #region Unity Callbacks
    void OnDisable()
    {
        Logger.Info("App disabled");
    }

    protected void OnDestroy()
    {
        // The RootUI hierarchy was created from a prefab outside App, so its root is destroyed
        // explicitly with App.
        if (RootUI)
            DestroyImmediate(RootUI.transform.root.gameObject);

        if (GlobalLeaderboard != null)
        {
            // The leaderboard is disposed and cleared so its listeners do not outlive App.
            GlobalLeaderboard.Dispose();
            GlobalLeaderboard = null;
        }

    }
    
    protected void Update()
    {
        // Key, job and shop refresh checks run every frame, but only outside a race.
        if (ProfileUtil != null && Profile != null && !IsGameActive)
        {
            if (Profile.Resources != null)
                Profile.Resources.CheckForKeyRefresh();

            if (Profile.Missions != null)
                Profile.Missions.CheckForJobRefresh();

            if (Profile.Shop != null)
                Profile.Shop.CheckShopUpdate();
        }

        // Service notifications only while the main menu is the current dialog
        if (RootUI != null && !IsGameActive && RootUI.Dialogs.CurrentDialog is MainMenu)
        {
            // Notifications are serviced only with no race active and the main menu as the current
            // dialog.
            PangolinNotifications.Service();
        }
        
        // The Logstash logger is serviced every frame, in menus and races alike.
        if (LogstashLogger.Instance != null)
        {
            LogstashLogger.Instance.Service();
        }
    }
    
    void OnApplicationPause(bool paused)
    {
        Logger.InfoCh( "startup", "OnApplicationPause", paused );
        
        // Pause events that arrive before a profile exists are ignored.
        if (ProfileUtil == null || Profile == null)
        {
            return;
        }
        
        // Pausing ends the analytics session; resuming starts a new one and retries external
        // promoted purchases.
        if (paused)
        {
            PangolinAnalytics.TrackSessionEnd();
            Analytics.EndSession();
        } else {

            Analytics.StartSession();
                        
            if (FeatureFlags.ExternalPromotedIAP)
            {
                PangolinIAP.TriggerExternalPurchasesIfNecessary();
            }
        }
    }

    void OnApplicationQuit()
    {
        // Quitting ends the analytics session the same way as pausing.
        Analytics.EndSession();
    }
    #endregion
    
	public bool DidAppVersionChange()
	{
        // Always reports that the app version did not change.
        return false;
    }

	public void LoadRaceScene()
	{
		// Loading for a race currently only means loading the blank scene.
		LoadBlank();
	}

	void LoadBlank()
	{        
        // Scene-scoped cached resources are dropped before the blank scene loads; permanent ones
        // stay.
        ResourceCache.Clear(ResourceCache.Scope.Scene);
        SceneManager.LoadScene( "Blank" );
		
        // Unused assets are unloaded and a garbage collection is forced after the scene switch to
        // free memory.
        Resources.UnloadUnusedAssets();
        System.GC.Collect();
	}
    
    public void Restart()
    {
        Logger.InfoCh( "startup", "Restart" );
        // Coroutines on the shared runner are stopped before it and App are destroyed.
        CoroutineRunner.StopAllCoroutines();
        
        DestroyImmediate( CoroutineRunner.gameObject );
        
        DestroyImmediate( gameObject );        
        // Clearing the singleton lets the App in the reloaded Startup scene register without being
        // rejected by Awake.
        _instance = null;
        
        // Reload the Startup scene
        SceneManager.LoadScene( "Startup" );
    }
    
    #region Menu Support
    public void GotoMainMenu()
    {
        // Apply any extra config updates
        if (PendingConfigLoaders != null)
        {
            // In the editor, server configs are only applied with UseServerCMSInEditor; a null
            // entry in the queue is skipped.
            if (!Application.isEditor || UseServerCMSInEditor)
            {
                Logger.InfoCh("config", "Applying ", PendingConfigLoaders.Count, " ConfigLoaders");
                while (PendingConfigLoaders.Count > 0)
                {
                    ConfigLoader configLoader = PendingConfigLoaders.Dequeue();
                    if (configLoader != null)
                    {
                        Logger.InfoCh("config",
                            string.Format(" - Applying {0} version={1} variant={2}", configLoader.ServerInfo.type,
                                configLoader.ServerInfo.version, configLoader.ServerInfo.variant)
                        );
                        configLoader.Apply();
                    }
                }
            }
            else
            {
                Logger.InfoCh("config", "Ignoring ", PendingConfigLoaders.Count, " ConfigLoaders");
            }

            // The queue is emptied whether the loaders were applied or ignored.
            PendingConfigLoaders.Clear();
        }
            
        // The menu itself is built over several frames by GotoMenuTask on the shared coroutine
        // runner.
        CoroutineRunner.StartProfiledCoroutine("GoToMenu", GotoMenuTask("UIPrefabs/MainMenu"));
    }

    public class RaceSettingOverrides
    {
        /// <summary>
        /// Lets a caller pick the zone for the next race; StartNewGame falls back to RaceOverrides
        /// when none is passed.
        /// </summary>
        public ZoneTemplate ZoneTemplate;
    }

    public void StartNewGame(RaceSettingOverrides raceSettingOverride = null)
    {
        Logger.InfoCh("UI", "App.StartNewGame ", (isStartingGame ? "but already starting" : "starting") );
        // isStartingGame blocks a second start until StartNewGameTask either gives up for lack of
        // fuel or has created the game.
        if (!isStartingGame)
        {
            isStartingGame = true;

            raceSettingOverride = raceSettingOverride ?? RaceOverrides;

            startNewGameStarted = Time.realtimeSinceStartup;
            // GameStartingEvent goes out on the profile's own bus, not on App's Bus.
            Profile.EventBus.Fire(new GameStartingEvent());
            CoroutineRunner.StartProfiledCoroutine("StartNewGame", StartNewGameTask( raceSettingOverride ));
        }
    }

	private IEnumerator GotoMenuTask(string prefab)
    {
        SAUITransitionLock transition = null;

        // Don't run transitions on initial startup screen
        if (SplashScreen == null)
        {
            // While the splash is still up it covers the screen, so no loading transition is
            // shown; otherwise a random one fades in before the scene changes.
            transition = RootUI.ShowRandomTransition();
            while (transition != null && transition.FadingIn)
            {
                yield return null;
            }
        }

        // The blank scene replaces whatever scene held the race or previous menu.
        LoadBlank();

        if (Profile != null)
        {
            Profile.Events.CheckEvents();
        }
        yield return null;
        
        #pragma warning disable 618
        // The menu dialog is added after the blank scene loads and events are checked.
        BaseDialog dialog = RootUI.AddDialogPrefab<BaseDialog>(Resources.Load<BaseDialog>(prefab));

        // Daily missions are refreshed each time the menu is built.
        Profile.Missions.RefreshDailyMissions();

        if (transition != null)
        {
            // The transition is released once the menu exists so it can fade out over it.
            transition.Release();
        }

        yield return null;
        #pragma warning restore 618

        yield return null;
        // Video prompts and the profile check run before onboarding; a name change dialog opened
        // by VerifyPlayerProfile must close before this task continues.
        CheckMenuVideoPrompts();
        yield return CoroutineRunner.StartProfiledCoroutine("VerifyPlayerProfile", VerifyPlayerProfile());

        // Onboarding and persistent UIs wait until the menu dialog has finished its transition.
        while (dialog.IsTransitioning)
        {
            yield return null;
        }

        CheckOnboardingFlow();

        SpawnPersistentUIs();

        //Unpause sequencer to start any sequences waiting on the menus
        SequenceRunner.Pause(false);
        TutorialSequenceRunner.Pause( false );

        // The startup splash is closed last, so the finished menu is already in place when it
        // fades out.
        if (SplashScreen != null && !SplashScreen.IsClosed)
        {
            SplashScreen.Close();
            while (SplashScreen.TransitionOut.IsPlaying())
            {
                yield return null;
            }
            SplashScreen = null;
        }
    }

    private void SpawnPersistentUIs()
    {
        Logger.LogCh("startup", "StartupTask loading persistent UIs");

        // Radio and resource views are created once and reused; later calls only make them active
        // again.
        if (RadioView == null)
        {
            bool isStereoPlatform = GetEffectiveRuntimePlatform() == RuntimePlatform.IPhonePlayer;
            RadioView = RootUI.AddPrefabToLayer(Resources.Load<GameObject>(isStereoPlatform
                    ? "UIPrefabs/StereoUI"
                    : "UIPrefabs/RadioMenu"),
                RootUI.OverlayLayer);
        }

        if (ResourcesView == null)
        {
            ResourcesView = RootUI.AddPrefabToLayer(Resources.Load<GameObject>("UIPrefabs/ResourcesMenu"),
                RootUI.OverlayLayer);
        }

        RadioView.SetActive(true);
        ResourcesView.SetActive(true);
    }

    public static RuntimePlatform GetEffectiveRuntimePlatform()
    {
        // Returns the platform unchanged; callers use it to choose between the stereo and radio
        // UI.
        RuntimePlatform platform = Application.platform;

        return platform;
    }

    private void CheckMenuVideoPrompts()
    {
        // Refresh the event durations in case the player has been sitting at the menu for a while
        Profile.Videos.CheckAllEventDurations();
        
        // Look for eligible video event
        PlayerAds.TriggerVideoEventResult result = Profile.Videos.TriggerVideoEvent(VideoEventType.OnMainMenu);
    }

    IEnumerator VerifyPlayerProfile()
    {
        // Post-load checks and the name prompt are spread over frames so the menu can draw first.
        yield return null;
        
        #pragma warning disable 618
        Profile.PostLoadProfileChecks();
        #pragma warning restore 618
        yield return null;
        
        #pragma warning disable 618
        // An empty name opens the name change dialog, and this coroutine, and so the menu task
        // waiting on it, stays here until it closes.
        if (string.IsNullOrEmpty(Instance.Profile.Name))
        {
            BaseDialog nameChangeDialog = Instance.RootUI.AddDialogPrefab<BaseDialog>(Resources.Load<BaseDialog>("UIPrefabs/NameChange"));
            #pragma warning restore 618
            while (!nameChangeDialog.IsClosed)
            {
                yield return null;
            }
        }
    }

    #endregion

    public static void DebugLog(string msg)
    {
      // Prefixes the message with the frame count and game time for ordering logs by frame.
      UnityEngine.Debug.Log("Frame " + UnityEngine.Time.frameCount + " at " + UnityEngine.Time.time + ": " + msg);
    }

    public ShopMenu OpenShopMenu(string purchaseSource)
    {
        ShopMenu shopMenu = null;
        // No new shop is added while the shop is already the active UI state; the caller then gets
        // null.
        if (App.Instance.RootUI.ActiveUIState != UIStates.Shop)
        {

            shopMenu = Instance.RootUI.AddDialogPrefab<ShopMenu>(Resources.Load<ShopMenu>("UIPrefabs/ShopMenu"));
            shopMenu.SetTrafficSource(purchaseSource);
        }

        return shopMenu;
    }

    IEnumerator StartNewGameDelayed(RaceSettingOverrides raceSettingOverride = null)
    {
        // Wraps StartNewGame as a coroutine so a purchase callback can queue the retry on the
        // sequence runner.
        StartNewGame(raceSettingOverride);
        yield break;
    }

    private IEnumerator StartNewGameTask( RaceSettingOverrides raceSettingOverride = null )
    {
        Logger.LogCh("Spawn", "StartNewGameTask");

        // Active buffs are read before fuel is spent and handed to CreateGame for this race.
        PlayerBuffTemplate[] activeTags = Profile.Buffs.GetActiveBuffs();
        
        // The cost object describes one unit of SoftCurrency2 for the purchase prompt; the actual
        // spend below is one key from the profile.
        Resource raceCost = new Resource();
        raceCost.type = ResourceType.SoftCurrency2;
        raceCost.amount = 1;
        
        // See if they have fuel
        if (!Profile.Resources.SpendKey())
        {
            if (InsufficentFundsDialog.CanPromptPurchase(raceCost))
            {
                InsufficentFundsDialog.DoPromptPurchase(raceCost, () =>
                {
#pragma warning disable 618
                    // After a successful purchase, the start is queued behind other sequences
                    // rather than called right away.
                    SequenceRunner.QueueAppend(() => StartNewGameDelayed(raceSettingOverride));
#pragma warning restore 618
                }, () =>
                {
                    //Failed
                });
            }
            else
            {
                // When a purchase cannot be prompted, a dialog explains the lack of fuel and its
                // button opens the shop with source no_fuel_dialog.
                BasicDialog.AppendSequence(
                    Lang.Tran("nofueldialog-message",
                        "You've run out of fuel dude! You need to wait a while until you're topped up or go to the shop. I'm sure Amanda can help you out!"),
                    true,
                    new BasicDialog.Button
                    {
                        Text = Lang.Tran("nofueldialog-buttontext", "REFUEL"),
                        IsClose = true,
                        Action = () => { OpenShopMenu("no_fuel_dialog"); }
                    });
            }

            // The start flag is cleared on both failure branches so the player can try again.
            isStartingGame = false;
            yield break;
        }

        // Little delay so that the disable of the key  
        // method refrsh the UI.        
        yield return null;

        // Sequences are held during the race so menu dialogs do not open over gameplay;
        // GotoMenuTask releases them afterwards.
        SequenceRunner.Pause(true);
        TutorialSequenceRunner.Pause( true );
        SAUITransitionLock transition = RootUI.ShowRandomTransition();
        // The scene only changes once the transition has fully faded in and covers the screen.
        while (transition.FadingIn)
        {
            yield return null;
        }

        yield return null;
        LoadBlank();
        yield return null;

        #pragma warning disable 618
        GameObject GameRunnerGO = new GameObject("GameRunner", typeof(GameRunner));
        // gameRunner being set is what makes IsGameActive true from here on.
        gameRunner = GameRunnerGO.GetComponent<GameRunner>();

        PlayerPrefKeys.RefreshCaches();
        
        // Waits for the game to be fully created before the transition is released.
        yield return CoroutineRunner.StartProfiledCoroutine("CreateGame", gameRunner.CreateGame(Profile, CoroutineRunner, activeTags, raceSettingOverride));
        transition.Release();

        // Waits for the transition to leave the faded-in state before the race starts.
        while (transition.FadedIn)
        {
            yield return null;
        }

        yield return null;
        #pragma warning restore 618

        // The flag is cleared before RunGame starts, once the game is created and visible.
        isStartingGame = false;
        CoroutineRunner.StartProfiledCoroutine("RunGame", gameRunner.RunGame());
    }
    
    #region MaintenanceMode
    public void UpdateMaintenanceMode()
    {
        // In maintenance mode a maintenance dialog is appended and handed back through
        // OnMaintenenceModeDialogShown; otherwise any stored maintenance dialog is closed.
        if (Profile.IsInMaintenanceMode)
        {
            BasicDialog.AppendSequence(
                Lang.Tran("maintenancedialog-message",
                    "Sorry, the game is currently down for maintenance. Please check back later!"),
                false,
                "UIPrefabs/MaintenanceMode",
                OnMaintenenceModeDialogShown);
        }
        else if (ActiveMaintenanceModeDialog)
        {
            ActiveMaintenanceModeDialog.Close();
        }
    }

    public void OnMaintenenceModeDialogShown(BasicDialog dialog)
    {
        // Stores the shown dialog so a later UpdateMaintenanceMode can close it when maintenance
        // ends.
        ActiveMaintenanceModeDialog = dialog;
    }
    
    #endregion

    protected void LateUpdate()
    {
        // Profile saves are held while a race runs; GameEnded saves directly and this resumes once
        // gameRunner is cleared.
        if (!IsGameActive && ProfileUtil != null && ProfileUtil.NeedsSaving)
        {
            ProfileUtil.SaveAndSend();
        }
    }

    #region internal callbacks 
    private void GameReady(GameReadyEvent @event)
    {
        #pragma warning disable 618
        startNewGameFinished = Time.realtimeSinceStartup;
        // Example: StartNewGame at 120.0 s and GameReady at 123.5 s report a game_startup_time of
        // 3.5 s.
        float gameStartupTime = startNewGameFinished - startNewGameStarted;
        
        string msg = "gamestart";
        var optional = new Dictionary<string, object>();
        optional.Add("game_startup_time", gameStartupTime);
        LogSetup.SendPerformanceData( msg, optional );
        #pragma warning restore 618
    }

    private void GameStarted(GameStateChange @event)
    {
        // Only the Starting to Playing transition opens a race stat scope and seeds the boss and
        // transformation distances.
        if (@event.oldState == GameSessionModel.GameState.Starting && 
            @event.newState == GameSessionModel.GameState.Playing)
        {
            Profile.Stats.AddScope(StatScopeType.Race);
            // Random.Range over the float bounds is truncated to long; with bounds 500 and 800, a
            // roll of 642.7 sets 642, and the lambda passed tests for a current value at or below
            // zero.
            Profile.Stats.Set( StatType.DistanceToBoss, (long)UnityEngine.Random.Range( (float)GameConfigHandler.Instance.BalanceConstants.BossMinSpawnInterval, (float)GameConfigHandler.Instance.BalanceConstants.BossMaxSpawnInterval ), (current) => current <= 0 );
            Profile.Stats.Set( StatType.DistanceToTransformation, (long)UnityEngine.Random.Range( (float)GameConfigHandler.Instance.BalanceConstants.TransformationMinSpawnInterval, (float)GameConfigHandler.Instance.BalanceConstants.TransformationMaxSpawnInterval ), (current) => current <= 0 );
        }
    }

    private void GameEnded(GameStateChange @event)
    {
        // Only the Terminated state ends a race here; other state changes are ignored.
        if (@event.newState != GameSessionModel.GameState.Terminated)
            return;

        // Buff bonuses are computed from the session's resources before the buffs are pruned, so
        // they apply to this race.
        ResourcesCollection bonusResources = Profile.Buffs.GetBonusResources(@event.gameSessionModel.SessionResources);

        #pragma warning disable 618
        Profile.ApplyResources(bonusResources, true, false, true, RewardTerminal.RaceResources);

        // Prune certain buffs that are based on race end
        Profile.Buffs.PruneRaceRewardsBuffs();

        // Prune certain buffs that are based on amount 
        Profile.Buffs.PruneRaceAmountLimitedBuffs();
        
        // The race stat scope opened in GameStarted is closed before the base session resources
        // are added.
        Profile.Stats.RemoveScope(StatScopeType.Race);
        Profile.Resources.Add(@event.gameSessionModel.SessionResources, false, true, RewardTerminal.RaceResources);
        // Saved right away because LateUpdate does not save while gameRunner is still set.
        ProfileUtil.SaveAndSend();
        #pragma warning restore 618
        
        // The menu task starts before gameRunner is cleared, and IsGameActive only turns false
        // after that.
        GotoMainMenu();
        gameRunner = null;

        // A race AppRace started (a holiday's) holds the sequences and holiday mode until it ends; a holiday race goes back
        // to the holiday screen once the menu is up (the menu task unpauses the sequence).
        RaceSettings raceSettings = @event.gameSessionModel.Settings;
        if (raceSettings != null)
        {
            // The sequence runner is paused again until the new menu task unpauses it, so the
            // holiday menu queued next opens over the finished menu.
            SequenceRunner.Pause(true);
            raceSettings.ReleaseAllLocks();
            if (raceSettings.HolidayConfig != null)
                OpenHolidayMenu();
        }
    }

    #region Cheats

    public static bool CheatKeyDown(KeyCode code)
    {
        // Cheat keys only respond in the editor; in builds they always read false.
        if (Application.isEditor)
        {
            return Input.GetKeyDown(code);
        }
        
        return false;
    }

    public static bool CheatKeyHeld(KeyCode code)
    {
        if (Application.isEditor)
        {
            return Input.GetKey(code);
        }
        
        return false;
    }
    #endregion
    #endregion
    
    private static App _instance = null;
    private GameRunner gameRunner = null;

    public void OpenMissionsMenu()
    {
        RootUI.AddDialogPrefab<BaseDialog>(ResourceCache.Load<BaseDialog>("UIPrefabs/MissionsMenu"));
    }

    /// <summary>
    /// Opens the holiday menu after what the sequence runner already holds, as the shop deep link does
    /// </summary>
    public void OpenHolidayMenu()
    {
        // Queued on the sequence runner, so it opens only after earlier queued tasks and while the
        // runner is unpaused.
        SequenceRunner.QueueAppend(OpenHolidayMenuTask);
    }

    private IEnumerator OpenHolidayMenuTask()
    {
        RootUI.AddDialogPrefab(Resources.Load<pelvotro.pangolin.ui.holiday.HolidayMenu>("UIPrefabs/HolidayMenu"));
        yield break;
    }

    public bool IsOfflineBlocked()
    {
        // With no network yet, or when online play is not required, nothing is blocked; otherwise
        // any state other than Connected blocks.
        if( Network == null )
        {
            return false;
        }
        
        if( !FeatureFlags.OnlineRequired )
        {
            return false;
        }

        return Network.State != NetworkManager.NetworkState.Connected;
    }
}
