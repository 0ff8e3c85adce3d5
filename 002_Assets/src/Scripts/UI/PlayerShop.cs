/*
 * Keeps one player's shop state: a record per shown special offer, the time the offer cooldown
 * started, and the next-offer notification time, copied from and to the saved profile by
 * PopulateFromTO and PopulateToTO. Ordinary items count as active while their requirements hold. A
 * special offer also needs a record that is not flagged bought and whose showDate plus Duration is
 * still ahead. CheckShopUpdate runs RefreshShop once nextUpdateTime is reached, and RefreshShop
 * sets the next such time. State changes mark the profile dirty and announce themselves on its
 * EventBus.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;

/// <summary>
/// What the shop offers this player. Ordinary items are on sale while their requirements hold. Special offers
/// (time-limited bundles) are shown a few at a time: one is picked, by weight, when fewer than the config's
/// display amount are showing and the cooldown since the last one went has passed; it stays for its Duration
/// or until bought.
/// </summary>
public class PlayerShop : IProfileComponent
{
	/// <summary>
	/// Supplies the requirement checks, resources, rewards, purchase records, dirty flag and event
	/// bus.
	/// </summary>
	private readonly PlayerProfile profile;
	/// <summary>
	/// Called on every read of Items, so the item list can differ between calls; a null result
	/// counts as no items.
	/// </summary>
	private readonly Func<IEnumerable<ShopItemTemplate>> shopItems;
	/// <summary>
	/// A bought offer's record stays, flagged removedBecausePurchased, so RefreshShop never picks
	/// that offer again; only expired, unbought records are removed, which lets those offers be
	/// picked later.
	/// </summary>
	private readonly List<ShopItemRecordTO> records = new List<ShopItemRecordTO>();
	/// <summary>
	/// Unix ms when an offer last left the shop by expiry or purchase; RefreshShop waits
	/// TimeLimitedBundleCooldown seconds after it before showing a new offer.
	/// </summary>
	private long cooldownStartMs;
	private long nextOfferNotificationMs;
	private bool nextOfferNotificationShown;
	/// <summary>
	/// MinValue makes the first CheckShopUpdate refresh at once.
	/// </summary>
	private DateTime nextUpdateTime = DateTime.MinValue;

	public PlayerShop(PlayerProfile profile, Func<IEnumerable<ShopItemTemplate>> shopItems)
	{
		this.profile = profile;
		this.shopItems = shopItems;
	}

	/// <summary>
	/// Set when an offer is activated and cleared by PlayerHasSeenOffer; it is not saved with the
	/// profile.
	/// </summary>
	public bool NewOffersAvailable { get; private set; }

	public void Dispose()
	{
	}

	public void PopulateFromTO(UserProfileTO userProfile)
	{
		records.Clear();
		records.AddRange(userProfile.ShopItemRecords);
		cooldownStartMs = userProfile.ShopCooldownStart;
		nextOfferNotificationMs = userProfile.ShopNextOfferNotification;
		nextOfferNotificationShown = userProfile.ShopNextOfferNotificationShown;
		// Forces a refresh on the next CheckShopUpdate against the loaded records.
		nextUpdateTime = DateTime.MinValue;
	}

	public void PopulateToTO(UserProfileTO userProfile)
	{
		userProfile.ShopItemRecords = records.ToArray();
		userProfile.ShopCooldownStart = cooldownStartMs;
		userProfile.ShopNextOfferNotification = nextOfferNotificationMs;
		userProfile.ShopNextOfferNotificationShown = nextOfferNotificationShown;
	}

	private static DateTime Now
	{
		get { return ServerTime.Instance.GetCurrentTime(); }
	}

	private static ShopConfig Config
	{
		// With no ShopConfig in the game data, a default-constructed one is used.
		get { return GameConfigHandler.Instance.Data.ShopConfig ?? new ShopConfig(); }
	}

	private IEnumerable<ShopItemTemplate> Items
	{
		get { return shopItems() ?? Enumerable.Empty<ShopItemTemplate>(); }
	}

	private ShopItemRecordTO GetRecord(ShopItemTemplate item)
	{
		// Matches by shop item id and returns the first match, or null.
		return records.Find(r => r.shopItemId == item.Id);
	}

	private static DateTime GetExpiryTime(ShopItemRecordTO record, ShopItemTemplate item)
	{
		// For example, an offer shown at Unix ms 1,000,000 with a Duration of 3600 expires one
		// hour after that moment.
		return DateUtils.UnixMsToDateTime(record.showDate).AddSeconds(item.Duration);
	}

	private bool AreRequirementsMet(ShopItemTemplate item)
	{
		return Logic.Requirements.Requirements.AreValid(item.UnlockedRequirement, profile, item)
			&& Logic.Requirements.Requirements.AreValid(item.VisibleRequirement, profile, item);
	}

	public bool IsShopItemActiveAndValid(ShopItemTemplate item)
	{
		if (item == null || !AreRequirementsMet(item))
			return false;

		if (!item.IsSpecialOffer)
			return true;

		var record = GetRecord(item);
		// A special offer needs a record that is not flagged bought and has not reached its
		// expiry.
		return record != null && !record.removedBecausePurchased && Now < GetExpiryTime(record, item);
	}

	public IEnumerable<ShopItemTemplate> GetActiveShopItems()
	{
		// Materialised so callers get a snapshot that does not call shopItems again.
		return Items.Where(IsShopItemActiveAndValid).ToList();
	}

	public InAppPurchaseChestTemplate GetIapChestTemplate(ShopItemTemplate item)
	{
		var iapChests = item != null ? item.IapChest : null;
		if (iapChests == null || iapChests.Length == 0)
			return null;

		var record = GetRecord(item);
		int index = record != null ? record.chestIndex : 0;
		// Clamps the stored index into the array: with 3 chests an index of 5 gives the last chest
		// and -1 the first; with no record the first chest is used.
		return iapChests[Math.Min(Math.Max(index, 0), iapChests.Length - 1)];
	}

	/// <summary>
	/// The first (by order) shop item that sells insufficient-funds top-ups of the type, giving at least the amount.
	/// </summary>
	public ShopItemTemplate GetFirstInsufficientFundsItem(ResourceType type, int amount)
	{
		// Checks active upsell items in ascending Order. For example, asked for 50 of a type, an
		// item whose chest gives that currency but only 30 is skipped for a later one giving 60.
		foreach (var item in GetActiveShopItems().Where(i => i.IsInsufficientFundsUpsell).OrderBy(i => i.Order))
		{
			var chest = item.GetChest();
			if (chest == null)
				continue;

			bool givesType = chest.GetRewards().Any(r => r is CurrencyReward && ((CurrencyReward)r).Currency != null && ((CurrencyReward)r).Currency.type == type);
			if (givesType && item.GetChestCurrencyAmount() >= amount)
				return item;
		}
		return null;
	}

	public DateTime GetNextExpiryTime()
	{
		// Stays MaxValue when no unbought special offer has an expiry still ahead.
		var next = DateTime.MaxValue;
		foreach (var item in Items)
		{
			var record = item.IsSpecialOffer ? GetRecord(item) : null;
			if (record == null || record.removedBecausePurchased)
				continue;

			var expiry = GetExpiryTime(record, item);
			if (expiry > Now && expiry < next)
				next = expiry;
		}
		return next;
	}

	public void SetNextOfferNotificationTime(DateTime time)
	{
		// Clears the shown flag so the new time counts as not yet notified.
		nextOfferNotificationMs = DateUtils.DateTimeToUnixMs(time);
		nextOfferNotificationShown = false;
		profile.MarkDirty();
		profile.EventBus.Fire(new ShopItemNotificationUpdate());
	}

	public void ResetNextOfferNotificationTime()
	{
		nextOfferNotificationMs = 0;
		nextOfferNotificationShown = false;
		profile.MarkDirty();
		profile.EventBus.Fire(new ShopItemNotificationUpdate());
	}

	public void PlayerHasSeenOffer()
	{
		// Fires the update only when the flag actually changes.
		if (NewOffersAvailable)
		{
			NewOffersAvailable = false;
			profile.EventBus.Fire(new ShopItemNotificationUpdate());
		}
	}

	public void CheckShopUpdate()
	{
		if (Now >= nextUpdateTime)
			RefreshShop();
	}

	/// <summary>
	/// Drops the special offers that ran out and shows new ones as the config allows.
	/// </summary>
	public void RefreshShop()
	{
		// Read once so every check in this refresh uses the same instant.
		var now = Now;
		var items = Items.ToList();

		foreach (var item in items.Where(i => i.IsSpecialOffer))
		{
			var record = GetRecord(item);
			// Each expired, unbought offer is removed, restarts the cooldown at now and fires its
			// own removal event.
			if (record != null && !record.removedBecausePurchased && now >= GetExpiryTime(record, item))
			{
				records.Remove(record);
				cooldownStartMs = DateUtils.DateTimeToUnixMs(now);
				profile.MarkDirty();
				profile.EventBus.Fire(new ShopItemRemovedEvent { shopItemId = item.Id });
			}
		}

		var config = Config;
		// For example, a cooldown started at 10:00 with TimeLimitedBundleCooldown 600 ends at
		// 10:10.
		var cooldownEnd = DateUtils.UnixMsToDateTime(cooldownStartMs).AddSeconds(config.TimeLimitedBundleCooldown);
		int showing = items.Count(i => i.IsSpecialOffer && IsShopItemActiveAndValid(i));
		bool activated = false;
		// At most one offer is activated per refresh, and only when the display amount is not
		// reached and the cooldown has ended.
		if (showing < config.TimeLimitedBundleDisplayAmount && now >= cooldownEnd)
		{
			// Only offers with no record qualify: never shown, or removed on expiry.
			var candidates = items.Where(i => i.IsSpecialOffer && GetRecord(i) == null && AreRequirementsMet(i)).ToArray();
			var offer = ArrayRandom.SelectWeighted(candidates, i => i.Weighting);
			// When no offer is picked, nothing changes here and the schedule below still applies.
			if (offer != null)
			{
				ActivateOffer(offer, now);
				activated = true;
				showing++;
			}
		}

		nextUpdateTime = GetNextExpiryTime();
		// If room remains and the cooldown ends before the next expiry, the cooldown end is used.
		// After an activation, an already passed cooldown end is clamped below to one second away,
		// so the next slot fills on the next check.
		if (showing < config.TimeLimitedBundleDisplayAmount && (cooldownEnd > now || activated) && cooldownEnd < nextUpdateTime)
			nextUpdateTime = cooldownEnd;
		// At least one second ahead. With no expiry ahead, no room or no activation, and a passed
		// cooldown, it stays MaxValue until PopulateFromTO or a direct RefreshShop call.
		if (nextUpdateTime < now.AddSeconds(1))
			nextUpdateTime = now.AddSeconds(1);
	}

	private void ActivateOffer(ShopItemTemplate offer, DateTime now)
	{
		int chestIndex = 0;
		// UnityEngine.Random.Range with ints excludes its maximum, hence the +1. For example, Min
		// 1, Max 4 and 3 chests give Range(1, 3), so index 1 or 2; otherwise the index is 0.
		if (offer.IapChest != null && offer.MaxBoxGacha > offer.MinBoxGacha)
			chestIndex = UnityEngine.Random.Range(offer.MinBoxGacha, Math.Min(offer.MaxBoxGacha, offer.IapChest.Length - 1) + 1);

		records.Add(new ShopItemRecordTO
		{
			shopItemId = offer.Id,
			chestIndex = chestIndex,
			showDate = DateUtils.DateTimeToUnixMs(now),
		});

		NewOffersAvailable = true;
		profile.MarkDirty();
		profile.EventBus.Fire(new ShopItemActivatedEvent { shopItemId = offer.Id });
		profile.EventBus.Fire(new ShopItemNotificationUpdate());
	}

	/// <summary>
	/// Buys a shop item: one sold for real money goes to the store (PangolinIAP); one sold for a currency is paid
	/// for here and its chest awarded. A bought special offer leaves the shop.
	/// </summary>
	public void BuyShopItem(ShopItemTemplate item, OpTypes opType, string source, bool triggeredExternally)
	{
		if (item == null)
			return;

		// An item with an IAP chest is handled only by the store on a Real op; any other op
		// returns without touching resources or records.
		var iapChest = GetIapChestTemplate(item);
		if (iapChest != null)
		{
			if (opType == OpTypes.Real)
				PangolinIAP.StartPurchase(iapChest, source, item, triggeredExternally);
			return;
		}

		// The affordability check runs for every op type, so a non-Real op can test whether the
		// item is affordable without spending.
		if (!profile.Resources.CanAfford(item.Cost))
		{
			Logger.WarnCh("shop", "Can't afford shop item", item.Id, "from", source);
			return;
		}

		if (opType != OpTypes.Real)
			return;

		profile.Resources.Spend(item.Cost, RewardTerminal.ShopPurchase);
		// Awards the chest Quantity times; a Quantity of 0 spends the cost but awards nothing.
		for (int i = 0; i < item.Quantity; i++)
			profile.Rewards.AwardChest(item.Chest, source, RewardTerminal.ShopPurchase, false, true);
		profile.PurchaseRecords.RecordPurchase(item.Id, PurchaseRecordType.ShopItemId);

		// A bought offer keeps its record, flagged, and restarts the cooldown from now.
		if (item.IsSpecialOffer)
		{
			var record = GetRecord(item);
			if (record != null)
				record.removedBecausePurchased = true;
			cooldownStartMs = DateUtils.DateTimeToUnixMs(Now);
			profile.EventBus.Fire(new ShopItemRemovedEvent { shopItemId = item.Id });
		}

		profile.MarkDirty();
	}
}
