/*
 * Keeps every resource amount in one dictionary and moves it, together with MaxKeys and the key
 * recharge state, to and from the profile. Every write goes through Change, which mirrors the
 * amount into its stat and fires ResourceChangedEvent. Adding Xp runs CheckLevelUp, which can
 * grant level rewards and refill keys. Key recharge is stepped from one buff change to the next,
 * so each stretch charges at the rate in force at that time.
 */
using System;
using System.Collections.Generic;
using pelvotro.eventbus;
using pelvotro.pangolin.common;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;

/// <summary>
/// The player's currencies, level and fuel keys (SoftCurrency2, up to MaxKeys, recharging over time).
/// </summary>
public class PlayerResources : IProfileComponent, IResourceSource
{
	private const ResourceType KeyResource = ResourceType.SoftCurrency2;

	private readonly IEventBus bus;
	private readonly PlayerBuffs buffs;
	private readonly IPlayerStats stats;
	private readonly Dictionary<ResourceType, int> resources = new Dictionary<ResourceType, int>();
	/// <summary>
	/// Its KeyChargeTime and KeyChargeProgress are saved to the profile as KeyChargeTsMs and
	/// KeyChargeProgress.
	/// </summary>
	private KeyCharger keyCharger = new KeyCharger();

	public PlayerResources(IEventBus eventBus, PlayerBuffs buffs, IPlayerStats stats)
	{
		bus = eventBus;
		this.buffs = buffs;
		this.stats = stats;
	}

	public int MaxKeys { get; private set; }

	public int Level
	{
		// Level never reads below 1, so a profile with no Level entry counts as level 1.
		get { return Math.Max(1, Get(ResourceType.Level)); }
	}

	public PlayerLevelTemplate LevelConfig
	{
		get { return GetLevel(Level); }
	}

	public PlayerLevelTemplate NextLevel
	{
		get { return GetLevel(Level + 1); }
	}

	public PlayerLevelTemplate GetLevel(int level)
	{
		return GameConfigHandler.Instance.GetPlayerLevel(level);
	}

	public void Dispose()
	{
	}

	public void PopulateFromTO(UserProfileTO userProfile)
	{
		resources.Clear();
		foreach (var resource in userProfile.Resources)
			resources[resource.type] = resource.amount;

		MaxKeys = userProfile.MaxKeys;
		// A timestamp of 0 resets the charger instead of restoring it.
		if (userProfile.KeyChargeTsMs != 0)
			keyCharger.Set(userProfile.KeyChargeTsMs, userProfile.KeyChargeProgress);
		else
			keyCharger.Reset();
	}

	public void PopulateToTO(UserProfileTO userProfile)
	{
		var list = new List<Resource>(resources.Count);
		foreach (var pair in resources)
			list.Add(new Resource { type = pair.Key, amount = pair.Value });
		userProfile.Resources = list.ToArray();

		userProfile.MaxKeys = MaxKeys;
		userProfile.KeyChargeTsMs = DateUtils.DateTimeToUnixMs(keyCharger.KeyChargeTime);
		userProfile.KeyChargeProgress = keyCharger.KeyChargeProgress;
	}

	public int Get(ResourceType type)
	{
		int amount;
		resources.TryGetValue(type, out amount);
		return amount;
	}

	/// <summary>The most of a resource the player can hold: MaxKeys for keys, -1 (no cap) for the others.</summary>
	public int GetCap(ResourceType type)
	{
		return type == KeyResource ? MaxKeys : -1;
	}

	public void SetMaxKeys(int maxKeys)
	{
		MaxKeys = maxKeys;
		stats.Set(StatType.SoftCurrency2MaxAmount, maxKeys);
	}

	public bool CanAfford(Resource cost)
	{
		return cost == null || CanAfford(cost.type, cost.amount);
	}

	public bool CanAfford(ResourceType type, int amount)
	{
		return Get(type) >= amount;
	}

	public bool Spend(Resource cost, RewardTerminal terminal)
	{
		return cost == null || Spend(cost.type, cost.amount, terminal);
	}

	/// <summary>
	/// Takes the amount if the player can afford it; otherwise refuses and leaves the balance as it was.
	/// </summary>
	public bool Spend(ResourceType type, int amount, RewardTerminal terminal)
	{
		if (!CanAfford(type, amount))
		{
			Logger.InfoCh("res", "Can't afford", amount, type, "have", Get(type));
			return false;
		}

		// This check comes after the affordability check, so a zero cost succeeds without touching
		// the balance, the stats or any event.
		if (amount == 0)
			return true;

		// Spend fires only ResourceChangedEvent, while Add also fires ResourceAddedEvent. Only the
		// three currencies below keep spent totals.
		Change(type, Get(type) - amount, -amount, terminal);

		switch (type)
		{
			case ResourceType.SoftCurrency1:
				stats.Add(StatType.SoftCurrency1Spent, amount);
				break;
			case ResourceType.SoftCurrency2:
				stats.Add(StatType.SoftCurrency2Spent, amount);
				break;
			case ResourceType.PremiumCurrency:
				stats.Add(StatType.PremiumCurrencySpent, amount);
				break;
		}

		return true;
	}

