#:project ../../Assembly-CSharp.csproj
// Writes the baked GameConfig and LangConfig that ConfigHandle reads from Resources/config/ (Valvivex bytes),
// from the game's own config classes. Run from the repository root: dotnet run --file Resources/config/make-config.cs
using System.IO;
using pelvotro.pangolin.config;
using pelvotro.sharedlang;
using ConfigUpgradeItem = pelvotro.pangolin.config.UpgradeItem;
using ConfigWeaponSystem = pelvotro.pangolin.config.WeaponSystem;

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
        // A continue's cost; the distances between bosses and between transformations (App.GameStarted seeds them).
        BalanceConstants = new BalanceConstants
        {
            ContinueCosts = new[] { new Resource { type = ResourceType.PremiumCurrency, amount = 50 } },
            BossMinSpawnInterval = 20000, BossMaxSpawnInterval = 30000, TransformationMinSpawnInterval = 15000, TransformationMaxSpawnInterval = 25000,
            RivalSpawnMinDistance = 1000,
            // The XP a beaten rival of the player's level gives: a tenth of the way to the next level (GameSessionModel).
            XPBalanceTable = new[] { new XPBalanceTableItem { levelDifferential = 0, xpModifier = 0.1f } },
        },
        // What a transformation pickup drops from (PickupSpawnerStrategy, at the distance App.GameStarted seeds).
        TransformationLootTable_id = "transformations",
        StartingVehicle_id = "vehicle-1", PlayerUpgradeSet_id = "player-upgrades",
        // The gems a new profile starts with (PlayerProfile.InitNewProfile): one continue's cost.
        StartingPremiumCurrency = 50,
        StartingMaxSoftCurrency2 = 5, KeyRechargeSeconds = 600, TopLeaderboardConstants = new TopLeaderboardConstants(),
        VideoAdConstants = new VideoAdConstants { UnityAdsRewardedVideoZoneName = "rewardedVideo", UnityAdsInterstitialZoneName = "video" },
        // One mission at a time, a new one an hour after it is claimed (PlayerMissions, the missions menu's recharge).
        ActiveMissionCount = 1, JobRechargeSeconds = 3600,
        // The gems a player is given for rating the game (RateGameDialog.OnYes).
        RewardForRating = new Resource { type = ResourceType.PremiumCurrency, amount = 10 },
        // The legal pages the terms dialog and the options link to (ExternalLink): placeholders of the project's own.
        TermsAndConditionsUrl = "https://example.com/terms", PrivacyPolicyUrl = "https://example.com/privacy",
        // The onboarding flows App checks at the menu (App.CheckOnboardingFlow), below.
        onboardingFlows_id = new[] { "onboarding-1", "rate-game" },
    },
    // The video ads; in a race, the rivals, bosses and transformations (GameRunner, AIVehicleSpawnStrategy, the pickups).
    FeatureFlagDatabase = new[]
    {
        new FeatureFlag { id = "feature-videoads", enabled = true }, new FeatureFlag { id = "feature-rivals", enabled = true },
        new FeatureFlag { id = "feature-bosses", enabled = true }, new FeatureFlag { id = "feature-transformations", enabled = true },
        // Live events (PlayerEvents checks them at each visit to the menu).
        new FeatureFlag { id = "feature-live-events", enabled = true },
    },
    // One store SKU and the chest it buys: with a SKU for this platform App.Start sets up billing (PangolinIAP.Initialise).
    InAppPurchaseSkuDatabase = new[] { new InAppPurchaseSkuTemplate { id = "gems-small", googlePlaySku = "gems_small", nominalUsdCentsValue = 99 } },
    InAppPurchaseChestDatabase = new[] { new InAppPurchaseChestTemplate { id = "gems-small-chest", sku_id = "gems-small", chest_id = "gems" } },
    // The chests, each shown by the currency reward dialog: the gems the SKU buys (PlayerRewards, the console's chest pages)
    // and the coins the shop sells for gems.
    ChestDatabase = new[]
    {
        new ChestTemplate { id = "gems", ChestName_id = "chest-gems-name", prefab = "UIPrefabs/CurrencyRewardDialog", Rewards = new Reward[] { new CurrencyReward { Currency = new Resource { type = ResourceType.PremiumCurrency, amount = 100 } } } },
        new ChestTemplate { id = "coins", ChestName_id = "chest-coins-name", prefab = "UIPrefabs/CurrencyRewardDialog", Rewards = new Reward[] { new CurrencyReward { Currency = new Resource { type = ResourceType.SoftCurrency1, amount = 500 } } } },
        // What the vault's shop item gives: the vault opened (PlayerVault.ProcessVaultUnlock).
        new ChestTemplate { id = "vault-unlock", chestType = ChestType.ApplyAll, ShowUnlockSequence = false, Rewards = new Reward[] { new VaultUnlockReward() } },
        // What the shop items below give (PlayerRewards.ApplySingleReward), each shown by the same reward dialog: the body, the
        // drone and an extra bullet for the race boost.
        new ChestTemplate { id = "body-1", ChestName_id = "body-1-name", prefab = "UIPrefabs/CurrencyRewardDialog", Rewards = new Reward[] { new VehicleBodyReward { body_id = 1 } } },
        new ChestTemplate { id = "drone-1", ChestName_id = "drone-1-name", prefab = "UIPrefabs/CurrencyRewardDialog", Rewards = new Reward[] { new DroneReward { Drone_id = "drone-1" } } },
        new ChestTemplate { id = "extra-bullet", ChestName_id = "extra-bullet-name", prefab = "UIPrefabs/CurrencyRewardDialog", Rewards = new Reward[] { new CurrencyReward { Currency = new Resource { type = ResourceType.BoostExtraBullet, amount = 1 } } } },
    },
    // The shop (ShopItemList, ShopItem): the gem pack of the store SKU, and a coin pack for gems that the insufficient-funds
    // dialog offers when coins run short (PlayerShop.GetFirstInsufficientFundsItem).
    ShopItems = new[]
    {
        new ShopItemTemplate { Id = "gems-pack", Name_id = "shop-gems-pack", Prefab = "UIPrefabs/Shop/ShopItem", IapChest_id = new[] { "gems-small-chest" }, Order = 1 },
        new ShopItemTemplate
        {
            Id = "coins-pack", Name_id = "shop-coins-pack", Prefab = "UIPrefabs/Shop/ShopItem", Chest_id = "coins", Order = 2,
            Cost = new Resource { type = ResourceType.PremiumCurrency, amount = 20 }, IsInsufficientFundsUpsell = true,
        },
        // The vault's opening, bought in the vault menu only.
        new ShopItemTemplate { Id = "vault-unlock", Name_id = "shop-vault-unlock", Prefab = "UIPrefabs/Shop/ShopItem", Chest_id = "vault-unlock", Cost = new Resource { type = ResourceType.PremiumCurrency, amount = 10 }, ExcludedFromShop = true },
        // The body, for coins, shown with it (ShopItemTemplate.vehicleBodyDisplay) until the player has it.
        new ShopItemTemplate
        {
            Id = "body-1", Name_id = "shop-body-1", Prefab = "UIPrefabs/Shop/ShopItem", Chest_id = "body-1", Order = 3, Cost = new Resource { type = ResourceType.SoftCurrency1, amount = 1000 },
            vehicleBodyDisplay_id = 1, UnlockedRequirement = new Requirement[] { new VehicleBodyRequirement { body_id = 1, requireNotHave = true } },
        },
        // The drone, for coins, offered in the drone menu only (UpgradePanel's lone shop item).
        new ShopItemTemplate { Id = "drone-1", Name_id = "shop-drone-1", Prefab = "UIPrefabs/Shop/ShopItem", Chest_id = "drone-1", Order = 4, Cost = new Resource { type = ResourceType.SoftCurrency1, amount = 300 }, IsDroneMenuItem = true },
        // An extra bullet for coins, which the race boost offers when the player has none (RaceBoostActionable's upsell).
        new ShopItemTemplate { Id = "extra-bullet-pack", Name_id = "shop-extra-bullet-pack", Prefab = "UIPrefabs/Shop/ShopItem", Chest_id = "extra-bullet", Order = 5, Cost = new Resource { type = ResourceType.SoftCurrency1, amount = 100 } },
    },
    // Its look and texts (VaultDisplay): one blank image however full, a name and a description for each state.
    VaultThemes = new[]
    {
        new VaultTheme
        {
            id = "vault-theme", name_id = "vault-name", description_id = "vault-desc", descriptionNowOpenable_id = "vault-desc-openable",
            descriptionFull_id = "vault-desc-full", descriptionNewlyStarted_id = "vault-desc-started", descriptionFilledRetrigger_id = "vault-desc-full",
            bonusLabel_id = "vault-bonus", images = new[] { new VaultSprite { minimumPercentFull = 0, image = "Sprites/Vault/vault" } },
        },
    },
    // The vault (PlayerVault, VaultMenu): it starts holding 100 coins, enough to open it for its shop item's 10 gems, and half
    // the coins a race picks up go into it, up to 1000.
    VaultTemplates = new[]
    {
        new VaultTemplate
        {
            id = "vault-1", enabled = true, theme_id = "vault-theme", shopItem_id = "vault-unlock",
            collectCurrencies = new[] { new VaultCurrency { resource = ResourceType.SoftCurrency1, preloadedStartAmount = 100, minimumRequiredToPermitOpening = 100, maximumStorable = 1000, awardMultiplier = 0.5f, racePickup = true } },
        },
    },
    // One player buff, an hour of 10% more coins at a race's end (PlayerBuffReward; the console's buff pages).
    PlayerBuffTemplate = new[] { new PlayerBuffTemplate { Id = "coin-boost", DurationSeconds = 3600, EndOfRaceSoftCurrency1BonusPercent = 10 } },
    // One live event, a week long and off (PlayerEvents starts none; the console's event pages set it up from now): its
    // vehicle's (blank) sprite on the menu's event panel, and one mission, a race (the panel's button claims it).
    EventDatabase = new[] { new EventTemplate
    {
        id = "event-1", Name_id = "event-1-name", EndDateMsecs = 7 * 24 * 3600 * 1000L, VehicleSprite = "Events/event-1-vehicle", EventMissions_id = new[] { "event-race" },
    } },
    // One holiday, long over (PlayerHolidays finds none current; the console's holiday pages list its one reward tier), raced
    // in the starting vehicle (its leaderboard shows that vehicle).
    holidays = new[] { new HolidayConfig
    {
        id = "holiday-1", timings = new HolidayTimings(), flavour = new HolidayFlavour { id = "holiday-1" },
        // Its ticket (a fuel key), the race fuel joining gives (HolidayButtons, AppHolidays.StartRace) and the road raced on.
        mechanics = new HolidayMechanics
        {
            id = "holiday-1", playerVehicle_id = "vehicle-1", rewardTiers = new[] { new HolidayRewardTier { rankTop = 1, rankBottom = 1, chest_id = "gems" } },
            entryCost = new Resource { type = ResourceType.SoftCurrency2, amount = 1 }, joinSetResources = new[] { new Resource { type = ResourceType.wyte, amount = 3 } }, raceZone_id = "holiday-1-zone",
            // No continue in a holiday race (GameSessionModel.HasContinuesLeft); the holiday's car comes with its gun (a free upgrade).
            maxContinues = 0, vehicleUpgrades = new[] { new HolidayVehicleUpgrade { upgradeType = UpgradeType.MainWeapon1 } },
        },
    } },
    // News the main menu's notice offers (NotificationChecker; NewsDialog), pointing at the missions menu.
    NewsConfigs = new[] { new NewsConfig { id = "news-1", titleText_id = "news-1-title", bodyText_id = "news-1-body", showNotification = true, missionsMenuCta = true } },
    // The support address the bug report's and the rating's mails go to (OptionsDialog.SendMail): a placeholder of the project's own.
    SystemConfig = new SystemConfig { CCSEmailAddress = "support@example.com" },
    // The overlay shown while a game that must be online is connecting (App.HandleNetworkStateChange).
    NetworkConfig = new NetworkConfig { connectingDialog = "Transitions/ConnectingTransition" },
    // The analytics section at its defaults: a race's end asks it which counts to report (PangolinAppsFlyerAnalytics).
    AnalyticsConfig = new AnalyticsConfig(),
    // The player's own upgrade set (drones and pickups): the main menu counts what of it can be unlocked or upgraded.
    // Its one pickup upgrade, free to unlock, then bought level by level (the pickup menu's UpgradePanel).
    PlayerUpgradesDatabase = new[] { new PlayerUpgrades { id = "player-upgrades", upgradeOptions = new[] { new ConfigUpgradeItem
    {
        upgradeType = UpgradeType.Pickup1, upgradeCategory = UpgradeCategoryType.Pickups, maxLevel = 3, locString = "upgrade-pickup1",
        levelCost = new[] { new Resource { type = ResourceType.SoftCurrency1, amount = 100 }, new Resource { type = ResourceType.SoftCurrency1, amount = 200 } },
    } } } },
    // The starting vehicle. In a race: its prefab (VehicleView.MakeView), health, speed, size, the buff it drives with,
    // which scores the distance (ScoreTracker sums the active buffs' score modifiers), and its handling: it follows the
    // player's finger (PlayerVehicleController). Its upgrades: armour (the garage's UpgradePanel buys its levels) and the main
    // gun, unlocked with the vehicle, which fires bullets; its weapon hardpoints, which the garage's VehicleItem shows
    // (SetupWeaponImage: a main and a side gun; the side gun has no upgrade to unlock it). Its name (the garage's
    // VehicleSelector), its one livery (a decal of the paint panel, PaintJobPanel) and the skin it comes in.
    // The second vehicle, the same kind of car (a little tougher and faster), is unlocked free at player level 2
    // (PlayerGarage.ProcessAutoUnlocks, as the menu shows and after each save there), which makes it the current one; the
    // garage's selector then has both to choose from.
    PlayerVehicleDatabase = new[] { new VehicleTemplate
    {
        id = "vehicle-1", name = "vehicle-1-name", level = 1, prefab = "Vehicles/vehicle-1", health = 3, speed = 600, worldSize = 100, activeBuff_id = "driving",
        handlingType = HandlingType.Input, liveries = new[] { new VehicleLiveryTemplate { slot = LiverySlot.Plain } }, defaultLivery = LiverySlot.Plain, defaultSkin_id = 1,
        upgradeOptions = new[]
        {
            new ConfigUpgradeItem
            {
                upgradeType = UpgradeType.Armor, upgradeCategory = UpgradeCategoryType.Vehicles, maxLevel = 3, locString = "upgrade-armor",
                levelCost = new[] { new Resource { type = ResourceType.SoftCurrency1, amount = 100 }, new Resource { type = ResourceType.SoftCurrency1, amount = 200 } },
            },
            new ConfigUpgradeItem { upgradeType = UpgradeType.MainWeapon1, upgradeCategory = UpgradeCategoryType.Vehicles, maxLevel = 1, locString = "upgrade-gun" },
        },
        weaponSystem = new ConfigWeaponSystem { weaponHardpoints = new[]
        {
            new WeaponHardpointItem { upgradeRef = UpgradeType.MainWeapon1, launchType = LaunchType.Fixed, weaponProgression_id = "gun" },
            new WeaponHardpointItem { upgradeRef = UpgradeType.SideWeapon1, launchType = LaunchType.Fixed, weaponProgression_id = "gun" },
        } },
    }, new VehicleTemplate
    {
        id = "vehicle-2", name = "vehicle-2-name", level = 2, prefab = "Vehicles/vehicle-2", health = 4, speed = 650, worldSize = 100, activeBuff_id = "driving",
        handlingType = HandlingType.Input, liveries = new[] { new VehicleLiveryTemplate { slot = LiverySlot.Plain } }, defaultLivery = LiverySlot.Plain, defaultSkin_id = 2,
        requirePlayerLevel = new VehicleUnlockRequirementPlayerLevel { level = 2 },
        upgradeOptions = new[]
        {
            new ConfigUpgradeItem
            {
                upgradeType = UpgradeType.Armor, upgradeCategory = UpgradeCategoryType.Vehicles, maxLevel = 3, locString = "upgrade-armor",
                levelCost = new[] { new Resource { type = ResourceType.SoftCurrency1, amount = 150 }, new Resource { type = ResourceType.SoftCurrency1, amount = 300 } },
            },
            new ConfigUpgradeItem { upgradeType = UpgradeType.MainWeapon1, upgradeCategory = UpgradeCategoryType.Vehicles, maxLevel = 1, locString = "upgrade-gun" },
        },
        weaponSystem = new ConfigWeaponSystem { weaponHardpoints = new[]
        {
            new WeaponHardpointItem { upgradeRef = UpgradeType.MainWeapon1, launchType = LaunchType.Fixed, weaponProgression_id = "gun" },
            new WeaponHardpointItem { upgradeRef = UpgradeType.SideWeapon1, launchType = LaunchType.Fixed, weaponProgression_id = "gun" },
        } },
    } },
    // The paints (the paint panel's spray cans, PlayerSkins), every player's from the start, each in the plain livery:
    // the two vehicles come in one each.
    SkinConfigs = new[]
    {
        new SkinConfig { id = 1, name_id = "skin-1-name", colours = new[] { "C0392B" }, liveries = 1 << (int)LiverySlot.Plain, autoUnlock = true },
        new SkinConfig { id = 2, name_id = "skin-2-name", colours = new[] { "2E86C1" }, liveries = 1 << (int)LiverySlot.Plain, autoUnlock = true },
    },
    WeaponProgressionDatabase = new[]
    {
        new WeaponProgressionTemplate { id = "gun", weaponLevels = new[] { new WeaponProgressionItem { weapon_id = "gun" } } },
        new WeaponProgressionTemplate { id = "laser", weaponLevels = new[] { new WeaponProgressionItem { weapon_id = "laser" } } },
    },
    WeaponDatabase = new[]
    {
        new WeaponTemplate { id = "gun", prefab = "Weapons/gun", rateOfFire = 4, numShots = 1, baseDamage = 5, projectile_id = "bullet" },
        new WeaponTemplate { id = "laser", type = WeaponType.Laser, prefab = "Weapons/laser", rateOfFire = 4, numShots = 1, baseDamage = 3 },
    },
    ProjectileDatabase = new[] { new ProjectileTemplate { id = "bullet", prefab = "Projectiles/bullet", speed = 1500, allowedHits = 1, worldSize = 20 } },
    // The zone's road, and its fauna: traffic (a van that drops coins when destroyed), a row of cones now and then, a
    // boss at the distance App.GameStarted seeds, rivals from the league room.
    // The holiday's own zone, the same road and traffic: a special zone, so its race (which has no league room) keeps to
    // it (WorldBuilderStrategy).
    ZoneDatabase = new[]
    {
        new ZoneTemplate { id = "zone-1", chunks_id = new[] { "road" }, Fauna_id = "traffic" },
        new ZoneTemplate { id = "holiday-1-zone", specialZone = true, chunks_id = new[] { "road" }, Fauna_id = "traffic" },
    },
    RoadChunkDatabase = new[] { new RoadChunkTemplate { id = "road", prefab = "Roads/road", length = 400, weighting = 1 } },
    ZoneFaunaDatabase = new[]
    {
        new ZoneFaunaTemplate
        {
            id = "traffic", MinVehicleSpawnInterval = 600, MaxVehicleSpawnInterval = 1200, ObstacleSpawnInterval = 3000, InitialNoObstacleInterval = 2000,
            Enemies_id = new[] { "van" }, Rivals_id = new[] { "rival" }, Bosses_id = new[] { "boss" }, Obstacles_id = new[] { "cones" },
        },
    },
    NpcVehicleDatabase = new[] { new VehicleTemplate { id = "van", prefab = "Vehicles/van", health = 5, speed = 300, worldSize = 100, pointsValue = 10, weighting = 1, lootTable_id = "coins" } },
    RivalVehicleDatabase = new[] { new VehicleTemplate { id = "rival", prefab = "Vehicles/rival", health = 10, speed = 400, worldSize = 100, pointsValue = 50, weighting = 1 } },
    BossVehicleDatabase = new[] { new VehicleTemplate { id = "boss", prefab = "Vehicles/boss", health = 50, speed = 400, worldSize = 200, pointsValue = 500, weighting = 1, lootTable_id = "coins", moveSequence_id = "boss-moves" } },
    // A boss comes down the road and then holds ahead of the car, from lane to lane, until it is beaten (BaseVehicleController).
    MoveSequenceDatabase = new[]
    {
        new MoveSequenceTemplate
        {
            id = "boss-moves", activationDistance = 1200,
            moves = new[] { new MoveSequenceItem { position = 0, distance = 1200, travelDuration = 1, stayDuration = 2 }, new MoveSequenceItem { position = 187, distance = 1200, travelDuration = 1, stayDuration = 2 } },
        },
    },
    ObstacleDatabase = new[] { new ObstacleTemplate { id = "cones", prefab = "Obstacles/cones", health = 1, damage = 3, worldSize = 100, pointsValue = 5, speedRelativeToRoad = true, startDistance = 1700 } },
    BuffDatabase = new[]
    {
        new BuffTemplate { id = "driving", scoreModifier = 1, lifeTimeType = BuffLifetimeType.Permanent },
        new BuffTemplate { id = "extra-bullet", extraShots = 1, lifeTimeType = BuffLifetimeType.Permanent },
    },
    ObstacleSequenceDatabase = new[] { new ObstacleSequenceTemplate { id = "cones", weighting = 1, obstacles = new[] { new ObstacleSequenceItem { template_id = "cones", spawnLane = 1 } } } },
    // One body for the starting vehicle, bought in the garage (VehicleBodiesPanel; the offline league room's bots wear one).
    VehicleBodyConfigs = new[] { new VehicleBodyConfig { id = 1, name_id = "body-1-name", prefab = "Vehicles/body-1", attachmentCost = new Resource { type = ResourceType.SoftCurrency1, amount = 500 }, hiddenWhenLocked = false } },
    // What drops: coins (the race's soft currency), now and then one of the player's drones (only once they own one), and
    // the transformation.
    PickupDatabase = new[]
    {
        new PickupTemplate { id = "coins", prefab = "Pickups/coins", worldSize = 50, pickupLevels = new[] { new PickupProgressionItem { resource = new Resource { type = ResourceType.SoftCurrency1, amount = 10 } } } },
        new PickupTemplate { id = "drone", prefab = "Pickups/drone", worldSize = 50, pickupLevels = new[] { new PickupProgressionItem { randomOwnedDrone = true } } },
        new PickupTemplate { id = "transformation", prefab = "Pickups/transformation", worldSize = 50, pickupLevels = new[] { new PickupProgressionItem { transformation_id = "talon" } } },
    },
    LootTableDatabase = new[]
    {
        new LootTableTemplate { id = "coins", quantity = 1, lootItems = new[] { new LootItem { weighting = 1, pickup_id = "coins" }, new LootItem { weighting = 1, pickup_id = "drone" } } },
        new LootTableTemplate { id = "transformations", quantity = 1, lootItems = new[] { new LootItem { weighting = 1, pickup_id = "transformation" } } },
    },
    // One drone, won as a reward (DroneReward; the drone menu's shop item sells it): it flies beside the car and fires a
    // laser up the road (WeaponView casts its beam against the cars' damage colliders); its one upgrade unlocks with it (the
    // drone menu's UpgradePanel and selector), a level for each of its two costs (PlayerGarage.UpgradeDrone counts a drone's
    // levels up to maxLevel, a vehicle's and a pickup's up to one less).
    DroneDatabase = new[] { new DroneTemplate
    {
        id = "drone-1", name = "drone-1-name", prefab = "Drones/drone-1", worldSize = 50,
        weaponHardpoints = new[] { new WeaponHardpointItem { launchType = LaunchType.Fixed, weaponProgression_id = "laser", targetOffset = 1600 } },
        upgradeOptions = new[] { new ConfigUpgradeItem
        {
            upgradeType = UpgradeType.Buff, upgradeCategory = UpgradeCategoryType.Drones, maxLevel = 2, locString = "upgrade-drone",
            levelCost = new[] { new Resource { type = ResourceType.SoftCurrency1, amount = 100 }, new Resource { type = ResourceType.SoftCurrency1, amount = 200 } },
        } },
    } },
    // A race boost the player may choose before a race: one extra bullet a shot, for a boost of that kind (PlayerRaceBoosts).
    // Its bullets are bought in the shop, which the boost offers when the player has none.
    RaceBoostTemplates = new[] { new RaceBoostTemplate { id = "extra-bullet", name_id = "extra-bullet-name", quantityCurrency = ResourceType.BoostExtraBullet, raceBuff_id = "extra-bullet", upsells_id = new[] { "extra-bullet-pack" } } },
    // The player's levels: the first a profile is at and the next (ProfileWidget's XP bar, a race's XP results, a level-up).
    PlayerLevelDatabase = new[]
    {
        new PlayerLevelTemplate { id = "level-1", Level = 1, XpRequired = 0 },
        new PlayerLevelTemplate { id = "level-2", Level = 2, XpRequired = 200, Rewards = new[] { new Resource { type = ResourceType.PremiumCurrency, amount = 5 } } },
    },
    // One daily mission: play a race (the missions menu shows it; a race's end counts it; claiming it gives its coins and a star).
    MissionDatabase = new[] { new MissionTemplate
    {
        id = "mission-1", Name_id = "mission-1-name", Desc_id = "mission-1-desc", Stat = StatType.GamesPlayed, Amount = 1, Weighting = 1, MaxLevel = 99,
        MissionCategory = MissionCategoryType.Daily, Rewards = new[] { new Resource { type = ResourceType.SoftCurrency1, amount = 50 } },
    },
    // The live event's mission: a race, for 100 coins.
    new MissionTemplate
    {
        id = "event-race", MissionCategory = MissionCategoryType.Event, Stat = StatType.GamesPlayed, Amount = 1,
        Rewards = new[] { new Resource { type = ResourceType.SoftCurrency1, amount = 100 } },
    } },
    // The name rules (3 to 12 characters by default) the name dialog checks a new player's name against.
    NameConfig = new NameConfig(),
    // The first mission rank a new profile starts at (PlayerProfile.InitNewProfile; PlayerMissions saves its id): its three
    // stars (one a claimed mission) complete it for its gems, and it starts again (PlayerMissions.CompleteMissionRank).
    MissionRankDatabase = new[] { new MissionRankTemplate { id = "rank-1", name = "Rookie", starCount = 3, Rewards = new[] { new Resource { type = ResourceType.PremiumCurrency, amount = 5 } } } },
    // The alliance rules PlayerAlliance reads (cache ages; no cost set: creating an alliance is free).
    AllianceConfig = new AllianceConfig(),
    // The three transformation vehicles a race's end reports the levels of (PangolinAnalytics.AddVehicleParameters).
    // Talon is the one a transformation pickup turns the car into for ten seconds; vulcan (heavier) and tempest (faster) are
    // driven the same way when the console's race page spawns them (MenuTestSpawnPickup).
    TransformationVehicleDatabase = new[]
    {
        new VehicleTemplate
        {
            id = "talon", prefab = "Vehicles/talon", health = 5, speed = 700, worldSize = 120, duration = 10, permanent = false, handlingType = HandlingType.Input,
            activeBuff_id = "driving",
        },
        new VehicleTemplate
        {
            id = "vulcan", prefab = "Vehicles/vulcan", health = 8, speed = 600, worldSize = 140, duration = 10, permanent = false, handlingType = HandlingType.Input,
            activeBuff_id = "driving",
        },
        new VehicleTemplate
        {
            id = "tempest", prefab = "Vehicles/tempest", health = 3, speed = 800, worldSize = 110, duration = 10, permanent = false, handlingType = HandlingType.Input,
            activeBuff_id = "driving",
        },
    },
    // The league room of the tier a new profile starts in (1): a race takes its rivals and bonus from it.
    // Its boss, whose score the player's passes to meet it; beating it ends the race as a stage cleared. Its name and the
    // rewards for beating its boss, which the league view shows (LeagueElement, LeagueViewInfo).
    LeagueRoomDatabase = new[]
    {
        new LeagueRoomTemplate
        {
            id = "league-1", Name = "league-1-name", Tier = 1, Entries = new[] { new LeagueRoomEntryTemplate { multiplier = 1 } }, BossScoreToBeat = 500, BossName = "league-boss-name",
            BossVehicle_id = "league-boss",
            Rewards = new[] { new Resource { type = ResourceType.SoftCurrency1, amount = 500 }, new Resource { type = ResourceType.PremiumCurrency, amount = 10 } },
        },
    },
    LeagueBossVehicleDatabase = new[] { new VehicleTemplate { id = "league-boss", prefab = "Vehicles/league-boss", health = 30, speed = 400, worldSize = 200, pointsValue = 100, moveSequence_id = "boss-moves" } },
    // The onboarding flows (each once; App.CheckOnboardingFlow at the menu, AppTutorial shows their phases). After the first
    // race, a phase whose dialog sends the player into the next race when tapped away (TutorialPhaseDialog.Close); after three,
    // the rate-the-game phase, whose answer opens the rating dialog (RateGameTutorialPhase).
    OnboardingFlows = new[]
    {
        new OnboardingFlowTemplate
        {
            id = "onboarding-1", tutorialPhases_id = new[] { "onboarding-1-race" },
            conditions = new[] { new StatCondition { Stat = StatType.GamesPlayed, Test = EqualityType.EqualTo, Amount = 1 } },
        },
        new OnboardingFlowTemplate
        {
            id = "rate-game", tutorialPhases_id = new[] { "rate-game" },
            conditions = new[] { new StatCondition { Stat = StatType.GamesPlayed, Test = EqualityType.GreaterThanOrEqual, Amount = 3 } },
        },
    },
    TutorialPhases = new[]
    {
        new TutorialPhaseTemplate
        {
            id = "onboarding-1-race", uiPrefab = "UIPrefabs/TutorialPhase", Title_id = "onboarding-1-title", Content_id = "onboarding-1-body", ClickAnywhereToClose = true,
            OnCloseAction = new StartRaceAction { zoneTemplate_id = "zone-1" },
        },
        new TutorialPhaseTemplate { id = "rate-game", uiPrefab = "UIPrefabs/TutorialPhase_RateGame" },
    },
};

