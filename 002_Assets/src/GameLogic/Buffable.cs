/*
 * Tracks the buffs active on one entity, the stack count per template, and simulated time. AddBuff
 * either stores a timed or lasting buff model or applies a single-use effect at once. Tick
 * advances time in half-second pulses, applying the summed damage, heal and shields of active
 * buffs and expiring timed buffs. The aggregate properties are computed on every read: additive
 * stats start from 0 and multiplicative stats start from 1. Init must supply the Health before
 * buffs are added or ticked, and PoolReset clears everything so the object can be reused.
 */
using System;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using UnityEngine;

public class Buffable : ITickable
{
    public readonly Command<BuffTemplate> OnBuffActivatedEvent = new Command<BuffTemplate>();
    public readonly Command<BuffTemplate> OnBuffDeactivatedEvent = new Command<BuffTemplate>();

    /// <summary>
    /// Number of active models per template. Add, remove and expire paths adjust it, and AddBuff
    /// uses it to enforce the stack cap.
    /// </summary>
    private Dictionary<BuffTemplate, int> ActiveStacks = new Dictionary<BuffTemplate, int>();

    private Health Health;
    private List<BuffModel> ActiveBuffs = new List<BuffModel>();

    /// <summary>
    /// Time of the next half-second pulse. It starts at 0, so the first Tick with a positive delta
    /// pulses at time 0.
    /// </summary>
    private float NextTick;
    private float CurrentTime;

    private Action<BuffTemplate> _buffActivated;
    private Action<BuffTemplate> _buffDeactivated;

    /// <summary>
    /// The bound delegates are created once, so every Init registers the same instances and
    /// ClearListeners followed by Init does not trip the duplicate check.
    /// </summary>
    public Buffable()
    {
        _buffActivated = BuffActivated;
        _buffDeactivated = BuffDeactivated;
    }

    public void Init(Health health)
    {
        // Stored so that invulnerability, periodic damage, heal and shields can be applied later.
        Health = health;

        OnBuffActivatedEvent.AddListener(_buffActivated);
        OnBuffDeactivatedEvent.AddListener(_buffDeactivated);
    }

    /// <summary>
    /// Drops all listeners, including the sound handlers that Init added. Init must run again
    /// before reuse.
    /// </summary>
    public void PoolReset()
    {
        OnBuffActivatedEvent.ClearListeners();
        OnBuffDeactivatedEvent.ClearListeners();

        ActiveStacks.Clear();
        ActiveBuffs.Clear();

        Health = null;

        NextTick = 0;
        CurrentTime = 0;
    }

    private void BuffDeactivated(BuffTemplate buff)
    {
        if (!string.IsNullOrEmpty(buff.sfxEvent))
            App.Instance.Sound.Stop(buff.sfxEvent);
    }

    private void BuffActivated(BuffTemplate buff)
    {
        if (!string.IsNullOrEmpty(buff.sfxEvent))
            App.Instance.Sound.Play(buff.sfxEvent);
    }

    /// <summary>
    /// Per-pulse damage is the sum across every active model, so stacks add up.
    /// </summary>
    public int Damage
    {
        get
        {
            int result = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result += ActiveBuffs[i].Template.damage;
            return result;
        }
    }

    public int Heal
    {
        get
        {
            int result = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result += ActiveBuffs[i].Template.heal;
            return result;
        }
    }

    public int Shields
    {
        get
        {
            int result = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result += ActiveBuffs[i].Template.shields;
            return result;
        }
    }

    public int DamageBonus
    {
        get
        {
            int result = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result += ActiveBuffs[i].Template.damageBonus;
            return result;
        }
    }

    /// <summary>
    /// Multiplicative: buffs of 1.5 and 2 give 3, and no buffs gives 1.
    /// </summary>
    public float DamageModifier
    {
        get
        {
            float result = 1;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result *= ActiveBuffs[i].Template.damageModifier;
            return result;
        }
    }

    public float XPModifier
    {
        get
        {
            float result = 1;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result *= ActiveBuffs[i].Template.xpModifier;
            return result;
        }
    }

    public float CashModifier
    {
        get
        {
            float result = 1;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result *= ActiveBuffs[i].Template.cashModifier;
            return result;
        }
    }

    public float SpeedBonus
    {
        get
        {
            float result = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result += ActiveBuffs[i].Template.speedBonus;
            return result;
        }
    }

    public float SpeedModifier
    {
        get
        {
            float result = 1;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result *= ActiveBuffs[i].Template.speedModifer;
            return result;
        }
    }

    public float FireRateModifier
    {
        get
        {
            float result = 1;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result *= ActiveBuffs[i].Template.fireRateModifier;
            return result;
        }
    }

