/*
 * Player profile facade that exposes the event bus, time provider, resources and components such
 * as stats, garage and rewards, plus dirty-marking and reward application.
 */
using pelvotro.eventbus;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.pangolin.model.profile;
using pelvotro.pangolin.Util;
using Model.Profile;

public interface IPlayerProfile
{
	EventBus EventBus { get; }
	IPlayerStats Stats { get; }
	IPlayerPurchaseRecords PurchaseRecords { get; }
	IPlayerGarage Garage { get; }
	IPlayerBodies Bodies { get; }
	IPlayerRewards Rewards { get; }
	IPlayerHolidays Holidays { get; }
	PlayerResources Resources { get; }
	IDateTimeProvider Time { get; }
	string ServerClide { get; }

	void MarkDirty();
	/// <summary>
	/// The flagged overload adds choices to force a save and to mark the data as needing to be sent
	/// soon.
	/// </summary>
	void MarkDirty(bool forceSave, bool needsSendingSoon);
	void ApplyReward(Reward vaultReward, string source, RewardTerminal rewardSource, bool addToPurchaseStats);
	LeagueRoomPlayerInfoTO MakeLeagueRoomPlayerInfoTo();
}