	public void Add(ResourceType type, int amount, bool autoUpdateUI = true, bool applyPermanentBuffModifiers = false, RewardTerminal terminal = RewardTerminal.Unknown)
	{
		// The buff bonus is worked out from the unmodified amount and added before the zero check,
		// so a bonus can turn a zero grant into a real one.
		if (applyPermanentBuffModifiers)
			amount += buffs.GetPermanentBonusResourceAmount(type, amount);

		if (amount == 0)
			return;

		Change(type, Get(type) + amount, amount, terminal);
		bus.Fire(new ResourceAddedEvent { type = type, delta = amount, terminal = terminal });

		switch (type)
		{
			case ResourceType.SoftCurrency1:
				stats.Add(StatType.SoftCurrency1Earned, amount);
				break;
			case ResourceType.SoftCurrency2:
				// Keys from automatic recharge count as generated, which keeps them out of the
				// earned stat.
				stats.Add(terminal == RewardTerminal.AutomaticRecharge ? StatType.SoftCurrency2Generated : StatType.SoftCurrency2Earned, amount);
				break;
			case ResourceType.PremiumCurrency:
				stats.Add(StatType.PremiumCurrencyEarned, amount);
				break;
			case ResourceType.Xp:
				stats.Add(StatType.XPEarned, amount);
				CheckLevelUp(terminal);
				break;
		}
	}

	public void Add(Resource resource, bool scaleWithLevel, bool autoUpdateUI, bool applyPermanentBuffModifiers, RewardTerminal terminal)
	{
		if (resource == null)
			return;

		int amount = scaleWithLevel ? resource.GetModifiedCurrencyAmount(Level) : resource.amount;
		Add(resource.type, amount, autoUpdateUI, applyPermanentBuffModifiers, terminal);
	}

	public void Add(ResourcesCollection collection, bool autoUpdateUI, bool applyPermanentBuffModifiers, RewardTerminal terminal)
	{
		// Iterates a copy of ResourcesByType, so changes to the collection made during the Adds
		// cannot break the loop.
		foreach (var pair in new List<KeyValuePair<ResourceType, int>>(collection.ResourcesByType))
			Add(pair.Key, pair.Value, autoUpdateUI, applyPermanentBuffModifiers, terminal);
	}

	public void Set(ResourceType type, int amount, RewardTerminal terminal)
	{
		// Set reports the difference as its delta: setting 40 over 55 fires a ResourceChangedEvent
		// with delta -15.
		int delta = amount - Get(type);
		Change(type, amount, delta, terminal);
		bus.Fire(new ResourceSetEvent { type = type, newValue = amount, terminal = terminal });
	}

	private void Change(ResourceType type, int newValue, int delta, RewardTerminal terminal)
	{
		// Every change to every resource lands here, but only the types listed below mirror their
		// amount into a stat; CheckLevelUp sets the Level stat itself.
		resources[type] = newValue;

		switch (type)
		{
			case ResourceType.SoftCurrency1:
				stats.Set(StatType.SoftCurrency1Amount, newValue);
				break;
			case ResourceType.SoftCurrency2:
				stats.Set(StatType.SoftCurrency2Amount, newValue);
				break;
			case ResourceType.PremiumCurrency:
				stats.Set(StatType.PremiumCurrencyAmount, newValue);
				break;
			case ResourceType.EventCurrency1:
				stats.Set(StatType.EventCurrency1Amount, newValue);
				break;
			case ResourceType.PickupCurrency1:
				stats.Set(StatType.PickupCurrency1Amount, newValue);
				break;
		}

		bus.Fire(new ResourceChangedEvent { type = type, newValue = newValue, delta = delta, terminal = terminal });
	}

	/// <summary>
	/// Xp counts up over all levels: each level is reached once the Xp reaches its XpRequired.
	/// </summary>
	private void CheckLevelUp(RewardTerminal terminal)
	{
		int oldLevel = Level;
		int xp = Get(ResourceType.Xp);
		var next = GetLevel(Level + 1);
		// The loop stops if the config returns a level other than the one asked for. At level 2
		// with 350 Xp, where level 3 needs 300 and level 4 needs 600, the loop raises the level to
		// 3 and stops before 4.
		while (next != null && next.Level == Level + 1 && xp >= next.XpRequired)
		{
			// Each pass raises the level by exactly one, so a grant that spans several levels pays
			// every level's rewards. A single LevelUpEvent covering the old to the new level
			// follows at the end.
			Change(ResourceType.Level, next.Level, 1, RewardTerminal.LevelUp);
			stats.Set(StatType.Level, next.Level);

			foreach (var reward in next.Rewards)
				Add(reward, false, false, false, RewardTerminal.LevelUp);

			if (next.RefreshFuel && Get(KeyResource) < MaxKeys)
				Add(KeyResource, MaxKeys - Get(KeyResource), true, false, RewardTerminal.LevelUp);

			next = GetLevel(Level + 1);
		}

		if (Level != oldLevel)
			bus.Fire(new LevelUpEvent { OldLevel = oldLevel, NewLevel = Level });
	}

