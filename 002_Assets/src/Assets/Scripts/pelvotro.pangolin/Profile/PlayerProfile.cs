/*
 * The constructor builds a fixed set of sub-models and registers every one except HolidayShop in a
 * list, and that list drives each load, save and dispose in registration order. PopulateFromTO
 * keeps the incoming TO, copies the top-level fields and then lets each component read its part.
 * PopulateToTO starts from the TO kept at load, overwrites the top-level fields and lets each
 * component write its part, so fields that no component touches survive a round trip. Dirty flags
 * accumulate until ClearDirty is called. The constructor subscribes to the config's change event,
 * and only Dispose removes that subscription.
 */
using System;
using System.Collections.Generic;
using pelvotro.eventbus;
using pelvotro.pangolin.common;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.model.profile;
using pelvotro.pangolin.Util;
using Model.Profile;
using UnityEngine;

/// <summary>
/// The player's profile: the sub-models that hold the player's state, the profile's event bus, and the dirty
/// marks that tell PlayerProfileUtil to save it and send it. Its serialised form is UserProfileTO.
/// </summary>
public class PlayerProfile : IPlayerProfile, ILocalClideProvider, ILeagueTierProvider
{
	/// <summary>
	/// The values are produced by a numeric cast in AwardDeepLinkReward, so the order of these
	/// members is significant.
	/// </summary>
	public enum AwardDeepLinkRewardResult
	{
		Success,
		Failed_InvalidRefID,
		Failed_InvalidDeepLink,
		Failed_InvalidDeepLinkReward,
		Failed_DeepLinkAlreadyAwarded,
	}

	/// <summary>
	/// These are the sub-models that take part in load, save and dispose, kept in construction
	/// order, which is the order in which they read and write the TO.
	/// </summary>
	private readonly List<IProfileComponent> components = new List<IProfileComponent>();

	// The last TO this profile was populated from: the fields no sub-model owns are written back from it.
	private UserProfileTO loadedProfile = new UserProfileTO();

	public PlayerProfile()
	{
		EventBus = new EventBus("Profile");
		Time = UtcDateTimeProvider.Instance;

		Stats = Add(new PlayerStats(EventBus));
		Buffs = Add(new PlayerBuffs(EventBus));
		// Construction order matters where one sub-model takes another: Buffs and Stats exist
		// before Resources, and Resources and Stats exist before Counters.
		Resources = Add(new PlayerResources(EventBus, Buffs, Stats));
		PurchaseRecords = Add(new PlayerPurchaseRecords(this));
		RewardCounter = Add(new RewardCounter(EventBus));
		Rewards = Add(new PlayerRewards(this));
		Bodies = Add(new PlayerBodies(this));
		Skins = Add(new PlayerSkins(this));
		Garage = Add(new PlayerGarage(this));
		ItemUpgrades = Add(new PlayerItemUpgrades(this));
		MissionTags = Add(new PlayerMissionTags());
		Missions = Add(new PlayerMissions(this));
		Events = Add(new PlayerEvents(this));
		Onboarding = Add(new PlayerOnboarding(this));
		Subscriptions = Add(new PlayerSubscriptions(this));
		// A getter is passed rather than the list, so each call reads whatever config
		// GameConfigHandler holds at that moment.
		MainShop = Add(new PlayerShop(this, () => GameConfigHandler.Instance.Data.ShopItems));
		Vault = Add(new PlayerVault(this));
		Videos = Add(new PlayerAds(this));
		RaceBoosts = Add(new PlayerRaceBoosts(this));
		DeepLink = Add(new PlayerDeepLink(this));
		AccountMigrations = Add(new PlayerAccountMigrations(this));
		AppleMusic = Add(new PlayerAppleMusic(this));
		Counters = Add(new PlayerCounters(EventBus, this, this, Resources, Stats));
		Holidays = Add(new PlayerHolidays(this, GameConfigHandler.Instance));
		HolidayUpgrades = Add(new PlayerHolidayUpgrades(this));
		// The holiday races' shop offers what the config's shop does; it keeps no records of its own in the TO.
		HolidayShop = new PlayerShop(this, () => GameConfigHandler.Instance.Data.ShopItems);
		Alliance = Add(new PlayerAlliance(this));
		// The subscription is removed only in Dispose, so HandleGameConfigChanged runs on every
		// config swap until then.
		GameConfigHandler.Instance.ConfigChanged += HandleGameConfigChanged;
	}

