/*
 * Wraps the game config data from the base handle with lookups for the client: resource names and
 * sprites, vehicles, drones, player levels, league rooms, purchase SKUs, skins, race boosts and
 * holidays. Several lookups build a dictionary cache on first use. HandleConfigChanged drops those
 * caches on every config change, so the next lookup rebuilds them from the new data. Save and Set
 * parse incoming bytes and pass them to the base only when AppConfig accepts that config. One
 * shared instance is created lazily through Instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using pelvotro.pangolin.config;
using valvivex;
using Random = UnityEngine.Random;

//-------------------------------------------------------------------------------------------------
public class GameConfigHandler : ConfigHandle<GameConfig>
{
    ///////////////////////////////////////////////////////////////////////
    // child classes and enums

    public enum EventSprite
    {
        /// <summary>
        /// Keys for sprites that only arrive through SetEventSprite; nothing here loads them from
        /// config.
        /// </summary>
        PickupCurrency1,
        PickupCurrency2,
        PickupCurrency3
    }

    ///////////////////////////////////////////////////////////////////////
    // fields

    // used to cache configs from sets so we don't need to linear search on them
    private Dictionary<int, VehicleTemplate> _playerVehiclesByLevel;
    /// <summary>
    /// Built on first GetPlayerLevel from PlayerLevelDatabase; null means not built yet.
    /// </summary>
    private Dictionary<int, PlayerLevelTemplate> _playerLevelsCache;
    /// <summary>
    /// Built on first GetSkinConfigByOldId; it holds only skins with a non-empty oldId.
    /// </summary>
    private Dictionary<string, SkinConfig> _skinByOldIdCache;

    /// <summary>
    /// Holds sprites given to SetResourceSprite and sprites found by GetResourceSprite; failed
    /// loads are never stored.
    /// </summary>
    private readonly Dictionary<ResourceType, Sprite> resourceSprites = new Dictionary<ResourceType, Sprite>();
    private readonly Dictionary<ResourceType, Sprite> blurredResourceSprites = new Dictionary<ResourceType, Sprite>();
    private readonly Dictionary<EventSprite, Sprite> eventSprites = new Dictionary<EventSprite, Sprite>();

    ///////////////////////////////////////////////////////////////////////
    // events

    public Action OnResourceSpriteChanged = () => { };
    /// <summary>
    /// Both events start as empty lambdas, so Invoke needs no null check.
    /// </summary>
    public Action OnEventSpriteChanged = () => { };

    ///////////////////////////////////////////////////////////////////////
    // methods

    public GameConfigHandler(ValvivexRoot root, ValvivexRoot bakedRoot) : base(root, bakedRoot)
    {
        new StringKeyStringValuePair();
        // Ties every cache below to the lifetime of the current config data.
        ConfigChanged += HandleConfigChanged;
    }

    private static GameConfigHandler _instance;

    public static GameConfigHandler Instance
    {
        get
        {
            if (_instance == null)
            {
                // Created with the default and baked roots on first access; the setter can replace
                // it, and InstanceNoCreate never creates it.
                _instance = new GameConfigHandler(
                    ValvivexItem.DefaultRoot,
                    FastlaneBakedConfigRoot.BakedRoot);
            }
            return _instance;
        }
        set { _instance = value; }
    }

    // Returns singleton if it exists - does not create it
    public static GameConfigHandler InstanceNoCreate
    {
        get { return _instance; }
    }

    private void HandleConfigChanged()
    {
        if (this != null)
        {
            // rebuild caches
            _playerLevelsCache = null;
            _skinByOldIdCache = null;
            _playerVehiclesByLevel = null;
            // Sprites given through SetResourceSprite or SetEventSprite are discarded here too, so
            // callers must set them again after a config change.
            resourceSprites.Clear();
            blurredResourceSprites.Clear();
            eventSprites.Clear();
        }
    }

    protected override bool IsCacheExpired()
    {
        // A stored config counts as stale whenever the app version has changed.
        return App.Instance.DidAppVersionChange();
    }

    public override string GetBakedResourcePath()
    {
        return "config/" + Name;
    }

    public string GetResourceName(ResourceType type)
    {
        // Five types have fixed display keys; any other type returns its enum name.
        if (type == ResourceType.PremiumCurrency)
        {
            return "DIAMONDS";
        }
        else if (type == ResourceType.SoftCurrency1)
        {
            return "CASH";
        }
        else if (type == ResourceType.SoftCurrency2)
        {
            return "KEYS";
        }
        else if (type == ResourceType.Level)
        {
            return "LEVEL";
        }
        else if (type == ResourceType.Xp)
        {
            return "XP";
        }
        return type.ToString();
    }

    public void SetEventSprite(EventSprite spriteType, Sprite sprite)
    {
        eventSprites[spriteType] = sprite;
        // Listeners are notified on every call, even when the same sprite is set again.
        OnEventSpriteChanged.Invoke();
    }

    public Sprite GetEventSprite(EventSprite spriteType)
    {
        Sprite sprite;
        if (eventSprites.TryGetValue(spriteType, out sprite))
        {
            return sprite;
        }

        return null;
    }

    public void SetResourceSprite(ResourceType type, Sprite sprite)
    {
        resourceSprites[type] = sprite;
        OnResourceSpriteChanged.Invoke();
    }

    /// <summary>
    /// Looks in the cache first. It then uses the first config entry whose type matches and whose
    /// icon is non-empty. Last it tries "Icons/" plus the enum name, so PremiumCurrency becomes
    /// "Icons/PremiumCurrency".
    /// </summary>
    public Sprite GetResourceSprite(ResourceType type)
    {
        Sprite sprite;
        if (resourceSprites.TryGetValue(type, out sprite))
        {
            return sprite;
        }

        Sprite resourceSprite = null;
        if (Data.ResourcesConfig != null)
        {
            foreach (ResourceConfig res in Data.ResourcesConfig.resources)
            {
                if (res.resource == type && !string.IsNullOrEmpty(res.icon))
                {
                    resourceSprite = ResourceCache.Load<Sprite>(res.icon);
                    break;
                }
            }
        }
        if (resourceSprite == null)
            resourceSprite = ResourceCache.Load<Sprite>("Icons/" + type);
        // Only a found sprite is cached; a type with no sprite is loaded again on every call.
        if (resourceSprite != null)
            resourceSprites[type] = resourceSprite;

        return resourceSprite;
    }

    public Sprite GetBlurredResourceSprite(ResourceType type)
    {
        Sprite sprite;
        if (blurredResourceSprites.TryGetValue(type, out sprite))
        {
            return sprite;
        }

        Sprite blurredResourceSprite = null;
        // Same order as GetResourceSprite but uses blurredIcon and the "Icons/Blurred/" fallback.
        foreach (ResourceConfig res in Data.ResourcesConfig.resources)
        {
            if (res.resource == type)
            {
                string iconPath = res.blurredIcon;
                if (!string.IsNullOrEmpty(iconPath))
                {
                    blurredResourceSprite = ResourceCache.Load<Sprite>(iconPath);
                    break;
                }
            }
        }
        if (blurredResourceSprite == null)
            blurredResourceSprite = ResourceCache.Load<Sprite>("Icons/Blurred/" + type);
        if (blurredResourceSprite != null)
            blurredResourceSprites[type] = blurredResourceSprite;

        return blurredResourceSprite;
    }

    public VehicleTemplate GetVehicleById(string id)
    {
        // Tables are searched in this order: player, NPC, rival, transformation, league boss,
        // boss. An id present in several tables resolves to the earliest one.
        VehicleTemplate vehicle = Data.GetPlayerVehicleDatabaseById(id);
        if (vehicle != null)
        {
            return vehicle;
        }

        vehicle = Data.GetNpcVehicleDatabaseById(id);
        if (vehicle != null)
        {
            return vehicle;
        }

        vehicle = Data.GetRivalVehicleDatabaseById(id);
        if (vehicle != null)
        {
            return vehicle;
        }

        vehicle = Data.GetTransformationVehicleDatabaseById(id);
        if (vehicle != null)
        {
            return vehicle;
        }

        vehicle = Data.GetLeagueBossVehicleDatabaseById(id);
        if (vehicle != null)
        {
            return vehicle;
        }

        return Data.GetBossVehicleDatabaseById(id);
    }

    public DroneTemplate GetDroneById(string id)
    {
        return Data.GetDroneDatabaseById(id);
    }

    // The player's own drone of this template, or null if the drone is not owned (or none is given).
    public pelvotro.pangolin.model.DroneProfileTO GetDroneIfOwned(IPlayerGarage garage, DroneTemplate drone)
    {
        // A null drone gives null without touching the garage; otherwise the garage answers.
        return drone != null ? garage.GetDrone(drone) : null;
    }

    public float GetSocialLoginTimeout()
    {
        // Uses the SocialConfig default when the config has no social section.
        return Data.SocialConfig != null ? Data.SocialConfig.loginTimeoutSeconds : SocialConfig.DefaultLoginTimeoutSeconds;
    }

    internal MissionRankTemplate GetNextMissionRank(MissionRankTemplate missionRank)
    {
        int index = ArrayUtils.IndexOf(Data.MissionRankDatabase, missionRank);
        if (index < 0)
            return null;
        // Wraps around, so the last rank's next is the first: with 5 ranks, index 4 gives index 0.
        // An unknown rank gives null.
        return Data.MissionRankDatabase[(index + 1) % Data.MissionRankDatabase.Length];
    }

    public int GetNumUpgradeLevels(VehicleTemplate template, int index)
    {
        // The index must be a valid hardpoint index; a template without a weapon system reports 0
        // levels.
        if (template.weaponSystem != null)
            return template.weaponSystem.weaponHardpoints[index].weaponProgression.weaponLevels.Length;
        return 0;
    }

    public PlayerLevelTemplate GetPlayerLevel(int level)
    {
        if (_playerLevelsCache == null)
        {
            _playerLevelsCache = new Dictionary<int, PlayerLevelTemplate>();
            // A later entry with the same Level replaces an earlier one in the cache.
            foreach (PlayerLevelTemplate lvl in Data.PlayerLevelDatabase)
                _playerLevelsCache[lvl.Level] = lvl;
        }
        PlayerLevelTemplate result;
        // A level with no entry leaves result as null.
        _playerLevelsCache.TryGetValue(level, out result);
        return result;
    }

    public VehicleTemplate GetPlayerVehicleTemplateByVehicleLevel(int level)
    {
        if (_playerVehiclesByLevel == null)
            _playerVehiclesByLevel = Data.PlayerVehicleDatabase.ToDictionary((VehicleTemplate v) => (int)v.level);
        VehicleTemplate result;
        _playerVehiclesByLevel.TryGetValue(level, out result);
        return result;
    }

    public GlobalConfig GlobalConfig
    {
        get { return Data.GlobalConfig; }
    }

    public BalanceConstants BalanceConstants
    {
        get { return Data.GlobalConfig.BalanceConstants; }
    }

    public VideoAdConstants VideoAdConstants
    {
        get { return Data.GlobalConfig.VideoAdConstants; }
    }

    public LeagueRoomTemplate GetLeagueRoom(int tier)
    {
        LeagueRoomTemplate room = ArrayUtils.Find(Data.LeagueRoomDatabase, r => r.Tier == tier);
        return room;
    }

    public LeagueRoomTemplate GetLeagueRoom(PlayerProfile profile)
    {
        return GetLeagueRoom(profile.LeagueTier);
    }

    public LeagueRoomEntryTemplate GetLeagueRoomEntry(PlayerProfile profile)
    {
        LeagueRoomTemplate roomTemplate = Instance.GetLeagueRoom(profile.LeagueTier);

        // Use the last configured entry if position was outside the array
        if (roomTemplate.Entries.Length <= profile.LeaguePosition)
        {
            // Positions at or past the end map to the last entry: with 3 entries, positions 3 and
            // 7 both give Entries[2].
            return roomTemplate.Entries[roomTemplate.Entries.Length - 1];
        }

        var roomEntry = roomTemplate.Entries[profile.LeaguePosition];
        return roomEntry;
    }

    public InAppPurchaseSkuTemplate[] GetSkuTemplateFromSkuId(string skuId, RuntimePlatform platform)
    {
        return Enumerable.ToArray(ArrayUtils.FindAll(Data.InAppPurchaseSkuDatabase,
            delegate (InAppPurchaseSkuTemplate template)
            {
                // Only iPhone and Android are matched, against their own SKU field; any other
                // platform gives an empty array.
                return
                    (platform == RuntimePlatform.IPhonePlayer && template.appStoreSku == skuId) ||
                    (platform == RuntimePlatform.Android && template.googlePlaySku == skuId);
            }));
    }

    public InAppPurchaseChestTemplate[] GetSkuPurchaseChestTemplate(InAppPurchaseSkuTemplate skuTemplate)
    {
        // Chests belong to a SKU when their sku_id equals the SKU template's id.
        return Enumerable.ToArray(ArrayUtils.FindAll(Data.InAppPurchaseChestDatabase,
            delegate (InAppPurchaseChestTemplate template) { return template.sku_id == skuTemplate.id; }));
    }

    public override void Save(byte[] bytes)
    {
        // The bytes are parsed first only to check the config's version. An incompatible config is
        // not saved, and only a warning is logged.
        var config = ProtoItem.FromBytes<GameConfig>(bytes);
        if (AppConfig.IsConfigCompatibleWithApp(config))
        {
            base.Save(bytes);
        }
        else
        {
            Logger.WarnCh("config", "Not saving gameconfig ", config.version,
                VersionCompare.ParseVersion(config.version),
                " as it's not compatible with ", "1.39.1.5667", VersionCompare.ParseVersion("1.39.1.5667"));
        }
    }

    public override void Set(byte[] bytes)
    {
        // An incompatible config never reaches base.Set, so the current data stays in place.
        var config = ProtoItem.FromBytes<GameConfig>(bytes);
        if (AppConfig.IsConfigCompatibleWithApp(config))
        {
            base.Set(bytes);
        }
        else
        {
            Logger.WarnCh("config", "Dropping gameconfig ", config.version,
                VersionCompare.ParseVersion(config.version),
                " as it's not compatible with ", "1.39.1.5667", VersionCompare.ParseVersion("1.39.1.5667"));
        }
    }

    public SkinConfig GetSkinConfigByOldId(string templateDefaultSkinOld)
    {
        if (_skinByOldIdCache == null)
        {
            _skinByOldIdCache = new Dictionary<string, SkinConfig>();
            foreach (SkinConfig cfg in Data.SkinConfigs)
            {
                if (!string.IsNullOrEmpty(cfg.oldId))
                {
                    _skinByOldIdCache[cfg.oldId] = cfg;
                }
            }
        }
        SkinConfig result;
        // A null or empty id returns null without a lookup, because a Dictionary throws on a null
        // key.
        if (!string.IsNullOrEmpty(templateDefaultSkinOld))
        {
            _skinByOldIdCache.TryGetValue(templateDefaultSkinOld, out result);
        }
        else
        {
            result = null;
        }
        return result;
    }

    public RaceBoostTemplate GetRaceBoostTemplate(ResourceType currency)
    {
        // to run the trial, we restrict to a single boost for each currency.
        foreach (RaceBoostTemplate template in Data.RaceBoostTemplates)
        {
            // The first enabled template for the currency wins; later matches are ignored.
            if (template.enabled && template.quantityCurrency == currency)
            {
                return template;
            }
        }
        return null;
    }

    // The holiday showing at this time (from its show date until it hides), if any.
    public HolidayConfig GetHolidayAt(DateTime time)
    {
        foreach (HolidayConfig holiday in Data.holidays)
        {
            // The window is half-open: the show date is included and the hide date excluded. Null
            // entries are skipped.
            if (holiday != null && time >= holiday.GetShowDate() && time < holiday.GetHolidayHide())
            {
                return holiday;
            }
        }
        return null;
    }

    // The first holiday to show after this time, if any.
    public HolidayConfig GetNextHolidayFrom(DateTime time)
    {
        HolidayConfig next = null;
        foreach (HolidayConfig holiday in Data.holidays)
        {
            // Only show dates strictly after the time count; on equal show dates the earlier list
            // entry is kept.
            if (holiday != null && holiday.GetShowDate() > time && (next == null || holiday.GetShowDate() < next.GetShowDate()))
            {
                next = holiday;
            }
        }
        return next;
    }

    // The last holiday to have shown before this time, if any.
    public HolidayConfig GetNearestHolidayBefore(DateTime time)
    {
        HolidayConfig nearest = null;
        foreach (HolidayConfig holiday in Data.holidays)
        {
            // Picks the latest show date at or before the time, whether or not that holiday has
            // hidden yet.
            if (holiday != null && holiday.GetShowDate() <= time && (nearest == null || holiday.GetShowDate() > nearest.GetShowDate()))
            {
                nearest = holiday;
            }
        }
        return nearest;
    }

    public HolidayConfig GetCurrentHoliday()
    {
        // Evaluates against the current UTC time from the shared provider.
        return GetHolidayAt(pelvotro.pangolin.Util.UtcDateTimeProvider.Instance.GetUtcNow());
    }
}
