/*
 * Tracks which cosmetic skins a player profile has unlocked and which are still unseen, storing
 * skin ids and resolving them against the game config when read. PopulateFromTO builds the
 * unlocked list from stored ids, auto-unlock skins and the default skins of owned vehicles, and
 * PopulateToTO saves only the ids that cannot be rebuilt that way. The constructor subscribes to
 * vehicle unlocks and config changes, and Dispose removes both subscriptions. Livery slots come
 * from OR-ing each unlocked skin's livery bit mask.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pangolin.Utility;

/// <summary>
/// Keeps track of all user cosmetic unlockables.
/// Note that there's redundancy in this class behavior. The owner of a skin can either be the vehicle unlocked or PlayerSkins unlocked.
/// For example, if the vehicle used to unlock a skin is no longer available (owned), the skin is then moved from vehicle category to player category.
/// The reason why it's made that way is that it makes it easier to manage data and custom overrides in the backend, on a per-user basis.
/// </summary>
public class PlayerSkins : IProfileComponent
{
    private PlayerProfile profile;
    /// <summary>
    /// Ids can outlive their config; readers skip ids whose config lookup returns null rather than
    /// removing them.
    /// </summary>
    private List<uint> unlockedSkinIds = new List<uint>();
    private List<uint> unlockedUnseenSkinIds = new List<uint>();

    public enum UnlockSkinResult
    {
        Success,
        Error_SkinAlreadyUnlocked,
        Error_InvalidSkin
    }

    public PlayerSkins(PlayerProfile profile)
    {
        this.profile = profile;

        profile.EventBus.AddListener<VehicleUnlocked>(HandleVehicleUnlocked);
        GameConfigHandler.Instance.ConfigChanged += HandleGameConfigChanged;
    }

    /// <summary>
    /// Gets all unlocked skins.
    /// </summary>
    public IEnumerable<SkinConfig> UnlockedSkins
    {
        get { return unlockedSkinIds.Select(id => GameConfigHandler.Instance.Data.GetSkinConfigById(id)).Where(s => s != null); }
    }

    public IEnumerable<SkinConfig> UnseenSkins
    {
        get { return unlockedUnseenSkinIds.Select(id => GameConfigHandler.Instance.Data.GetSkinConfigById(id)).Where(s => s != null); }
    }

    public void Dispose()
    {
        profile.EventBus.RemoveListener<VehicleUnlocked>(HandleVehicleUnlocked);

        GameConfigHandler.Instance.ConfigChanged -= HandleGameConfigChanged;
    }

    /// <summary>
    /// When a vehicle is unlocked its default skin/vanity alias is unlocked.
    /// </summary>
    private void HandleVehicleUnlocked(VehicleUnlocked vehicleUnlocked)
    {
        // Vehicle default skins are never flagged as new, and the profile is marked dirty even
        // when the skin was already unlocked.
        UnlockSkin(vehicleUnlocked.template.defaultSkin, false);
        profile.MarkDirty();
    }

    private void HandleGameConfigChanged()
    {
        //force update of skins.
        var userProfile = new UserProfileTO();
        // The round trip rebuilds the derived unlocks against the new config; Vehicles must be set
        // before PopulateFromTO because it reads them to add vehicle default skins.
        PopulateToTO(userProfile);
        userProfile.Vehicles = profile.Garage.Vehicles.ToArray();
        PopulateFromTO(userProfile);
    }

    /// <summary>
    /// Gets a list of all unlocked liveries.
    /// </summary>
    public List<LiverySlot> GetUnlockedLiveries()
    {
        int slotMask = GetUnlockedLiveriesMask();

        var slots = (LiverySlot[])Enum.GetValues(typeof(LiverySlot));
        List<LiverySlot> unlocked = new List<LiverySlot>();

        for (int i = 0; i < slots.Length; i++)
        {
            LiverySlot slot = slots[i];
            // Each slot's enum value is a bit index: a mask of 5 (binary 101) yields the slots
            // with values 0 and 2.
            if ((slotMask & (1 << (int)slot)) != 0)
            {
                unlocked.Add(slot);
            }
        }

        return unlocked;
    }

    public int GetUnlockedLiveriesMask()
    {
        int mask = 0;
        foreach (var skin in UnlockedSkins)
        {
            // A slot counts as unlocked if any unlocked skin covers it; with no skins the mask is
            // 0.
            mask |= skin.liveries;
        }

        return mask;
    }

    public void LockSkin(SkinConfig skin)
    {
        // Removing from both lists keeps a locked skin from staying flagged as unseen.
        unlockedSkinIds.Remove(skin.id);
        unlockedUnseenSkinIds.Remove(skin.id);
        profile.MarkDirty();
    }

    public UnlockSkinResult UnlockSkin(SkinConfig skin, bool showAsNew, OpTypes op = OpTypes.Real)
    {
        if (skin == null)
        {
            return UnlockSkinResult.Error_InvalidSkin;
        }

        // This check runs before the op check, so a non-Real op still reports an already unlocked
        // skin.
        if (unlockedSkinIds.Contains(skin.id))
        {
            return UnlockSkinResult.Error_SkinAlreadyUnlocked;
        }

        // Any other op type only validates: it returns Success without changing state, marking
        // dirty or firing the event.
        if (op == OpTypes.Real)
        {
            unlockedSkinIds.Add(skin.id);
            if (showAsNew)
            {
                unlockedUnseenSkinIds.Add(skin.id);
            }
            profile.MarkDirty();
            profile.EventBus.Fire(new SkinUnlockedEvent { skinConfig = skin });
        }

        return UnlockSkinResult.Success;
    }

    public void PopulateFromTO(UserProfileTO userProfile)
    {
        // Distinct removes overlaps between the four sources; old ids with no current config are
        // dropped.
        unlockedSkinIds = userProfile.UnlockedSkins
            .Concat(userProfile.UnlockedSkinsOld.Select(GameConfigHandler.Instance.GetSkinConfigByOldId).Where(s => s != null).Select(s => s.id))
            .Concat(GameConfigHandler.Instance.Data.SkinConfigs.Where(sc => sc.autoUnlock).Select(sc => sc.id))
            .Concat(GetVehicleUnlockedSkins(userProfile.Vehicles.Select(v => v.Template)))
            .Distinct()
            .ToList();

        // Unseen ids are not deduplicated or checked against the unlocked list.
        unlockedUnseenSkinIds = userProfile.UnseenSkins
            .Concat(userProfile.UnseenSkinsOld.Select(GameConfigHandler.Instance.GetSkinConfigByOldId).Where(s => s != null).Select(s => s.id))
            .ToList();
    }

    public void PopulateToTO(UserProfileTO userProfile)
    {
        // Auto-unlock skins, available vehicles' default skins and ids with no config are not
        // saved, since loading rebuilds the first two.
        userProfile.UnlockedSkins = unlockedSkinIds
            .Where(id =>
            {
                var config = GameConfigHandler.Instance.Data.GetSkinConfigById(id);
                return config != null && !config.autoUnlock;
            })
            .Except(GetVehicleUnlockedSkins(profile.AvailableVehicles))         
            .ToArray();

        userProfile.UnseenSkins = unlockedUnseenSkinIds.ToArray();
    }

    private static IEnumerable<uint> GetVehicleUnlockedSkins(IEnumerable<string> vehicleIds)
    {
        return vehicleIds.Select(v => GameConfigHandler.Instance.Data.GetPlayerVehicleDatabaseById(v))
            .Where(pv => pv != null)
            .Select(vehicleDb => vehicleDb.GetDefaultSkinId())
            .Where(s => s != 0);
    }

    public bool IsLiveryUnlocked(LiverySlot livery)
    {
        return GetFirstSkinForSlot(livery) != null;
    }

    public SkinConfig GetFirstSkinForSlot(LiverySlot livery)
    {
        // Returns the first matching skin in unlocked-list order, or null.
        return UnlockedSkins.FirstOrDefault(s => ((s.liveries & (1 << (int)livery)) != 0));
    }

    public bool IsSkinUnlocked(SkinConfig skin)
    {
        return skin != null && unlockedSkinIds.Contains(skin.id);
    }

    public bool IsSkinUnseen(SkinConfig skin)
    {
        return skin != null && unlockedUnseenSkinIds.Contains(skin.id);
    }

    public void SetSeenSkins()
    {
        unlockedUnseenSkinIds.Clear();
        profile.MarkDirty();
    }
}
