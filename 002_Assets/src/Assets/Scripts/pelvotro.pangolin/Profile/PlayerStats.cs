/*
 * Keeps stat counters per scope, the most recent login times and per-day purchase totals, and
 * moves them to and from UserProfileTO. Set and Add write the same stat into every active scope,
 * comparing and updating each scope on its own, and fire a StatUpdate on the bus for each scope
 * whose value changed. CheckCondition and CheckConditions read one scope to test configured rules.
 * Registering a login clears the Day scope when the UTC date has moved on.
 */
using System;
using System.Collections.Generic;
using pelvotro.eventbus;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;

public class PlayerStats : IPlayerStats
{
	/// <summary>
	/// And needs every condition to pass; Or needs just one.
	/// </summary>
	public enum TestTypes
	{
		And,
		Or,
	}

	/// <summary>
	/// Equality and the hash code both use the enum's numeric value.
	/// </summary>
	public class MissionTagTypeComparer : IEqualityComparer<MissionTagType>
	{
		public static readonly MissionTagTypeComparer Instance = new MissionTagTypeComparer();

		public bool Equals(MissionTagType x, MissionTagType y)
		{
			return x == y;
		}

		public int GetHashCode(MissionTagType obj)
		{
			return (int)obj;
		}
	}

	/// <summary>
	/// Cap on stored login timestamps; RegisterLoginTime drops the oldest entries beyond it.
	/// </summary>
	private const int MaxLoginTimes = 10;

	private readonly IEventBus bus;
	// Global and Day are always tracked; other scopes only between AddScope and RemoveScope.
	private readonly Dictionary<StatScopeType, Dictionary<StatType, long>> scopes = new Dictionary<StatScopeType, Dictionary<StatType, long>>();
	private readonly List<long> lastLoginTimes = new List<long>();
	private readonly List<PurchaseDayStat> purchaseDayStats = new List<PurchaseDayStat>();
	// The current holiday's state when the profile was loaded (PlayerHolidays.PostLoadInit).
	private HolidayState holidayState;

	public PlayerStats(IEventBus eventBus)
	{
		bus = eventBus;
		scopes[StatScopeType.Global] = new Dictionary<StatType, long>();
		scopes[StatScopeType.Day] = new Dictionary<StatType, long>();
	}

	public DateTime PreviousLoginTime { get; private set; }
	public PurchaseDayStat LastPurchaseStat { get; private set; }
	public DateTime LastPurchaseDay { get; private set; }

	public void Dispose()
	{
	}

	public void PopulateFromTO(UserProfileTO userProfile)
	{
		// Only Global and Day are loaded and saved; any other active scope keeps its values across
		// a load and is never written to the TO.
		Fill(scopes[StatScopeType.Global], userProfile.Stats);
		Fill(scopes[StatScopeType.Day], userProfile.DayStats);

		lastLoginTimes.Clear();
		lastLoginTimes.AddRange(userProfile.LastLoginTimes);
		// The previous login is the newest stored timestamp, or DateTime.MinValue when there are
		// none.
		PreviousLoginTime = lastLoginTimes.Count > 0 ? DateUtils.UnixMsToDateTime(lastLoginTimes[lastLoginTimes.Count - 1]) : DateTime.MinValue;

		purchaseDayStats.Clear();
		purchaseDayStats.AddRange(userProfile.PurchaseDayStats);
		SetLastPurchaseStat();
	}

	public void PopulateToTO(UserProfileTO userProfile)
	{
		userProfile.Stats = ToEntries(scopes[StatScopeType.Global]);
		userProfile.DayStats = ToEntries(scopes[StatScopeType.Day]);
		userProfile.LastLoginTimes = lastLoginTimes.ToArray();
		userProfile.PurchaseDayStats = purchaseDayStats.ToArray();
	}

	private static void Fill(Dictionary<StatType, long> values, StatEntryTO[] entries)
	{
		// Clears first, so a null entry array leaves the scope empty; if a stat repeats, the last
		// amount wins.
		values.Clear();
		if (entries == null)
			return;

		foreach (var entry in entries)
			values[entry.Stat] = entry.Amount;
	}

	private static StatEntryTO[] ToEntries(Dictionary<StatType, long> values)
	{
		var entries = new List<StatEntryTO>(values.Count);
		foreach (var pair in values)
			entries.Add(new StatEntryTO { Stat = pair.Key, Amount = pair.Value });
		return entries.ToArray();
	}

	public void Add(StatType stat, long amount = 1, Predicate<long> predicate = null)
	{
		Set(stat, amount, predicate, true);
	}

	public void Set(StatType stat, long amount, Predicate<long> predicate = null, bool additive = false, bool track = true)
	{
		// Iterates over a copy of the keys, so adding or removing a scope during the loop, for
		// example from a listener to the event fired below, does not break the enumeration.
		foreach (var scope in new List<StatScopeType>(scopes.Keys))
		{
			var values = scopes[scope];
			long oldAmount;
			// A stat that was never set reads as 0.
			values.TryGetValue(stat, out oldAmount);

			// The predicate sees each scope's old value separately, so one scope can change while
			// another does not.
			if (predicate != null && !predicate(oldAmount))
				continue;

			// For example, Add(TotalScore, 50) with Global at 200 and Day at 30 gives 250 and 80,
			// with one event for each scope.
			long newAmount = additive ? oldAmount + amount : amount;
			// An unchanged value, such as adding 0, writes nothing and fires nothing.
			if (newAmount == oldAmount)
				continue;

			values[stat] = newAmount;

			if (track)
			{
				bus.Fire(new StatUpdate
				{
					StatType = stat,
					TrackingScope = scope,
					NewAmount = newAmount,
					OldAmount = oldAmount
				});
			}
		}
	}

