/*
 * Holds the vault's template id and stored amounts and feeds them by two paths: resource-added
 * events on the profile bus, and a queue of race pickups that ProcessVaultAddition drains one
 * entry per call. Both paths end in Add, which applies the multiplier and cap and fires
 * VaultChange. GetCap, the fill and unlock checks, Add and the unlock all go through
 * GetVaultTemplate, which starts a vault when none is active, so even a query can change state and
 * mark the profile dirty. ProcessVaultUnlock pays out and clears the state, and the next query
 * starts a new vault.
 */
using System;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using UI.Vault;
using UnityEngine;

/// <summary>
/// The player's vault ("piggy bank"): while a vault template is active, currencies the player collects
/// (race pickups, mission, level-up and video rewards, as its currencies say) also fill the vault, times the
/// currency's multiplier and up to its maximum. Buying the vault's shop item unlocks it (a VaultUnlockReward):
/// the player gets what it holds and the vault starts again.
/// </summary>
public class PlayerVault : IProfileComponent
{
	private readonly PlayerProfile profile;
	private UserVault vault;
	/// <summary>
	/// Each queued race pickup keeps its raw amount; the multiplier is applied only when Add runs.
	/// </summary>
	private readonly Queue<KeyValuePair<VaultCurrency, int>> pendingAdditions = new Queue<KeyValuePair<VaultCurrency, int>>();

	public PlayerVault(PlayerProfile profile)
	{
		this.profile = profile;
		profile.EventBus.AddListener<ResourceAddedEvent>(HandleResourceAdded);
	}

	public void Dispose()
	{
		profile.EventBus.RemoveListener<ResourceAddedEvent>(HandleResourceAdded);
	}

	public void PopulateFromTO(UserProfileTO userProfile)
	{
		vault = userProfile.Vault != null ? (UserVault)userProfile.Vault.DeepCopy() : null;
		// Queued pickups belong to the state just replaced, so loading discards them.
		pendingAdditions.Clear();
	}

	public void PopulateToTO(UserProfileTO userProfile)
	{
		userProfile.Vault = vault != null ? (UserVault)vault.DeepCopy() : null;
	}

	/// <summary>
	/// The active vault template; when none is active, the first enabled one whose requirements the player meets
	/// starts, holding its preloaded amounts.
	/// </summary>
	public VaultTemplate GetVaultTemplate()
	{
		var config = GameConfigHandler.Instance.Data;
		// A vault whose template is missing from config or disabled falls through here and is
		// replaced by whichever template qualifies, along with its stored amounts.
		if (vault != null)
		{
			var active = config.GetVaultTemplateById(vault.vaultTemplate);
			if (active != null && active.enabled)
				return active;
		}

		// The first match in config order wins; when none qualifies the result is null and any
		// existing vault is left as it is.
		foreach (var template in config.VaultTemplates)
		{
			if (template.enabled && Logic.Requirements.Requirements.AreValid(template.requireAll, profile, null))
			{
				StartVault(template);
				return template;
			}
		}

		return null;
	}

	private void StartVault(VaultTemplate template)
	{
		var resources = new List<Resource>();
		foreach (var currency in template.collectCurrencies)
			resources.Add(new Resource { type = currency.resource, amount = currency.preloadedStartAmount });

		vault = new UserVault { vaultTemplate = template.id, resources = resources.ToArray() };
		profile.MarkDirty();
	}

	/// <summary>
	/// Reads the stored amounts without GetVaultTemplate, so it never starts a vault; it returns 0
	/// when there is no vault or the currency isn't stored.
	/// </summary>
	public int Get(ResourceType type)
	{
		if (vault == null)
			return 0;

		var resource = Array.Find(vault.resources, r => r.type == type);
		return resource != null ? resource.amount : 0;
	}

	public int GetCap(ResourceType type)
	{
		var currency = GetCurrency(type);
		return currency != null ? currency.maximumStorable : 0;
	}

