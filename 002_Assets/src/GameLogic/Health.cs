/*
 * Tracks one entity's health and shields. TakeDamage heals when the amount is negative. Otherwise
 * it adds the bonus, lets shields soak hits that are not piercing, lowers health, and fires
 * OnHealthChanged, plus OnDeath when health reaches zero. Tick drains shields by ShieldDepleteRate
 * times deltaTime, and SetShields fires OnShieldDepleted on the step to zero. Init must run before
 * use, because PoolReset leaves health at 0 and so the entity counts as dead.
 */
using UnityEngine;

/// <summary>
/// Hit points and shields of a race entity. Shields take damage first unless the hit is piercing; while
/// invulnerable no damage is taken. A negative amount heals.
/// </summary>
public class Health : ITickable
{
    public readonly Command<float, float> OnHealthChanged = new Command<float, float>();
    public readonly Command<DamageSource> OnDeath = new Command<DamageSource>();
    public readonly Command OnShieldActivated = new Command();
    public readonly Command OnShieldDepleted = new Command();

    public float MaxHealth = 1;
    public float CurrentHealth { get; private set; }
    public float Shields { get; private set; }
    public float ShieldDepleteRate;

    /// <summary>
    /// Holds the highest shield total since the shields last ran out; it only scales
    /// ShieldPercentage.
    /// </summary>
    private float MaxShields;
    /// <summary>
    /// Kept as a count, so overlapping sources of invulnerability each need their own
    /// RemoveInvulnerable call.
    /// </summary>
    private int InvulnerableCount;

    public bool IsAlive
    {
        get { return CurrentHealth > 0; }
    }

    public float HealthPercentage
    {
        get { return MaxHealth > 0 ? Mathf.Clamp01(CurrentHealth / MaxHealth) : 0; }
    }

    public float ShieldPercentage
    {
        get { return MaxShields > 0 ? Mathf.Clamp01(Shields / MaxShields) : 0; }
    }

    public void Init()
    {
        CurrentHealth = MaxHealth;
        Shields = 0;
        MaxShields = 0;
        InvulnerableCount = 0;
    }

    public void PoolReset()
    {
        OnHealthChanged.ClearListeners();
        OnDeath.ClearListeners();
        OnShieldActivated.ClearListeners();
        OnShieldDepleted.ClearListeners();
        MaxHealth = 1;
        CurrentHealth = 0;
        Shields = 0;
        MaxShields = 0;
        ShieldDepleteRate = 0;
        InvulnerableCount = 0;
    }

    public void AddInvulnerable()
    {
        InvulnerableCount++;
    }

    public void RemoveInvulnerable()
    {
        InvulnerableCount = Mathf.Max(0, InvulnerableCount - 1);
    }

    public void AddShields(int amount)
    {
        if (amount <= 0 || !IsAlive)
            return;

        bool activated = Shields <= 0;
        Shields += amount;
        MaxShields = Mathf.Max(MaxShields, Shields);
        if (activated)
            OnShieldActivated.Fire();
    }

    public void TakeDamage(float amount, DamageSource source, bool piercing, int damageBonus = 0)
    {
        if (!IsAlive)
            return;

        if (amount < 0)
        {
            // Healing stops at MaxHealth: at 8 of 10 health, an amount of -5 heals only 2 and
            // reports -2 as the change.
            float healed = Mathf.Min(-amount, MaxHealth - CurrentHealth);
            if (healed > 0)
            {
                CurrentHealth += healed;
                OnHealthChanged.Fire(CurrentHealth, -healed);
            }
            return;
        }

        // The bonus is added after the heal branch, so it never enlarges healing. A bonus that
        // brings the amount to 0 or below cancels the hit.
        amount += damageBonus;
        if (amount <= 0 || InvulnerableCount > 0)
            return;

        if (!piercing && Shields > 0)
        {
            // With 3 shields and 5 damage, the shields drop to 0 and fire OnShieldDepleted, and
            // the remaining 2 reach health.
            float absorbed = Mathf.Min(Shields, amount);
            amount -= absorbed;
            SetShields(Shields - absorbed);
            if (amount <= 0)
                return;
        }

        CurrentHealth = Mathf.Max(0, CurrentHealth - amount);
        OnHealthChanged.Fire(CurrentHealth, amount);
        if (!IsAlive)
            OnDeath.Fire(source);
    }

    public void Kill(DamageSource source, bool piercing)
    {
        if (!IsAlive)
            return;

        // Without piercing, a kill on an invulnerable or shielded entity only strips its shields
        // and leaves health untouched.
        if (!piercing && (InvulnerableCount > 0 || Shields > 0))
        {
            SetShields(0);
            return;
        }

        float change = CurrentHealth;
        CurrentHealth = 0;
        SetShields(0);
        OnHealthChanged.Fire(CurrentHealth, change);
        OnDeath.Fire(source);
    }

    public void Tick(float deltaTime)
    {
        if (ShieldDepleteRate > 0 && Shields > 0)
            SetShields(Mathf.Max(0, Shields - ShieldDepleteRate * deltaTime));
    }

    private void SetShields(float shields)
    {
        bool depleted = Shields > 0 && shields <= 0;
        Shields = shields;
        if (depleted)
        {
            MaxShields = 0;
            OnShieldDepleted.Fire();
        }
    }
}