    /// <summary>
    /// Multiplies the integer shot counts and then converts the product to float.
    /// </summary>
    public float ShotCountModifier
    {
        get
        {
            int result = 1;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result *= ActiveBuffs[i].Template.shotCountModifier;
            return result;
        }
    }

    public int ExtraShots
    {
        get
        {
            int result = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result += ActiveBuffs[i].Template.extraShots;
            return result;
        }
    }

    public float DifficultyModifier
    {
        get
        {
            float result = 1;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result *= ActiveBuffs[i].Template.difficultyModifier;
            return result;
        }
    }

    public float DifficultyBonus
    {
        get
        {
            float result = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result += ActiveBuffs[i].Template.difficultyBonus;
            return result;
        }
    }

    public float CollisionScaleModifier
    {
        get
        {
            float result = 1;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result *= ActiveBuffs[i].Template.collisionScaleModifier;
            return result;
        }
    }

    /// <summary>
    /// Additive from 0, unlike the other modifiers.
    /// </summary>
    public float ScoreModifier
    {
        get
        {
            float result = 0;
            for (int i = 0; i < ActiveBuffs.Count; i++)
                result += ActiveBuffs[i].Template.scoreModifier;
            return result;
        }
    }

    /// <summary>
    /// True if any active buff has durationBoost. GetEffectiveBuffDuration reads it to lengthen new
    /// and refreshed timed buffs.
    /// </summary>
    public bool PowerupTimeModifier
    {
        get
        {
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                if (ActiveBuffs[i].Template.durationBoost)
                    return true;
            }

            return false;
        }
    }

    public bool Piercing
    {
        get
        {
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                if (ActiveBuffs[i].Template.piercing)
                    return true;
            }

            return false;
        }
    }

    public bool Magnet
    {
        get
        {
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                if (ActiveBuffs[i].Template.magnet)
                    return true;
            }

            return false;
        }
    }

    public bool Zoom
    {
        get
        {
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                if (ActiveBuffs[i].Template.zoom)
                    return true;
            }

            return false;
        }
    }

    public bool Critical
    {
        get
        {
            for (int i = 0; i < ActiveBuffs.Count; i++)
            {
                if (ActiveBuffs[i].Template.critical)
                    return true;
            }

            return false;
        }
    }

    public bool IsBuffActive(BuffTemplate template)
    {
        // Matches by template id, whereas RemoveBuff and AddBuff compare template references.
        return ActiveBuffs.Find(s => s.Template.id == template.id) != null;
    }

    /// <summary>
    /// A null model does nothing. Otherwise the model is removed, its invulnerability is released,
    /// its stack is decremented, and then listeners are told.
    /// </summary>
    public void RemoveBuff(BuffModel model)
    {
        if (model != null)
        {
            ActiveBuffs.Remove(model);
            BuffRemoved(model);
            ActiveStacks[model.Template]--;
            OnBuffDeactivatedEvent.Fire(model.Template);
        }
    }

    public void RemoveBuff(BuffTemplate buffTemplate)
    {
        // Removes only the first model of that template; its other stacks stay active.
        var match = ActiveBuffs.Find(s => s.Template == buffTemplate);
        RemoveBuff(match);
    }

    public void RemoveAllBuffs()
    {
        // Iterates a copy so that removing from ActiveBuffs does not disturb the loop.
        List<BuffModel> matches = new List<BuffModel>(ActiveBuffs);
        if (matches != null)
        {
            foreach (var match in matches)
            {
                if (ActiveBuffs.Remove(match))
                    BuffRemoved(match);

                ActiveStacks[match.Template]--;
                OnBuffDeactivatedEvent.Fire(match.Template);
            }
        }
    }

    private void RemoveAllBuffs(BuffTemplate buffTemplate)
    {
        var matches = ActiveBuffs.FindAll(s => s.Template == buffTemplate);
        if (matches != null)
        {
            foreach (var match in matches)
            {
                if (ActiveBuffs.Remove(match))
                    BuffRemoved(match);

                ActiveStacks[match.Template]--;
                OnBuffDeactivatedEvent.Fire(match.Template);
            }
        }
    }

    /// <summary>
    /// Each invulnerable model added one invulnerability to Health, and this removes one in return.
    /// </summary>
    private void BuffRemoved(BuffModel model)
    {
        if (model.Template.invulnerable)
            Health.RemoveInvulnerable();
    }

    public int GetStackCount(BuffTemplate buffTemplate)
    {
        int count;
        if (ActiveStacks.TryGetValue(buffTemplate, out count))
            return count;

        return 0;
    }

    /// <summary>
    /// A null template does nothing. The existing stack count decides whether durations are
    /// refreshed and whether a new stack may be added.
    /// </summary>
    public void AddBuff(BuffTemplate buffTemplate)
    {
        if (buffTemplate == null)
            return;

        int count = GetStackCount(buffTemplate);
        // Re-stacking a timed buff can renew the timer of every existing copy. This happens even
        // when the cap below then blocks a new stack.
        if (count > 0 && buffTemplate.refreshDurationOnStack && buffTemplate.lifeTimeType == BuffLifetimeType.Timed)
        {
            var matches = ActiveBuffs.FindAll(s => s.Template == buffTemplate);
            for (int i = 0; i < matches.Count; i++)
            {
                matches[i].StartTime = CurrentTime;
                matches[i].EndTime = CurrentTime + GetEffectiveBuffDuration(buffTemplate);
            }
        }

        // A stack limit of 0 means unlimited. If stacks is 3 and count is 3, the method returns
        // here with no new model and no activation event.
        if (buffTemplate.stacks > 0 && count >= buffTemplate.stacks)
            return;

        // Timed and other stored buffs become models. Single-use buffs take effect once below and
        // are never stored or counted.
        if (buffTemplate.lifeTimeType != BuffLifetimeType.SingleUse)
        {
            BuffModel buffModel = new BuffModel();
            buffModel.Template = buffTemplate;
            buffModel.StartTime = CurrentTime;

            // Only timed buffs get an EndTime; other stored buffs stay until they are removed
            // explicitly.
            if (buffTemplate.lifeTimeType == BuffLifetimeType.Timed)
                buffModel.EndTime = buffModel.StartTime + GetEffectiveBuffDuration(buffModel.Template);

            if (buffTemplate.invulnerable)
                Health.AddInvulnerable();

            ActiveStacks[buffTemplate] = count + 1;
            ActiveBuffs.Add(buffModel);
        }
        else
        {
            if (buffTemplate.damage > 0)
                Health.TakeDamage(buffTemplate.damage, DamageSources.GetBuff(buffTemplate), false);

            // Healing goes through TakeDamage with a negative amount.
            if (buffTemplate.heal > 0)
                Health.TakeDamage(-buffTemplate.heal, default(DamageSource), true);

            if (buffTemplate.shields > 0)
                Health.AddShields(buffTemplate.shields);
        }

        OnBuffActivatedEvent.Fire(buffTemplate);
    }

    /// <summary>
    /// For example, a duration of 5 with a boostedExtraDuration of 2 gives 7 while any
    /// duration-boost buff is active.
    /// </summary>
    private float GetEffectiveBuffDuration(BuffTemplate buffTemplate)
    {
        float finalDuration = buffTemplate.duration;
        if (PowerupTimeModifier)
            finalDuration += buffTemplate.boostedExtraDuration;

        return finalDuration;
    }

    /// <summary>
    /// Returns the live list rather than a copy, so changes made by callers alter this object's
    /// state.
    /// </summary>
    public List<BuffModel> GetActiveBuffs()
    {
        return ActiveBuffs;
    }

    public void Tick(float deltaTime)
    {
        var newTime = CurrentTime + deltaTime;

        // Processes every pulse boundary passed in this step. For example, with CurrentTime 0.4,
        // NextTick 0.5 and a delta of 0.7, pulses run at 0.5 and 1.0, and NextTick ends at 1.5.
        while (NextTick < newTime)
        {
            // Expiring first at the pulse time means a buff that ended before the pulse does not
            // contribute to it.
            RemoveExpiredBuffs(NextTick);

            if (Damage > 0)
                Health.TakeDamage(Damage, DamageSources.GetBuff(ActiveBuffs), false);

            if (Heal > 0)
                Health.TakeDamage(-Heal, default(DamageSource), true);

            if (Shields > 0)
                Health.AddShields(Shields);

            NextTick = NextTick + 0.5f;
        }

        // Also expires buffs that end between the last pulse and the new time.
        RemoveExpiredBuffs(newTime);

        CurrentTime = newTime;
    }

    private void RemoveExpiredBuffs(float targetTime)
    {
        for (int i = 0; i < ActiveBuffs.Count; i++)
        {
            BuffModel buff = ActiveBuffs[i];
            bool expired = false;
            var template = buff.Template;

            // Only timed buffs expire, and a buff with EndTime equal to the target time counts as
            // expired.
            if (template.lifeTimeType == BuffLifetimeType.Timed && buff.EndTime <= targetTime)
                expired = true;

            if (expired)
            {
                OnBuffDeactivatedEvent.Fire(buff.Template);
                BuffRemoved(buff);
                // Decrementing i re-examines the element that shifts into this index.
                ActiveBuffs.RemoveAt(i--);
                ActiveStacks[buff.Template]--;
            }
        }
    }
}
