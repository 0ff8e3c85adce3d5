#:project ../../Assembly-CSharp.csproj
// Writes the baked GameConfig and LangConfig that ConfigHandle reads from Resources/config/ (Valvivex bytes),
// from the game's own config classes. Run from the repository root: dotnet run --file Resources/config/make-config.cs
using System.IO;
using pelvotro.pangolin.config;
using pelvotro.sharedlang;

const string Version = "1";
// The app versions these configs serve: AppConfig.IsConfigCompatibleWithApp wants min <= APP_VERSION < max.
const string MinClient = AppConfig.APP_VERSION;
const string MaxClient = "1.40";

var game = new GameConfig
{
    version = Version,
    minimumClientVersion = MinClient,
    maximumClientVersion = MaxClient,
    // The starting vehicle every profile is given (PlayerGarage.ProcessAutoUnlocks) and the fuel keys a new profile
    // starts with, full (App.StartNewGame spends one a race), each recharging in ten minutes (PlayerResources); the top
    // leaderboard's constants at their defaults (GlobalLeaderboardModel reads its size).
    // The video ads' zones (AddImplementation_UnityAds asks the ads SDK for them); the feature is on below.
    GlobalConfig = new GlobalConfig
    {
        BalanceConstants = new BalanceConstants(), StartingVehicle_id = "vehicle-1", PlayerUpgradeSet_id = "player-upgrades",
        StartingMaxSoftCurrency2 = 5, KeyRechargeSeconds = 600, TopLeaderboardConstants = new TopLeaderboardConstants(),
        VideoAdConstants = new VideoAdConstants { UnityAdsRewardedVideoZoneName = "rewardedVideo", UnityAdsInterstitialZoneName = "video" },
    },
    FeatureFlagDatabase = new[] { new FeatureFlag { id = "feature-videoads", enabled = true } },
    // One store SKU and the chest it buys: with a SKU for this platform App.Start sets up billing (PangolinIAP.Initialise).
    InAppPurchaseSkuDatabase = new[] { new InAppPurchaseSkuTemplate { id = "gems-small", googlePlaySku = "gems_small", nominalUsdCentsValue = 99 } },
    InAppPurchaseChestDatabase = new[] { new InAppPurchaseChestTemplate { id = "gems-small-chest", sku_id = "gems-small", chest_id = "gems" } },
    SystemConfig = new SystemConfig(),
    NetworkConfig = new NetworkConfig(),
    // The analytics section at its defaults: a race's end asks it which counts to report (PangolinAppsFlyerAnalytics).
    AnalyticsConfig = new AnalyticsConfig(),
    // The player's own upgrade set (drones and pickups): the main menu counts what of it can be unlocked or upgraded.
    PlayerUpgradesDatabase = new[] { new PlayerUpgrades { id = "player-upgrades" } },
    PlayerVehicleDatabase = new[] { new VehicleTemplate { id = "vehicle-1", level = 1 } },
    ZoneDatabase = new[] { new ZoneTemplate { id = "zone-1" } },
    // The first mission rank a new profile starts at (PlayerProfile.InitNewProfile; PlayerMissions saves its id).
    // The name rules (3 to 12 characters by default) the name dialog checks a new player's name against.
    NameConfig = new NameConfig(),
    MissionRankDatabase = new[] { new MissionRankTemplate { id = "rank-1" } },
    // The alliance rules PlayerAlliance reads (cache ages; no cost set: creating an alliance is free).
    AllianceConfig = new AllianceConfig(),
    // The three transformation vehicles a race's end reports the levels of (PangolinAnalytics.AddVehicleParameters).
    TransformationVehicleDatabase = new[] { new VehicleTemplate { id = "talon" }, new VehicleTemplate { id = "vulcan" }, new VehicleTemplate { id = "tempest" } },
    // The league room of the tier a new profile starts in (1): a race takes its rivals and bonus from it.
    LeagueRoomDatabase = new[] { new LeagueRoomTemplate { id = "league-1", Tier = 1, Entries = new[] { new LeagueRoomEntryTemplate { multiplier = 1 } } } },
};

// English strings: the texts the code itself falls back to for these ids.
Translation En(string id, string text)
{
    return new Translation { id = id, translations = new[] { new LangStrings { key = "en", value = text } } };
}

var lang = new LangConfig
{
    version = Version,
    minimumClientVersion = MinClient,
    maximumClientVersion = MaxClient,
    languages = new[] { new LanguageConfig { id = "en", nativeName = "English", enabled = true, defaultCulture = "en-US" } },
    translations = new[]
    {
        En("CallToAction_OK", "OK"),
        En("quit-prompt", "Do you really want to exit the app?"),
        En("quit-confirm", "Yes, exit"),
        En("quit-cancel", "No, stay"),
    },
};

string dir = Path.Combine("Resources", "config");
File.WriteAllBytes(Path.Combine(dir, "GameConfig.bytes"), game.ToBytes());
File.WriteAllBytes(Path.Combine(dir, "LangConfig.bytes"), lang.ToBytes());
System.Console.WriteLine("Wrote " + dir + "/GameConfig.bytes and LangConfig.bytes");
