/*
 * Holds the player's buffs, which are loaded from and saved to the profile's transfer object, and
 * answers what they add now or at a given time. Buffs are either timed, with a start and an
 * optional end, or race-limited, with a count of races; validity now is checked against server
 * time. AddBuff and RemoveBuff, and the two race prunes, fire BuffsChangedEvent on the
 * constructor's bus when they change the list. GetBonusResources counts a timed buff that ended
 * within the prune time, so calling it after PruneRaceRewardsBuffs would miss such buffs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelvotro.eventbus;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;

public class PlayerBuffs : IProfileComponent
{
    private readonly IEventBus bus;
    private readonly List<PlayerBuff> buffs = new List<PlayerBuff>();

    public PlayerBuffs(IEventBus eventBus)
    {
        bus = eventBus;
    }

    public void Dispose()
    {
    }

    public void PopulateFromTO(UserProfileTO userProfile)
    {
        buffs.Clear();
        foreach (var buffTo in userProfile.ActiveBuffs)
        {
            var buff = new PlayerBuff();
            buff.PopulateFromTO(buffTo);
            // A buff whose template is not found is dropped, since the lookups below read
            // BuffTemplate.
            if (buff.BuffTemplate != null)
                buffs.Add(buff);
        }
    }

    public void PopulateToTO(UserProfileTO userProfile)
    {
        // Timed buffs that ended longer ago than the prune time are not saved.
        PruneExpiredBuffs();
        userProfile.ActiveBuffs = buffs.Select(b =>
        {
            var buffTo = new ActiveBuffTO();
            b.PopulateToTO(buffTo);
            return buffTo;
        }).ToArray();
    }

    private static DateTime Now
    {
        get { return ServerTime.Instance.GetCurrentTime(); }
    }

    public void AddBuff(PlayerBuffTemplate template, int? durationSecondsOverride = null)
    {
        if (template == null)
            return;

        // Merging happens only when the template allows it, and only into a buff with the same Id
        // that is valid now; otherwise a new buff is added beside any expired one.
        var existing = template.AddToExistingBuff ? buffs.Find(b => b.BuffTemplate.Id == template.Id && b.IsValidAtTime(Now)) : null;
        if (existing != null)
        {
            existing.Add(template, durationSecondsOverride);
        }
        else
        {
            var buff = new PlayerBuff();
            buff.Setup(template, durationSecondsOverride);
            buffs.Add(buff);
        }

        bus.Fire(new BuffsChangedEvent());
    }

    public void RemoveBuff(PlayerBuff buff)
    {
        if (buffs.Remove(buff))
            bus.Fire(new BuffsChangedEvent());
    }

    public IEnumerable<PlayerBuff> FindByTag(Tag tag)
    {
        if (tag == null)
            return Enumerable.Empty<PlayerBuff>();
        // Buffs are returned valid or not; callers that care check the time themselves.
        return buffs.Where(b => b.BuffTemplate.Tag_id == tag.id).ToList();
    }

    public bool HasActiveBuff(Tag tag)
    {
        var now = Now;
        return FindByTag(tag).Any(b => b.IsValidAtTime(now));
    }

    public PlayerBuffTemplate[] GetActiveBuffs()
    {
        var now = Now;
        return buffs.Where(b => b.IsValidAtTime(now)).Select(b => b.BuffTemplate).ToArray();
    }

    public int GetRemainingRaceAmount(Tag tag)
    {
        // Adds up the races left over every race-limited buff with the tag, so buffs with 3 and 2
        // races give 5.
        return FindByTag(tag).Where(b => b.BuffType == PlayerBuff.PlayerBuffType.RaceLimited).Sum(b => b.RacesRemaining);
    }

    public TimeSpan GetRemainingTime(Tag tag)
    {
        var now = Now;
        var remaining = TimeSpan.Zero;
        foreach (var buff in FindByTag(tag))
        {
            // Keeps the longest time left among valid timed buffs that have an end; the result is
            // TimeSpan.Zero when there is none.
            if (buff.BuffType == PlayerBuff.PlayerBuffType.Timed && buff.HasEndTime && buff.IsValidAtTime(now) && buff.EndTime - now > remaining)
                remaining = buff.EndTime - now;
        }
        return remaining;
    }

    public float GetJobRechargeRateMultiplier(DateTime time)
    {
        // Bonus percents add up before scaling, so buffs of 25 and 50 percent give 1 + 75/100 =
        // 1.75.
        return 1f + buffs.Where(b => b.IsValidAtTime(time)).Sum(b => b.BuffTemplate.JobRechargeRateBonusPercent) / 100f;
    }

    public float GetKeyRechargeRateMultiplier(DateTime time)
    {
        return 1f + buffs.Where(b => b.IsValidAtTime(time)).Sum(b => b.BuffTemplate.KeyRechargeRateBonusPercent) / 100f;
    }

    public bool HasJobRechargeRateBonus()
    {
        var now = Now;
        return buffs.Any(b => b.IsValidAtTime(now) && b.BuffTemplate.JobRechargeRateBonusPercent > 0);
    }

    /// <summary>
    /// The next time after the given one at which a timed buff starts or ends, so rates change.
    /// </summary>
    public DateTime GetNextBuffEvent(DateTime time)
    {
        // DateTime.MaxValue is returned when no timed buff starts or ends after time; race-limited
        // buffs are skipped.
        var next = DateTime.MaxValue;
        foreach (var buff in buffs)
        {
            if (buff.BuffType != PlayerBuff.PlayerBuffType.Timed)
                continue;
            if (buff.StartTime > time && buff.StartTime < next)
                next = buff.StartTime;
            if (buff.HasEndTime && buff.EndTime > time && buff.EndTime < next)
                next = buff.EndTime;
        }
        return next;
    }

    public int GetPermanentBonusForResource(ResourceType type)
    {
        // Only SoftCurrency1 has a permanent bonus; every other type gets 0.
        if (type != ResourceType.SoftCurrency1)
            return 0;

        var now = Now;
        return buffs.Where(b => b.IsValidAtTime(now)).Sum(b => b.BuffTemplate.PermanentCashBonusPercent);
    }

    public int GetPermanentBonusResourceAmount(ResourceType type, int amount)
    {
        // Integer arithmetic rounds down: 150 at 20 percent gives 30, and 4 at 20 percent gives 0.
        return amount * GetPermanentBonusForResource(type) / 100;
    }

    /// <summary>
    /// The extra resources the end-of-race buffs give on the resources of a race. A timed buff that ran out
    /// during the race still counts (within the prune time); PruneRaceRewardsBuffs removes it afterwards.
    /// </summary>
    public ResourcesCollection GetBonusResources(ResourcesCollection sessionResources)
    {
        var bonus = new ResourcesCollection();
        var now = Now;
        var graceSeconds = GameConfigHandler.Instance.Data.GlobalConfig.PlayerBuffPruneTime;

        foreach (var buff in buffs)
        {
            if (!buff.IsEndOfRaceBuff() || !CountsAtRaceEnd(buff, now, graceSeconds))
                continue;

            var template = buff.BuffTemplate;
            AddBonus(bonus, sessionResources, ResourceType.SoftCurrency1, template.EndOfRaceSoftCurrency1BonusPercent);
            AddBonus(bonus, sessionResources, ResourceType.PremiumCurrency, template.EndOfRacePremiumBonusPercent);
            AddBonus(bonus, sessionResources, ResourceType.Xp, template.EndOfRaceXPBonusPercent);
        }

        return bonus;
    }

    private static bool CountsAtRaceEnd(PlayerBuff buff, DateTime now, int graceSeconds)
    {
        if (buff.BuffType == PlayerBuff.PlayerBuffType.RaceLimited)
            return buff.RacesRemaining > 0;
        // Timed buffs count once started and until graceSeconds past their end, so with 60 seconds
        // a buff that ended 30 seconds ago still counts.
        return buff.StartTime <= now && (!buff.HasEndTime || buff.EndTime > now.AddSeconds(-graceSeconds));
    }

    private static void AddBonus(ResourcesCollection bonus, ResourcesCollection sessionResources, ResourceType type, int percent)
    {
        // Rounds down separately for each buff and type: 250 at 10 percent adds 25, and 9 at 10
        // percent adds nothing.
        int amount = sessionResources.Get(type) * percent / 100;
        if (amount > 0)
            bonus.Add(type, amount);
    }

    /// <summary>
    /// After a race: end-of-race buffs that are no longer valid are removed.
    /// </summary>
    public void PruneRaceRewardsBuffs()
    {
        var now = Now;
        // The event fires only when something was removed.
        if (buffs.RemoveAll(b => b.IsEndOfRaceBuff() && !b.IsValidAtTime(now)) > 0)
            bus.Fire(new BuffsChangedEvent());
    }

    /// <summary>
    /// After a race: buffs limited to an amount of races count one race down and go when none is left.
    /// </summary>
    public void PruneRaceAmountLimitedBuffs()
    {
        bool changed = false;
        foreach (var buff in buffs)
        {
            if (buff.BuffType == PlayerBuff.PlayerBuffType.RaceLimited)
            {
                // Every race-limited buff is counted down, and the event fires even when none of
                // them reaches zero.
                buff.RegisterRaceStart();
                changed = true;
            }
        }

        buffs.RemoveAll(b => b.BuffType == PlayerBuff.PlayerBuffType.RaceLimited && b.RacesRemaining <= 0);

        if (changed)
            bus.Fire(new BuffsChangedEvent());
    }

    /// <summary>
    /// Timed buffs that ended more than the prune time ago are dropped.
    /// </summary>
    private void PruneExpiredBuffs()
    {
        var pruneBefore = Now.AddSeconds(-GameConfigHandler.Instance.Data.GlobalConfig.PlayerBuffPruneTime);
        // This prune is not announced on the bus; buffs that ended within the prune time stay, so
        // end-of-race bonuses can still count them.
        buffs.RemoveAll(b => b.BuffType == PlayerBuff.PlayerBuffType.Timed && b.HasEndTime && b.EndTime < pruneBefore);
    }
}
