using pelvotro.eventbus;
using pelvotro.pangolin.config;
using Model.Profile;

public interface IPlayerProfile
{
	EventBus EventBus { get; }
	IPlayerStats Stats { get; }
	IPlayerPurchaseRecords PurchaseRecords { get; }
	IPlayerGarage Garage { get; }
	IPlayerBodies Bodies { get; }

	void MarkDirty();
	void MarkDirty(bool forceSave, bool needsSendingSoon);
	void ApplyReward(Reward vaultReward, string source, RewardTerminal rewardSource, bool addToPurchaseStats);
}