	/// <summary>
	/// Registers a component in the lifecycle list and returns it, so each sub-model is created and
	/// stored in one assignment.
	/// </summary>
	private T Add<T>(T component) where T : IProfileComponent
	{
		components.Add(component);
		return component;
	}

	public EventBus EventBus { get; private set; }
	public IDateTimeProvider Time { get; private set; }

	public PlayerStats Stats { get; private set; }
	public PlayerBuffs Buffs { get; private set; }
	public PlayerResources Resources { get; private set; }
	public PlayerPurchaseRecords PurchaseRecords { get; private set; }
	public RewardCounter RewardCounter { get; private set; }
	public PlayerRewards Rewards { get; private set; }
	public PlayerBodies Bodies { get; private set; }
	public PlayerSkins Skins { get; private set; }
	public PlayerGarage Garage { get; private set; }
	public PlayerItemUpgrades ItemUpgrades { get; private set; }
	public PlayerMissionTags MissionTags { get; private set; }
	public PlayerMissions Missions { get; private set; }
	public PlayerEvents Events { get; private set; }
	public PlayerOnboarding Onboarding { get; private set; }
	public PlayerSubscriptions Subscriptions { get; private set; }
	public PlayerShop MainShop { get; private set; }
	public PlayerShop HolidayShop { get; private set; }
	public PlayerVault Vault { get; private set; }
	public PlayerAds Videos { get; private set; }
	public PlayerRaceBoosts RaceBoosts { get; private set; }
	public PlayerDeepLink DeepLink { get; private set; }
	public PlayerAccountMigrations AccountMigrations { get; private set; }
	public PlayerAppleMusic AppleMusic { get; private set; }
	public PlayerCounters Counters { get; private set; }
	public PlayerHolidays Holidays { get; private set; }
	public PlayerHolidayUpgrades HolidayUpgrades { get; private set; }
	public PlayerAlliance Alliance { get; private set; }

	/// <summary>
	/// Shop always means MainShop; HolidayShop is reachable only through its own property.
	/// </summary>
	public PlayerShop Shop
	{
		get { return MainShop; }
	}

	public string LocalClide { get; private set; }
	public string ServerClide { get; private set; }
	public string Name { get; private set; }
	public string ProfileImage { get; private set; }
	public int LeagueTier { get; private set; }
	public int LeaguePosition { get; private set; }
	public bool LeagueBossKilled { get; private set; }
	public bool IsInMaintenanceMode { get; private set; }
	/// <summary>
	/// PopulateFromTO replaces this list's contents wholesale and PopulateToTO copies it to an
	/// array; editing it directly does not mark the profile dirty.
	/// </summary>
	public readonly List<string> AvailableVehicles = new List<string>();

	/// <summary>
	/// IsDirty says a save is due. ForceSave and NeedsSendingSoon are sticky requests that only
	/// ClearDirty resets.
	/// </summary>
	public bool IsDirty { get; private set; }
	public bool ForceSave { get; private set; }
	public bool NeedsSendingSoon { get; private set; }

	/// <summary>
	/// These explicit interface members expose the sub-models through their interfaces to code that
	/// holds only an IPlayerProfile.
	/// </summary>
	IPlayerStats IPlayerProfile.Stats
	{
		get { return Stats; }
	}

	IPlayerPurchaseRecords IPlayerProfile.PurchaseRecords
	{
		get { return PurchaseRecords; }
	}

	IPlayerGarage IPlayerProfile.Garage
	{
		get { return Garage; }
	}

	IPlayerBodies IPlayerProfile.Bodies
	{
		get { return Bodies; }
	}

	IPlayerRewards IPlayerProfile.Rewards
	{
		get { return Rewards; }
	}