	/// <summary>
	/// Returns 0 both for an inactive scope and for a stat that was never set.
	/// </summary>
	public long Get(StatType stat, StatScopeType scope = StatScopeType.Global)
	{
		Dictionary<StatType, long> values;
		long amount;
		if (scopes.TryGetValue(scope, out values) && values.TryGetValue(stat, out amount))
			return amount;
		return 0;
	}

	public void AddScope(StatScopeType scope)
	{
		// The scope always starts empty, replacing any scope already under that key.
		scopes[scope] = new Dictionary<StatType, long>();
		bus.Fire(new StatScopeAdded { scope = scope });
	}

	public void RemoveScope(StatScopeType scope)
	{
		// Global and Day can't be removed, and removing a scope that isn't active fires nothing.
		if (scope == StatScopeType.Global || scope == StatScopeType.Day)
			return;

		if (scopes.Remove(scope))
			bus.Fire(new StatScopeRemoved { scope = scope });
	}

	public bool CheckCondition(StatCondition condition)
	{
		long value = Get(condition.Stat, condition.Scope);
		switch (condition.Test)
		{
			case EqualityType.EqualTo:
				return value == condition.Amount;
			case EqualityType.LessThan:
				return value < condition.Amount;
			case EqualityType.GreaterThan:
				return value > condition.Amount;
			case EqualityType.LessThanOrEqual:
				return value <= condition.Amount;
			case EqualityType.GreaterThanOrEqual:
				return value >= condition.Amount;
			case EqualityType.NotEqual:
				return value != condition.Amount;
		}
		// A Test value not listed above fails the condition.
		return false;
	}

	public bool CheckConditions(StatCondition[] conditions, TestTypes testTypes = TestTypes.And)
	{
		// An empty or null set of conditions passes in either mode.
		if (conditions == null || conditions.Length == 0)
			return true;

		foreach (var condition in conditions)
		{
			bool passed = CheckCondition(condition);
			if (testTypes == TestTypes.And && !passed)
				return false;
			if (testTypes == TestTypes.Or && passed)
				return true;
		}

		// This is reached only when no condition cut the loop short: under And every condition
		// passed, under Or none did.
		return testTypes == TestTypes.And;
	}

	public void RegisterLoginTime(DateTime dt)
	{
		if (lastLoginTimes.Count > 0)
		{
			PreviousLoginTime = DateUtils.UnixMsToDateTime(lastLoginTimes[lastLoginTimes.Count - 1]);
			// Compares the UTC calendar dates of the previous and new logins, so logins at 23:50
			// and at 00:10 the next day clear the Day stats even though they are twenty minutes
			// apart.
			if (PreviousLoginTime.ToUniversalTime().Date != dt.ToUniversalTime().Date)
				scopes[StatScopeType.Day].Clear();
		}

		lastLoginTimes.Add(DateUtils.DateTimeToUnixMs(dt));
		// Keeps the newest MaxLoginTimes entries; an eleventh login removes the oldest one.
		if (lastLoginTimes.Count > MaxLoginTimes)
			lastLoginTimes.RemoveRange(0, lastLoginTimes.Count - MaxLoginTimes);
	}

	public long[] GetLastLoginTimes()
	{
		return lastLoginTimes.ToArray();
	}

	public void AddToPurchaseDayStat(int usdCentsValue)
	{
		// Days since the Unix epoch: the milliseconds are divided by a double and cast to int,
		// which truncates, so 1.5 days gives day 1.
		int unixDay = (int)(DateUtils.DateTimeToUnixMs(DateTime.UtcNow) / TimeSpan.FromDays(1).TotalMilliseconds);
		var dayStat = purchaseDayStats.Find(s => s.UnixDay == unixDay);
		if (dayStat == null)
		{
			dayStat = new PurchaseDayStat { UnixDay = unixDay };
			purchaseDayStats.Add(dayStat);
		}

		dayStat.UsdCentsSpent += usdCentsValue;
		dayStat.PurchasesCount++;
		SetLastPurchaseStat();
	}

	public void SetupHolidayState(HolidayState state)
	{
		holidayState = state;
	}

	private void SetLastPurchaseStat()
	{
		LastPurchaseStat = null;
		foreach (var dayStat in purchaseDayStats)
		{
			// Picks the entry with the highest UnixDay, not the one added last.
			if (LastPurchaseStat == null || dayStat.UnixDay > LastPurchaseStat.UnixDay)
				LastPurchaseStat = dayStat;
		}

		// Turns the day number back into a time at the start of that day, or DateTime.MinValue
		// when there are no purchases.
		LastPurchaseDay = LastPurchaseStat != null ? DateUtils.UnixMsToDateTime((long)(LastPurchaseStat.UnixDay * TimeSpan.FromDays(1).TotalMilliseconds)) : DateTime.MinValue;
	}
}