	private VaultCurrency GetCurrency(ResourceType type)
	{
		var template = GetVaultTemplate();
		return template != null ? Array.Find(template.collectCurrencies, c => c.resource == type) : null;
	}

	/// <summary>
	/// How full the vault is, 0 to 1, over its collectable currencies. The display asking is not needed for it.
	/// </summary>
	public float GetProportionCollected(VaultDisplay display)
	{
		var template = GetVaultTemplate();
		if (template == null)
			return 0f;

		// Only collectable currencies count, each capped at its maximum: holding 150 of a max of
		// 100 and 50 of a max of 300 gives (100 + 50) / 400 = 0.375. Zero capacity gives 0.
		long stored = 0, capacity = 0;
		foreach (var currency in template.collectCurrencies)
		{
			if (!currency.IsCollectable)
				continue;
			stored += Mathf.Min(Get(currency.resource), currency.maximumStorable);
			capacity += currency.maximumStorable;
		}

		return capacity > 0 ? (float)stored / capacity : 0f;
	}

	public bool IsUnlockable()
	{
		var template = GetVaultTemplate();
		if (template == null)
			return false;

		// Every currency counts here, collectable or not, and a template with no currencies is
		// unlockable at once.
		foreach (var currency in template.collectCurrencies)
		{
			if (Get(currency.resource) < currency.minimumRequiredToPermitOpening)
				return false;
		}
		return true;
	}

	public bool IsVaultFullOfCollectableCurrencies()
	{
		var template = GetVaultTemplate();
		if (template == null)
			return false;

		bool anyCollectable = false;
		foreach (var currency in template.collectCurrencies)
		{
			if (!currency.IsCollectable)
				continue;
			anyCollectable = true;
			if (Get(currency.resource) < currency.maximumStorable)
				return false;
		}
		return anyCollectable;
	}

	/// <summary>
	/// Queues what a race picked up, to be added one currency at a time (ProcessVaultAddition) as the results show it.
	/// </summary>
	public void EnqueueGameSessionResources(ResourcesCollection sessionResources)
	{
		var template = GetVaultTemplate();
		if (template == null)
			return;

		// Queues one entry for each currency that is a race pickup, is collectable and came to a
		// positive amount this session, in template order.
		foreach (var currency in template.collectCurrencies)
		{
			int amount = sessionResources.Get(currency.resource);
			if (currency.racePickup && currency.IsCollectable && amount > 0)
				pendingAdditions.Enqueue(new KeyValuePair<VaultCurrency, int>(currency, amount));
		}
	}

	public bool HasPendingAdditions()
	{
		return pendingAdditions.Count > 0;
	}

	public void ProcessVaultAddition()
	{
		if (pendingAdditions.Count == 0)
			return;

		var addition = pendingAdditions.Dequeue();
		Add(addition.Key, addition.Value);
	}

	private void HandleResourceAdded(ResourceAddedEvent added)
	{
		// Spending and zero changes are ignored, and vault is checked before GetCurrency so an
		// event never starts a vault when none exists.
		if (added.delta <= 0 || vault == null)
			return;

		var currency = GetCurrency(added.type);
		if (currency == null || !currency.IsCollectable)
			return;

		// Only these four terminals feed the vault, each behind its currency's flag; any other
		// terminal, including the Vault terminal the unlock pays with, adds nothing.
		switch (added.terminal)
		{
			case RewardTerminal.MissionResolved:
				if (currency.missionReward)
					Add(currency, added.delta);
				break;
			case RewardTerminal.EventMissionResolved:
				if (currency.eventMissionReward)
					Add(currency, added.delta);
				break;
			case RewardTerminal.LevelUp:
				if (currency.levelUpReward)
					Add(currency, added.delta);
				break;
			case RewardTerminal.VideoAd:
				if (currency.videoAdReward)
					Add(currency, added.delta);
				break;
		}
	}