	IPlayerHolidays IPlayerProfile.Holidays
	{
		get { return Holidays; }
	}

	public List<string> CompletedOnboardingFlows
	{
		get
		{
			// The list is built by having Onboarding write into a throwaway TO and copying its
			// array, so each read returns a new list and changing that list changes nothing in the
			// profile.
			var to = new UserProfileTO();
			Onboarding.PopulateToTO(to);
			return new List<string>(to.CompletedOnboardingFlows);
		}
	}

	public void MarkDirty()
	{
		IsDirty = true;
	}

	public void MarkDirty(bool forceSave, bool needsSendingSoon)
	{
		IsDirty = true;
		// The flags are ORed in, so MarkDirty(true, false) followed by MarkDirty(false, true)
		// leaves both ForceSave and NeedsSendingSoon set.
		ForceSave |= forceSave;
		NeedsSendingSoon |= needsSendingSoon;
	}

	public void ClearDirty()
	{
		IsDirty = false;
		ForceSave = false;
		NeedsSendingSoon = false;
	}

	/// <summary>
	/// Prefers the server's id and falls back to the local one while the server id is null or
	/// empty.
	/// </summary>
	public string GetServerOrLocalClide()
	{
		return !string.IsNullOrEmpty(ServerClide) ? ServerClide : LocalClide;
	}

	/// <summary>
	/// A profile for a player who has none yet: a local id, the starting resources and the first mission rank of the config.
	/// </summary>
	public void InitNewProfile()
	{
		var config = GameConfigHandler.Instance.Data;
		var globalConfig = config.GlobalConfig;
		var to = new UserProfileTO
		{
			LocalClide = Guid.NewGuid().ToString(),
			MissionRank = config.MissionRankDatabase.Length > 0 ? config.MissionRankDatabase[0].id : null,
			RegistrationDateTs = DateUtils.DateTimeToUnixMs(DateTime.UtcNow),
			MaxKeys = globalConfig.StartingMaxSoftCurrency2,
			Resources = new[]
			{
				new Resource { type = ResourceType.PremiumCurrency, amount = globalConfig.StartingPremiumCurrency },
				new Resource { type = ResourceType.SoftCurrency1, amount = globalConfig.StartingSoftCurrency1 },
				new Resource { type = ResourceType.SoftCurrency2, amount = globalConfig.StartingMaxSoftCurrency2 },
				new Resource { type = ResourceType.Level, amount = 1 },
			},
		};
		// This goes through the same path as a loaded save, so every component initialises from
		// this TO. On a fresh profile the old tier is 0, so no TierChange fires.
		PopulateFromTO(to);
		// Forces a save but does not ask for an early send.
		MarkDirty(true, false);
	}

	public UserProfileTO PopulateToTO()
	{
		// Starts from the TO kept at load, so any field that neither the lines below nor a
		// component sets carries over unchanged.
		var userProfile = (UserProfileTO)loadedProfile.DeepCopy();
		userProfile.LocalClide = LocalClide;
		userProfile.ServerClide = ServerClide;
		userProfile.Name = Name;
		userProfile.ProfileImage = ProfileImage;
		userProfile.LeagueTier = LeagueTier;
		userProfile.LeaguePosition = LeaguePosition;
		userProfile.LeagueBossKilled = LeagueBossKilled;
		userProfile.IsInMaintenanceMode = IsInMaintenanceMode;
		userProfile.AvailableVehicles = AvailableVehicles.ToArray();
		// Seconds since the Unix epoch, truncated by the integer division and then narrowed to
		// int.
		userProfile.LastSaveSecs = (int)(DateUtils.DateTimeToUnixMs(DateTime.UtcNow) / 1000);

		// Components write after the top-level fields, so a component that also sets one of those
		// fields overrides it.
		foreach (var component in components)
			component.PopulateToTO(userProfile);

		return userProfile;
	}

