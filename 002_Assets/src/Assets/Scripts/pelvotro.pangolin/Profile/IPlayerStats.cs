/*
 * Player statistics component that adds, sets and reads StatType values per scope, checks
 * StatCondition lists, and tracks login times, purchase-day totals and holiday state.
 */
using System;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

public interface IPlayerStats : IProfileComponent
{
	DateTime PreviousLoginTime { get; }
	PurchaseDayStat LastPurchaseStat { get; }
	DateTime LastPurchaseDay { get; }

	void Add(StatType stat, long amount, Predicate<long> predicate = null);
	/// <summary>
	/// By default Set has no predicate, is not additive and does track; Get reads the Global scope
	/// unless told otherwise.
	/// </summary>
	void Set(StatType stat, long amount, Predicate<long> predicate = null, bool additive = false, bool track = true);
	long Get(StatType stat, StatScopeType scope = StatScopeType.Global);
	bool CheckConditions(StatCondition[] conditions, PlayerStats.TestTypes testTypes = PlayerStats.TestTypes.And);
	void AddScope(StatScopeType scope);
	void RemoveScope(StatScopeType scope);
	bool CheckCondition(StatCondition condition);
	void RegisterLoginTime(DateTime dt);
	long[] GetLastLoginTimes();
	void AddToPurchaseDayStat(int usdCentsValue);
	void SetupHolidayState(HolidayState state);
}
