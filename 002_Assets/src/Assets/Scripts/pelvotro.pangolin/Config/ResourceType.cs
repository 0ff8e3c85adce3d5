namespace pelvotro.pangolin.config
{
	public enum ResourceType
	{
		NA = 0,
		PremiumCurrency = 1,
		SoftCurrency1 = 2,
		Level = 3,
		Xp = 4,
		SoftCurrency2 = 5,
		MissionStars = 6,
		MaxSoftCurrency2 = 7,
		BoostInitialNitro = 10,
		BoostXpIncrease = 11,
		BoostPickupTimeIncrease = 12,
		BoostExtraBullet = 13,
		PickupCurrency1 = 20,
		EventCurrency1 = 30,
	}
}