	public void PopulateFromTO(UserProfileTO userProfile)
	{
		// Both comparisons are taken before the fields are overwritten; a change in either the
		// name or the image is enough to fire the event.
		bool detailsChanged = Name != userProfile.Name || ProfileImage != userProfile.ProfileImage;
		int oldTier = LeagueTier;

		loadedProfile = (UserProfileTO)userProfile.DeepCopy();
		LocalClide = userProfile.LocalClide;
		ServerClide = userProfile.ServerClide;
		Name = userProfile.Name;
		ProfileImage = userProfile.ProfileImage;
		LeagueTier = userProfile.LeagueTier;
		LeaguePosition = userProfile.LeaguePosition;
		LeagueBossKilled = userProfile.LeagueBossKilled;
		IsInMaintenanceMode = userProfile.IsInMaintenanceMode;
		AvailableVehicles.Clear();
		AvailableVehicles.AddRange(userProfile.AvailableVehicles);

		foreach (var component in components)
			component.PopulateFromTO(userProfile);

		// Both events fire only after every component has loaded. A tier of 0 counts as not yet
		// known, so the first load fires no TierChange. For example, tier 3 to tier 5 fires a
		// delta of 2, and tier 5 to tier 3 fires a delta of -2.
		if (oldTier != 0 && oldTier != LeagueTier)
			EventBus.Fire(new TierChange { TierDelta = LeagueTier - oldTier });

		if (detailsChanged)
			EventBus.Fire(new PlayerDetailsChangedEvent { PlayerProfile = this });
	}

	/// <summary>
	/// Brings a loaded profile up to date with the config: unlocks what is due and fills the mission slots that have recharged.
	/// </summary>
	public void PostLoadProfileChecks()
	{
		Garage.ProcessAutoUnlocks();
		Missions.CheckForJobRefresh();
		Resources.CheckForKeyRefresh();
		// Copies the resource Level into the Level stat so that stat conditions see the loaded
		// value; Set fires a StatUpdate only for scopes where the value differs.
		Stats.Set(StatType.Level, Resources.Level);
		AppleMusic.InitMusicStats();
	}

	public void Dispose()
	{
		// Unhooks from the config before disposing the components. The list is then emptied, so a
		// second Dispose unhooks again but disposes nothing.
		GameConfigHandler.Instance.ConfigChanged -= HandleGameConfigChanged;
		foreach (var component in components)
			component.Dispose();
		components.Clear();
	}

	// A new config (the CMS's, applied at the main menu) brings new templates: the missions take theirs, their rank among them.
	private void HandleGameConfigChanged()
	{
		var userProfile = new UserProfileTO();
		Missions.PopulateToTO(userProfile);
		// Missions' state is written to a blank TO and read straight back, which reruns Missions'
		// load against the new config without touching any other component.
		Missions.PopulateFromTO(userProfile);
	}

	/// <summary>The name the player chose (NameChangeDialog): saved and sent soon.</summary>
	public void SetName(string name)
	{
		Name = name;
		MarkDirty(true, true);
		EventBus.Fire(new PlayerDetailsChangedEvent { PlayerProfile = this });
	}

	public void StartMaintenanceMode()
	{
		// The guard means the app is told only on an actual change. The flag is saved on the next
		// save, but that save is not forced.
		if (!IsInMaintenanceMode)
		{
			IsInMaintenanceMode = true;
			MarkDirty();
			App.Instance.UpdateMaintenanceMode();
		}
	}

	public void StopMaintenanceMode()
	{
		if (IsInMaintenanceMode)
		{
			IsInMaintenanceMode = false;
			MarkDirty();
			App.Instance.UpdateMaintenanceMode();
		}
	}

	public void UpdateScoreStats(long score, StatType bestStat = StatType.HighScore)
	{
		// TotalScore always grows by score. The best stat, HighScore unless another is given, is
		// replaced only when score beats the stored value, checked separately in each scope. For
		// example, a stored 900 with a score of 1200 becomes 1200, while a score of 800 leaves
		// 900.
		Stats.Add(StatType.TotalScore, score);
		Stats.Set(bestStat, score, current => score > current);
	}

