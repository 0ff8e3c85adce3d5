/// <summary>
/// Defines two separate numbering schemes for errors. The first is the int-backed ErrorCode enum,
/// whose members are grouped in numeric bands by area: game manager in the 1000s, IAP in the 4000s,
/// Unity in the 5000s, comms in the 6000s and program code in the 7000s, with service and
/// third-party bands from 8000 up. The second is the ErrorCodes static class of plain int constants
/// from -1 to 48. The two agree only on -1 for an unknown or Unity error and 0 for no error. No
/// other value appears in both, so a stored number means nothing without knowing which scheme
/// produced it.
/// </summary>
public enum ErrorCode : int
{
    /// <summary>
    /// The only negative member of the enum.
    /// </summary>
    UNKNOWN_ERROR = -1,
    /// <summary>
    /// Zero is also the default value of any ErrorCode field or array element that has not been
    /// assigned.
    /// </summary>
    NO_ERROR = 0,
    CS_REPORT = 123,
    /// <summary>
    /// Values 200 to 601 form the connection and session band, from OK through to BUSY.
    /// </summary>
    OK = 200,
    INACTIVITY = 299,
    DISCONNECT = 300,
    LOAD_HOST_CONFIG_FAILED = 301,
    FORBIDDEN = 403,
    NOT_FOUND = 404,
    DUPLICATE = 405,
    WRONG_LOGIN_VERSION = 406,
    MATCH_MAKING_ERROR = 407,
    REVENGE_ERROR = 408,
    RELOAD = 409,
    CONTENT_VERSION_RELOAD = 410,
    MULTIPLE_LOGIN = 411,
    SERVER_FORCE_RELOAD = 412,
    SERVER_MAINTENANCE_MODE = 413,
    CONTENT_TIME_RELOAD = 420,
    ERROR = 500,
    RPC_ERROR_LOGIN = 501,
    ERROR_INITING_STREAMS = 502,
    RPC_ERROR_LOGIN_NO_RESPONSE = 503,
    NETWORK_ERROR = 504,
    TIMEOUT = 600,
    BUSY = 601,
    // GameManager Errors
    CLAN_FULL = 1001,
    TROOPS_FULL = 1002,
    OUT_OF_SYNC = 1003,
    UNDER_ATTACK = 1004,


    //
    // IAP Errors
    //
    IAP_PRODUCT_NOT_FOUND = 4001,
    IAP_BILLING_NOT_SUPPORTED_IOS = 4002,
    IAP_PURCHASE_PROCESS_BUSY = 4003,
    IAP_FAILED_TO_GET_PRODUCTS = 4004,
    IAP_CONSUME_PURCHASE_ERROR = 4005,
    IAP_VALIDATION_FAIL = 4006,
    IAP_PURCHASE_FAIL = 4007,
    IAP_VALIDATION_HACK = 4008,
    IAP_BILLING_NOT_SUPPORTED_ANDROID = 4009,
    IAP_PRICE_INVALID = 4010,
    IAP_PURCHASE_STATE_INVALID = 4011,
    //
    //  Unity Errors
    //
    UNITY_ERROR = 5000,
    UNHANDLED_EXCEPTION = 5001,
    UNIMPLEMENTED_FEATURE = 5002,
    UNITY_ERROR_NON_FATAL = 5003,

    //
    //  Comms Errors
    //
    SOCKET_CONNECTION_ERROR = 6000,
    SOCKET_RECEIVE_ERROR = 6001,
    SOCKET_SEND_ERROR = 6002,
    REQUEST_ERROR = 6003,
    FEED_ERROR = 6004,
    INBOX_ERROR = 6005,
    WWW_ERROR = 6006,
    AUDIT_TIME_OUT = 6007,
    PROTOBUF_ERROR = 6008,
    LOGSTASH_ERROR = 6009,
    PUSH_ERROR = 6010,
    AUDITS_OFFLINE = 6011,
    GW_NO_HTTP = 6012,
    AUDIT_ERROR = 6013,
    LARGE_PAYLOAD = 6014,
    MISSING_FEATURE = 6015,
    //
    //  Program Errors
    //
    AI_ERROR = 7000,
    GAMELOGIC_ERROR = 7001,
    ENTITY_ERROR = 7002,
    UI_ERROR = 7003,
    RENDER_ERROR = 7003,
    CLAN_ERROR = 7004,
    CMS_ERROR = 7006,
    ASSET_ERROR = 7007,
    ACHIEVEMENT_ERROR = 7008,

