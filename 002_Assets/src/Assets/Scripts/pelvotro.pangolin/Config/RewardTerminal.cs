namespace pelvotro.pangolin.config
{
	public enum RewardTerminal
	{
		Unknown = 0,
		RacePickup = 1,
		RaceResources = 2,
		VideoAd = 3,
		Mission = 4,
		EventMission = 5,
		LevelUp = 6,
		Iap = 7,
		ShopPurchase = 8,
		Tutorial = 9,
		RaceCost = 10,
		AutomaticRecharge = 11,
		Init = 13,
		CreateAlliance = 14,
		Garage = 15,
		MissionRank = 16,
		League = 17,
		RateGame = 18,
		Server = 19,
		AppleMusic = 20,
		DeepLink = 21,
		Subscription = 22,
		Vault = 23,
		Cheat = 1024,
	}
}