	public LeagueRoomPlayerInfoTO MakeLeagueRoomPlayerInfoTo()
	{
		// SanitisedName comes from the TO kept at load, because the profile has no field of its
		// own for it; SetName does not change it.
		var info = new LeagueRoomPlayerInfoTO
		{
			Name = Name,
			ProfileImage = ProfileImage,
			Level = Resources.Level,
			SanitisedName = loadedProfile.SanitisedName,
		};

		// The appearance fields stay unset when no vehicle is selected.
		var vehicle = Garage.CurrentVehicle;
		if (vehicle != null)
		{
			info.PaintId = vehicle.GetCurrentSkinId();
			info.BodyId = vehicle.CurrentBody;
			info.LiverySlot = vehicle.CurrentLivery;
		}

		return info;
	}

	/// <summary>
	/// From here on, each method forwards to the sub-model that owns the operation; only
	/// SetDeeplinkRef adds a MarkDirty of its own.
	/// </summary>
	public int GetUpgradeLevel(UpgradeType type)
	{
		return ItemUpgrades.GetUpgradeLevel(type);
	}

	public PlayerItemUpgrades.UpgradeResult Upgrade(PlayerUpgrades template, UpgradeType type, OpTypes opType = OpTypes.Real)
	{
		return ItemUpgrades.Upgrade(template, type, opType);
	}

	public PlayerItemUpgrades.UnlockUpgradeResult UnlockUpgrade(PlayerUpgrades template, UpgradeType type, OpTypes opType = OpTypes.Real)
	{
		return ItemUpgrades.UnlockUpgrade(template, type, opType);
	}

	public List<object> CheckUnlockValidation(PlayerUpgrades template, UpgradeType type)
	{
		return ItemUpgrades.CheckUnlockValidation(template, type);
	}

	public PlayerRewards.AwardChestResult AwardChest(ChestTemplate chest, string source, RewardTerminal rewardSource, bool addToPurchaseStats = false, bool userInitiated = false)
	{
		return Rewards.AwardChest(chest, source, rewardSource, addToPurchaseStats, userInitiated);
	}

	public void ApplyReward(Reward reward, string source, RewardTerminal rewardSource, bool addToPurchaseStats)
	{
		Rewards.ApplyReward(reward, source, rewardSource, addToPurchaseStats);
	}

	public void ApplyResource(ResourceType type, int amount, bool addToPurchaseStats, bool autoUpdateUI, bool applyPermanentBuffModifiers, RewardTerminal source)
	{
		Rewards.ApplyResource(type, amount, addToPurchaseStats, autoUpdateUI, applyPermanentBuffModifiers, source);
	}

	public void ApplyResources(ResourcesCollection resources, bool addToPurchaseStats, bool autoUpdateUI, bool applyPermanentBuffModifiers, RewardTerminal source)
	{
		Rewards.ApplyResources(resources, addToPurchaseStats, autoUpdateUI, applyPermanentBuffModifiers, source);
	}

	public void ApplyServerRewards(Reward[] rewards)
	{
		Rewards.ApplyServerRewards(rewards);
	}

	public Coroutine ProcessReward(RewardEffects rewardEffects, RewardEffects.RewardEffectParameters rewardEffectParameters)
	{
		return Rewards.ProcessReward(rewardEffects, rewardEffectParameters);
	}

	public void BuyShopItem(ShopItemTemplate item, OpTypes opType, string source, bool triggeredExternally)
	{
		Shop.BuyShopItem(item, opType, source, triggeredExternally);
	}

	public void CompleteOnboardingFlow(OnboardingFlowTemplate onboardingFlow)
	{
		Onboarding.CompleteOnboardingFlow(onboardingFlow);
	}

	public AwardDeepLinkRewardResult AwardDeepLinkReward(string refId, OpTypes op = OpTypes.Real)
	{
		return (AwardDeepLinkRewardResult)DeepLink.AwardDeepLinkReward(refId, op);
	}

	public void SetDeeplinkRef(string refId)
	{
		DeepLink.SetDeeplinkRef(refId);
		MarkDirty();
	}
}