	/// <summary>
	/// Spends one fuel key for a race. When the keys were full, recharging starts now.
	/// </summary>
	public bool SpendKey()
	{
		CheckForKeyRefresh();

		// Fullness is read before spending. Going from full to one below means no charge was
		// running, so the charger is reset to begin a fresh recharge.
		bool wasFull = Get(KeyResource) >= MaxKeys;
		if (!Spend(KeyResource, 1, RewardTerminal.RaceCost))
			return false;

		if (wasFull)
			keyCharger.Reset();

		return true;
	}

	/// <summary>
	/// Spends the fuel a race costs: a key (as SpendKey) when the race costs keys, otherwise one of its currency.
	/// Buff boosts don't change what a race costs.
	/// </summary>
	public bool SpendFuel(ResourceType fuel, bool useBuffBoosts)
	{
		return fuel == KeyResource ? SpendKey() : Spend(fuel, 1, RewardTerminal.RaceCost);
	}

	private float GetCurrentKeyChargeProgress()
	{
		var now = ServerTime.Instance.GetCurrentTime();
		return keyCharger.GetKeyChargeProgress(now, buffs.GetKeyRechargeRateMultiplier(now));
	}

	/// <summary>
	/// Adds the keys that recharged since the last check, up to MaxKeys.
	/// </summary>
	public void CheckForKeyRefresh()
	{
		// With the keys full nothing recharges, so the charger is kept reset.
		if (Get(KeyResource) >= MaxKeys)
		{
			keyCharger.Reset();
			return;
		}

		var currentTime = ServerTime.Instance.GetCurrentTime();
		// Each pass moves the charge time to the next buff change while that change is already
		// past, so each stretch charges at its own rate; the passes are capped at 5000.
		for (int i = 0; i < 5000; ++i)
		{
			var nextBuffEventTime = buffs.GetNextBuffEvent(keyCharger.KeyChargeTime);
			if (currentTime > nextBuffEventTime)
				AdvanceKeyChargeTime(nextBuffEventTime);
			else
				break;
		}

		// Below one whole key there is nothing to add, and the charge time stays where the loop
		// left it.
		if (GetCurrentKeyChargeProgress() < 1.0f)
			return;

		AdvanceKeyChargeTime(currentTime);
		// Turns whole units of progress into keys one at a time, stopping at MaxKeys. With
		// progress 2.4 and one key missing it adds one key, and then the charger is reset.
		while (keyCharger.KeyChargeProgress >= 1.0f && Get(KeyResource) < MaxKeys)
		{
			keyCharger.ConsumeOneCharge();
			Add(KeyResource, 1, true, false, RewardTerminal.AutomaticRecharge);
		}

		if (Get(KeyResource) >= MaxKeys)
			keyCharger.Reset();
	}

	private void AdvanceKeyChargeTime(DateTime targetTime)
	{
		// Uses the rate at the current charge time, which holds for a stretch with no buff change
		// inside it.
		keyCharger.AdvanceKeyChargeTime(targetTime, buffs.GetKeyRechargeRateMultiplier(keyCharger.KeyChargeTime), false);
	}

	/// <summary>
	/// When the keys will be full again at the current recharge rates.
	/// </summary>
	public DateTime CalculateTimeKeysRecharged()
	{
		int numKeysNeeded = MaxKeys - Get(KeyResource);
		DateTime simulatedTime = ServerTime.Instance.GetCurrentTime();

		// Works on a copy, so predicting never changes the real charger.
		var simKeys = new KeyCharger(keyCharger);
		simKeys.AdvanceKeyChargeTime(simulatedTime, buffs.GetKeyRechargeRateMultiplier(simKeys.KeyChargeTime), false);
		int keyRechargeSeconds = GameConfigHandler.Instance.Data.GlobalConfig.KeyRechargeSeconds;

		int maxIterations = 5000;
		while (numKeysNeeded > 0 && maxIterations-- > 0)
		{
			while (simKeys.KeyChargeProgress >= 1.0f && numKeysNeeded > 0)
			{
				numKeysNeeded--;
				simKeys.ConsumeOneCharge();
			}

			if (numKeysNeeded <= 0)
				break;

			DateTime nextBuffEventTime = buffs.GetNextBuffEvent(simulatedTime);
			float rate = buffs.GetKeyRechargeRateMultiplier(simulatedTime);
			// The time to finish the current key is the remaining progress times
			// KeyRechargeSeconds divided by the rate: progress 0.75, 600 seconds and rate 2 give
			// 75 seconds.
			DateTime completeProgressTime = simulatedTime.AddSeconds((1.0f - simKeys.KeyChargeProgress) * keyRechargeSeconds / rate);

			// Jumps to whichever comes first, the key finishing or the next buff change, so a rate
			// change in the middle of a key applies from its own time.
			simulatedTime = completeProgressTime < nextBuffEventTime ? completeProgressTime : nextBuffEventTime;
			simKeys.AdvanceKeyChargeTime(simulatedTime, rate, false);
		}

		return simulatedTime;
	}
}