    BATTLE_RECOVERY_ERROR = 7009,
    ENCODING_ERROR = 7010,

    STREAM_ERROR = 7011,
    HOST_CONFIG_ERROR = 7012,
    AUDIO_ERROR = 7013,
    TROOP_PRODUCTION_ERROR = 7014,
    LOGIN_STATE_ERROR = 7015,
    OBB_ERROR = 7016,

    NEWS_FEED_ERROR = 7017,

    SHADER_ERROR = 7018,

    CONTEST_TEMPLATE_ERROR = 7019,
    CONTEST_FEED_ERROR = 7020,

    GAME_UI_PANEL_ERROR = 7021,
    CONTEST_LEADERBOARD_ERROR = 7022,

    BUILDING_UPGRADE_ERROR = 7023,
    REPLAY_OUT_OF_SYNC = 7024,
    TERRITORY_WAR_ERROR = 7025,

    BOOTSTRAP_ERROR = 7026,

    PREFAB_SETUP_ERROR = 7027,

    LOCAL_NOTIFICATION_ERROR = 7028,
    JSON_ERROR = 7029,

    CSV_PARSE_ERROR = 7030,

    SMITH_PANEL_CONTENT_ERROR = 7031,

    ANALYTIC_ERROR = 7032,
    MINE_SNAPSHOT = 7033,
    EGL_ERROR = 7034,
    PVE_NODE_NOT_FOUND = 7035,
    SAVE_CONFIG_LOCALLY = 7036,
    JPG_LOAD_ERROR = 7037,
    GOOGLE_PLAY_SIGN_IN_ERROR = 7038,
    ENERGY_POPULATE_ERROR = 7039,
    ENERGY_MISMATCH = 7040,
    ENERGY_NOT_FOUND = 7041,
    NEGATIVE_ENERGY = 7042,
    TERRITORY_WAR_REQ_ERROR = 7043,
    TERRITORY_WAR_UI_INIT_ERROR = 7044,
    TERRITORY_WAR_TEMPLATE_NOT_FOUND = 7045,
    TW_BATTLE_START_ERROR = 7046,
    TW_INIT_ENERGY_ERROR = 7047,
    TROOP_TEMPLATE_NOT_FOUND = 7048,

    FOOTBALL_ERROR = 7049,
    NODE_RESOURCES = 7050,
    REFILL_TRAP_COST = 7051,
    TW_CLAN_INDEX = 7052,
    
    HOTWEEN_ERROR = 7053,
    ADDING_DEATH_COMPONENT = 7054,
    DONATE_WARCHEST_ERROR = 7055,

    WAR_WEAPON_SYMBOL = 7056,

    TW_NODE_POINTS_UPDATE = 7057,

    EDIT_MODE_ERROR = 7058,

    VIS_LAYER_ERROR = 7059,
    VERT_COUNT = 7060,
    TROOP_PARAM_INIT = 7061,
    ENTITY_PARAM_TEMPLATE = 7062,
    LEAGUE_TEMPLATE_ERROR = 7063,
    BADGE_ERROR = 7064,

    INFLATE_ERROR = 7065,
    COMPRESSION_ERROR = 7066,
    OUT_OF_MEMORY = 7067,
    REPLAY_VERSION_ERROR = 7068,
    HUNT_TAGS = 7069,
    WALK_MAP_ERROR = 7070,
    TIMED_BUILDING_PLACE_ERROR = 7071,
    BUILDING_REWARD_ERROR = 7072,
    HERO_ERROR = 7073,
    CLAN_TOURNAMENT_ERROR = 7074,
    CAMP_COOLDOWN_ERROR = 7075,
    SKIP_CAMP_COOLDOWN_COST = 7076,
    STREAMED_ASSET_URL_NOT_FOUND = 7077,
    /// <summary>
    /// From 8000 on, each external service or platform feature gets its own band: 8000s, 9000,
    /// 10000s, 11000s, 12000, 13000 and 14000.
    /// </summary>
    TAPJOY_GENERAL_ERROR = 8000,
    TAPJOY_UNSUPPORTED_PLATFORM_ERROR = 8001,
    VIRALS_GENERAL_ERROR = 9000,
    GAME_SERVICE_GENERAL_ERROR = 10000,
    /// <summary>
    /// The game service band continues at 10100 with feature flag and tamper detection codes.
    /// </summary>
    FEATURE_FLAGS = 10100,
    BATTLE_HACKING = 10101,
    HACKED_APP_DETECTED = 10102,
    MEMORY_HACK_DETECTED = 10103,
    SPELL_HACK_DETECTED = 10104,