	private void Add(VaultCurrency currency, int originalAmount)
	{
		var template = GetVaultTemplate();
		if (template == null)
			return;

		// Before-states are taken first so that nowOpenable and nowFilled are true only on the add
		// that crosses into them.
		bool wasOpenable = IsUnlockable();
		bool wasFilled = IsVaultFullOfCollectableCurrencies();
		float prevProportion = GetProportionCollected(null);

		int prevAmount = Get(currency.resource);
		int attempted = Mathf.FloorToInt(originalAmount * currency.awardMultiplier);
		// Example: prev 90, max 100, raw 8, multiplier 2.5 gives attempted floor(20) = 20, new
		// min(110, 100) = 100, used min(8, ceil(10 / 2.5)) = 4. The outer Max keeps the amount
		// from dropping, even when it already sits above the maximum.
		int newAmount = Mathf.Max(prevAmount, Mathf.Min(prevAmount + attempted, currency.maximumStorable));
		// When nothing is attempted, no raw amount counts as used, and a zero multiplier never
		// reaches the division.
		int originalUsed = attempted > 0 ? Mathf.Min(originalAmount, Mathf.CeilToInt((newAmount - prevAmount) / currency.awardMultiplier)) : 0;

		var resource = Array.Find(vault.resources, r => r.type == currency.resource);
		if (resource == null)
		{
			resource = new Resource { type = currency.resource };
			var resources = new List<Resource>(vault.resources) { resource };
			vault.resources = resources.ToArray();
		}
		resource.amount = newAmount;

		bool nowFilled = !wasFilled && IsVaultFullOfCollectableCurrencies();
		// Records the games-played count at the moment the vault first becomes full.
		if (nowFilled)
			vault.filledAtRaceNumber = profile.Stats.Get(StatType.GamesPlayed);

		float newProportion = GetProportionCollected(null);
		VaultDialogTriggerThreshold crossed = null;
		if (template.theme != null)
		{
			// A threshold is crossed when prev < percent / 100 <= new. If one add crosses several,
			// the last in list order is reported; going from 0.45 to 0.8 past 50 and 75 reports 75
			// when it is listed later.
			foreach (var threshold in template.theme.thresholdDialogTriggers)
			{
				float at = threshold.percentThreshold / 100f;
				if (prevProportion < at && newProportion >= at)
					crossed = threshold;
			}
		}

		profile.EventBus.Fire(new VaultChange
		{
			vaultTemplate = template,
			causingCurrency = currency,
			threshold = crossed,
			nowOpenable = !wasOpenable && IsUnlockable(),
			nowFilled = nowFilled,
			prevAmount = prevAmount,
			newAmount = newAmount,
			amountAttemptedToAdd = attempted,
			originalAmountAttemptedToAdd = originalAmount,
			originalAmountUsed = originalUsed,
		});

		profile.MarkDirty();
	}

	/// <summary>
	/// The vault's shop item was bought: the player gets what the vault holds and the vault starts again.
	/// </summary>
	public void ProcessVaultUnlock(VaultUnlockReward reward, string source)
	{
		var template = GetVaultTemplate();
		if (template == null || vault == null)
		{
			Logger.WarnCh("vault", "Vault unlock from", source, "without an active vault");
			return;
		}

		// Pays every positive stored amount with the Vault terminal and records each one as a
		// CurrencyReward for the unlock event.
		var rewards = new List<Reward>();
		foreach (var resource in vault.resources)
		{
			if (resource.amount <= 0)
				continue;
			profile.Resources.Add(resource.type, resource.amount, true, false, RewardTerminal.Vault);
			rewards.Add(new CurrencyReward { Currency = new Resource { type = resource.type, amount = resource.amount } });
		}

		// Fired before the reset so listeners get the paid rewards and the template;
		// VaultResetEvent follows once the state is cleared.
		profile.EventBus.Fire(new VaultUnlockEvent { rewards = rewards.ToArray(), template = template });

		// With vault cleared, the next GetVaultTemplate call starts a fresh vault with its
		// preloaded amounts, and queued pickups are dropped.
		vault = null;
		pendingAdditions.Clear();
		profile.EventBus.Fire(new VaultResetEvent { template = template });
		profile.MarkDirty(true, true);
	}
}
