namespace pelvotro.pangolin.config
{
	/// <summary>
	/// A reward as the profile applies it, whichever config form it comes in (Reward, RewardTemplate).
	/// </summary>
	public interface IRewardProxy
	{
		int Quantity { get; }

		CurrencyReward AsCurrencyReward();
		IPlayerBuffReward AsPlayerBuffReward();
		IDroneReward AsDroneReward();
		ISkinReward AsSkinReward();
		ISubscriptionReward AsSubscriptionReward();
		IStatReward AsStatReward();
		VaultUnlockReward AsVaultUnlockReward();
		IVehicleBodyReward AsVehicleBodyReward();
	}
}