    /// <summary>
    /// The asset bundle band runs from 11000 to 11006, with separate codes for download, load,
    /// manifest and timeout failures.
    /// </summary>
    ASSET_BUNDLE_ERROR = 11000,
    ASSET_BUNDLE_DOWNLOAD_ERROR = 11001,
    ASSET_BUNDLE_LOAD_ERROR = 11002,
    ASSET_BUNDLE_MANIFEST_DOWNLOAD_ERROR = 11003,
    ASSET_BUNDLE_MANIFEST_DOWNLOAD_TIMEOUT_ERROR = 11004,
    ASSET_BUNDLE_DOWNLOAD_TIMEOUT_ERROR = 11005,
    ASSET_BUNDLE_LOAD_ERROR_WILL_RETRY = 11006,
    DEEP_LINKING_ERROR = 12000,

    FYBER_ERROR = 13000,

    VIDEO_ADS_UNSUPPORTED_AD_TYPE = 14000
}

/// <summary>
/// These are plain int constants rather than an enum, so they compare with raw ints without a cast;
/// apart from -1 and 0 they run from 2 to 48.
/// </summary>
public static class ErrorCodes
{
    public const int NotError = 0;

    /// <summary>
    /// Has the same value, -1, as ErrorCode.UNKNOWN_ERROR.
    /// </summary>
    public const int UnityError = -1;

    public const int Config = 2;
    public const int EGL_Error = 3;
    public const int Audio = 4;
    public const int HardCrash = 5;
    public const int SessionError = 6;
    public const int WorldError = 7;
    public const int Network = 8;
    public const int SplineError = 9;
    public const int Multiplayer = 10;
    public const int AnimSequencer = 11;
    public const int UI = 12;
    public const int Mecanim = 13;

    public const int ResourceError = 14;
    public const int XpLevel = 15;

    /// <summary>
    /// Codes 16 to 24 cover restore, purchase, validation, consume and transaction log failures.
    /// </summary>
    public const int RestoreIAPFailed = 16;
    public const int PurchaseNotInProgress = 17;
    public const int MissingIAPParameters = 18;
    public const int PurchaseIncorrectSku = 19;
    public const int PurchaseValidationFailed = 20;
    public const int StartPurchaseCallFailedToStart = 21;
    public const int StartPurchaseResultNotOk = 22;
    public const int ConsumePurchaseCallFailedToStart = 22;
    public const int ConsumePurchaseResultNotOk = 23;
    public const int TransactionLogError = 24;
    /// <summary>
    /// These are save file codes: 25 when a save can't be loaded, 26 when it is corrupt.
    /// </summary>
    public const int CannotLoadSave = 25;
    public const int CorruptSave = 26;
    public const int CounterFail = 27;
    public const int EventFailedToStart = 28;
    public const int PlayerShopError = 29;
    public const int ThisShouldntHappen = 30;
    public const int DeepLinkError = 31;
    public const int ReceiptDecodeError = 32;
    public const int BootedInThePast = 33;
    public const int AppsFlyerConversionData = 34;
    public const int PreciseLocaleFail = 35;
    public const int SocketGatewayError = 36;
    public const int AppStorePromotedPurchaseFailed = 37;
    public const int AllianceRequestCancelledFailed = 38;
    public const int AllianceJoinFailedFull = 39;
    public const int AllianceJoinFailed = 40;
    public const int ModelPoolError = 41;
    public const int RecursiveReward = 42;
    public const int NewsIdPersistenceFail = 43;
    public const int ModelPoolDoubleRelease = 44;
    public const int MissingPrefab = 45;
    public const int ErrorParsingLeagueRoomCache = 46;
    public const int InvalidVehicleFoundInGame = 47;
    public const int InvalidGameStateChange = 48;
}
