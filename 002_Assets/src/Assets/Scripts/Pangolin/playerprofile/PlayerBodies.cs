/*
 * Keeps the list of vehicle body ids a profile has unlocked. UnlockBody adds ids and LockVehicle
 * removes them, and each change sets the BodiesUnlocked stat to the list's count. Ids are resolved
 * against the current game config when read and when saved, so ids with no matching config are
 * skipped. The constructor subscribes to config changes, and the subscription stays until Dispose
 * is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;

public class PlayerBodies : IPlayerBodies, IProfileComponent, IDisposable
{
    public enum UnlockBodyResult
    {
        Success,
        Error_BodyAlreadyUnlocked,
        Error_InvalidBody
    }

    private PlayerProfile profile;
    private List<uint> unlockedBodyIds = new List<uint>();

    public PlayerBodies(PlayerProfile profile)
    {
        this.profile = profile;
        GameConfigHandler.Instance.ConfigChanged += HandleGameConfigChanged;
    }

    /// <summary>
    /// Resolves each stored id lazily on every enumeration, and filters out ids the current config
    /// does not know instead of returning nulls.
    /// </summary>
    public IEnumerable<VehicleBodyConfig> UnlockedBodies
    {
        get { return unlockedBodyIds.Select(id => GameConfigHandler.Instance.Data.GetVehicleBodyConfigById(id)).Where(s => s != null); }
    }

    public void Dispose()
    {
        GameConfigHandler.Instance.ConfigChanged -= HandleGameConfigChanged;
    }

    /// <summary>
    /// Round-trips through a throwaway transfer object: saving drops ids missing from the new
    /// config, and loading back replaces the list with the ids that remain.
    /// </summary>
    private void HandleGameConfigChanged()
    {
        var tempTo = new UserProfileTO();
        PopulateToTO(tempTo);
        PopulateFromTO(tempTo);
    }

    public UnlockBodyResult UnlockBody(VehicleBodyConfig body, OpTypes op = OpTypes.Real)
    {
        if (body == null)
        {
            return UnlockBodyResult.Error_InvalidBody;
        }

        if (unlockedBodyIds.Contains(body.id))
        {
            return UnlockBodyResult.Error_BodyAlreadyUnlocked;
        }

        // Any other op type only runs the checks above and reports Success without changing state
        // or firing the event.
        if (op == OpTypes.Real)
        {
            unlockedBodyIds.Add(body.id);
            profile.Stats.Set(StatType.BodiesUnlocked, unlockedBodyIds.Count);
            profile.EventBus.Fire(new BodyUnlockedEvent
            {
                bodyConfig = body
            });
        }

        return UnlockBodyResult.Success;
    }

    public void PopulateFromTO(UserProfileTO userProfile)
    {
        unlockedBodyIds = userProfile.UnlockedBodies.Distinct().ToList();
    }

    public void PopulateToTO(UserProfileTO userProfile)
    {
        userProfile.UnlockedBodies = unlockedBodyIds.Where(id =>
        {
            var body = GameConfigHandler.Instance.Data.GetVehicleBodyConfigById(id);
            return body != null;
        }).ToArray();
    }

    public bool IsBodyUnlocked(VehicleBodyConfig skin)
    {
        return skin != null && unlockedBodyIds.Contains(skin.id);
    }

    public void LockVehicle(VehicleBodyConfig body)
    {
        // The garage removal below runs even when the id was not in the unlocked list.
        if (unlockedBodyIds.Remove(body.id))
        {
            profile.Stats.Set(StatType.BodiesUnlocked, unlockedBodyIds.Count);
        }
        profile.Garage.RemoveBody(body.id);
    }
}