// The texts in English (the texts the code itself falls back to for these ids) and in French.
Translation Text(string id, string en, string fr)
{
    return new Translation { id = id, translations = new[] { new LangStrings { key = "en", value = en }, new LangStrings { key = "fr", value = fr } } };
}

var lang = new LangConfig
{
    version = Version,
    minimumClientVersion = MinClient,
    maximumClientVersion = MaxClient,
    // English, the device's language unless the player chooses another (DeviceSettings.Language), and French: the options'
    // language buttons (UISetLanguage) and the console's loc/ page offer both.
    languages = new[]
    {
        new LanguageConfig { id = "en", nativeName = "English", enabled = true, defaultCulture = "en-US" },
        new LanguageConfig { id = "fr", nativeName = "Français", enabled = true, defaultCulture = "fr-FR" },
    },
    translations = new[]
    {
        Text("CallToAction_OK", "OK", "OK"),
        Text("quit-prompt", "Do you really want to exit the app?", "Voulez-vous vraiment quitter l'application ?"),
        Text("quit-confirm", "Yes, exit", "Oui, quitter"),
        Text("quit-cancel", "No, stay", "Non, rester"),
        // Texts the menus' screens show by id alone (no fallback in the code): upgrade levels, the insufficient-funds
        // dialog for coins, a failed social sign-in, OK buttons and an empty drone slot.
        Text("level-number", "Level [Level]", "Niveau [Level]"),
        Text("insufficent-funds-title-softcurrency1", "Not enough coins", "Pas assez de pièces"),
        Text("insufficent-funds-body-softcurrency1", "Get [buyAmount] coins?", "Obtenir [buyAmount] pièces ?"),
        Text("social-login-failed", "Couldn't sign in. Please try again later.", "Connexion impossible. Réessayez plus tard."),
        Text("button-ok", "OK", "OK"),
        Text("EmptyDroneSlot", "No drone", "Aucun drone"),
        // The names and texts of the baked config's items.
        Text("upgrade-armor", "Armour", "Blindage"),
        Text("upgrade-pickup1", "Pickup time", "Durée des bonus"),
        Text("upgrade-drone", "Drone power", "Puissance du drone"),
        Text("upgrade-gun", "Main gun", "Canon principal"),
        Text("extra-bullet-name", "Extra bullet", "Balle en plus"),
        Text("league-boss-name", "The Boss", "Le Boss"),
        Text("league-1-name", "Street League", "Ligue de la rue"),
        Text("vehicle-1-name", "Roadster", "Roadster"),
        Text("vehicle-2-name", "Interceptor", "Intercepteur"),
        Text("skin-1-name", "Red", "Rouge"),
        Text("skin-2-name", "Blue", "Bleu"),
        Text("drone-1-name", "Scout drone", "Drone éclaireur"),
        Text("body-1-name", "Armoured body", "Carrosserie blindée"),
        Text("mission-1-name", "Race", "Course"),
        Text("mission-1-desc", "Play {0} race", "Jouer {0} course"),
        Text("chest-gems-name", "Gems", "Gemmes"),
        Text("chest-coins-name", "Coins", "Pièces"),
        Text("shop-gems-pack", "Gem pack", "Lot de gemmes"),
        Text("shop-coins-pack", "Coin pack", "Lot de pièces"),
        Text("shop-vault-unlock", "Open the vault", "Ouvrir le coffre"),
        Text("shop-body-1", "Armoured body", "Carrosserie blindée"),
        Text("shop-drone-1", "Scout drone", "Drone éclaireur"),
        Text("shop-extra-bullet-pack", "Extra bullet", "Balle en plus"),
        Text("vault-name", "Vault", "Coffre"),
        Text("vault-desc", "Coins you pick up in races fill the vault.", "Les pièces ramassées en course remplissent le coffre."),
        Text("vault-desc-openable", "The vault can be opened!", "Le coffre peut être ouvert !"),
        Text("vault-desc-full", "The vault is full: open it!", "Le coffre est plein : ouvrez-le !"),
        Text("vault-desc-started", "The vault is filling up.", "Le coffre se remplit."),
        Text("vault-bonus", "Bonus", "Bonus"),
        Text("event-1-name", "Live event", "Événement"),
        Text("news-1-title", "New missions", "Nouvelles missions"),
        Text("news-1-body", "Play races to complete missions and earn stars.", "Faites des courses pour réussir des missions et gagner des étoiles."),
        Text("onboarding-1-title", "Nice driving!", "Bien joué !"),
        Text("onboarding-1-body", "Tap to race again and beat your rivals.", "Touchez pour refaire une course et battre vos rivaux."),
        Text("rate-game-1", "Hey [PlayerName], are you enjoying playing Fastlane?", "Salut [PlayerName], Fastlane vous plaît ?"),
    },
};

string dir = Path.Combine("Resources", "config");
File.WriteAllBytes(Path.Combine(dir, "GameConfig.bytes"), game.ToBytes());
File.WriteAllBytes(Path.Combine(dir, "LangConfig.bytes"), lang.ToBytes());
System.Console.WriteLine("Wrote " + dir + "/GameConfig.bytes and LangConfig.bytes");
