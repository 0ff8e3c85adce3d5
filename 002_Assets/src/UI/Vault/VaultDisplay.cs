/*
 * Fills a vault panel from a player vault's template: the name and description text, a fill-level
 * image, one slot per collectable currency, and objects and audio switches that turn on at
 * thresholds. Setup has to run first, because it stores the vault and template that the later
 * calls read. When there is no template, Setup stops before touching the panel. The update methods
 * then pass progress to the active slots, and lookups read the slots' current values.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Vault
{
	public class VaultDisplay : MonoBehaviour, IVaultCurrentDisplayAmounts
	{
		[SerializeField] private Text vaultName;
		[SerializeField] private Text vaultDescription;
		[SerializeField] private Text vaultBonusLabel;
		[SerializeField] private Image vaultImage;
		[SerializeField] private VaultResourceAmount[] resourceAmounts;
		[SerializeField] private ThresholdEnabler[] enableThresholds = new ThresholdEnabler[0];

		private PlayerVault playerVault;
		private Tweener valueTween;
		private pelvotro.pangolin.config.VaultTemplate template;
		private readonly Dictionary<string, string> vaultTranReplacements = new Dictionary<string, string>();

		public VaultResourceAmount[] ResourceAmounts => resourceAmounts;

		public void Setup(PlayerVault vault, VaultDisplayMode vaultDisplayMode)
		{
			playerVault = vault;
			template = vault.GetVaultTemplate();

			if (template == null)
			{
				return;
			}

			if (vaultName != null)
			{
				vaultName.text = Lang.Tran(template.theme.name);
			}

			// Replacements are rebuilt only when a description or bonus label exists, since only
			// those texts use them.
			if (vaultDescription || vaultBonusLabel)
			{
				UpdateTranReplacements(vault, template);

				if (vaultDescription != null)
				{
					// Auto becomes a concrete mode here, so it never reaches the switch; any other
					// unlisted mode throws.
					vaultDisplayMode = ResolveAutoDisplayMode(vault, vaultDisplayMode);

					switch (vaultDisplayMode)
					{
						case VaultDisplayMode.Normal:
							vaultDescription.text = Lang.Tran(template.theme.description_id, vaultTranReplacements);
							break;
						case VaultDisplayMode.NowOpenable:
							vaultDescription.text = Lang.Tran(template.theme.descriptionNowOpenable_id, vaultTranReplacements);
							break;
						case VaultDisplayMode.NowFilled:
							vaultDescription.text = Lang.Tran(template.theme.descriptionFull_id, vaultTranReplacements);
							break;
						case VaultDisplayMode.Started:
							vaultDescription.text = Lang.Tran(template.theme.descriptionNewlyStarted_id, vaultTranReplacements);
							break;
						case VaultDisplayMode.FilledRetrigger:
							vaultDescription.text = Lang.Tran(template.theme.descriptionFilledRetrigger_id, vaultTranReplacements);
							break;
						default:
							throw new ArgumentOutOfRangeException(nameof(vaultDisplayMode), vaultDisplayMode, null);
					}
				}

				if (vaultBonusLabel)
				{
					vaultBonusLabel.text = Lang.Tran(template.theme.bonusLabel_id, vaultTranReplacements);
				}
			}

			UpdateVaultImage();
			SetupVaultCurrencies();
			UpdateThresholds(vault.GetProportionCollected(this), vault.IsUnlockable());
		}

		private static VaultDisplayMode ResolveAutoDisplayMode(PlayerVault vault, VaultDisplayMode vaultDisplayMode)
		{
			// Checks run in order, so full beats unlockable. A vault that is neither is judged by
			// progress: 0.005 gives Normal and 0.2 gives Started.
			if (vaultDisplayMode == VaultDisplayMode.Auto)
			{
				if (vault.IsVaultFullOfCollectableCurrencies())
				{
					vaultDisplayMode = VaultDisplayMode.NowFilled;
				}
				else if (vault.IsUnlockable())
				{
					vaultDisplayMode = VaultDisplayMode.NowOpenable;
				}
				else if (vault.GetProportionCollected(null) <= 0.01f)
				{
					vaultDisplayMode = VaultDisplayMode.Normal;
				}
				else
				{
					vaultDisplayMode = VaultDisplayMode.Started;
				}
			}

			return vaultDisplayMode;
		}

		private void UpdateTranReplacements(PlayerVault vault, pelvotro.pangolin.config.VaultTemplate vaultTemplate)
		{
			// Cleared first so keys from a previously shown vault do not survive. When two
			// currencies share a resource, the later one's values remain.
			vaultTranReplacements.Clear();

			foreach (pelvotro.pangolin.config.VaultCurrency collectCurrency in vaultTemplate.collectCurrencies)
			{
				vaultTranReplacements[$"MinimumRequired.{collectCurrency.resource}"] = StringUtils.AddCommasToInt(collectCurrency.minimumRequiredToPermitOpening);
				vaultTranReplacements[$"MaximumStorable.{collectCurrency.resource}"] = StringUtils.AddCommasToInt(collectCurrency.maximumStorable);
				vaultTranReplacements[$"Preloaded.{collectCurrency.resource}"] = StringUtils.AddCommasToInt(collectCurrency.preloadedStartAmount);
				vaultTranReplacements[$"Multiplier.{collectCurrency.resource}"] = StringUtils.AddCommasToFloat(collectCurrency.awardMultiplier);
			}
		}

		private void UpdateThresholds(float vaultProgress, bool isUnlockable)
		{
			foreach (var threshold in enableThresholds)
			{
				// A threshold keyed to unlocking ignores progress. Otherwise, with
				// collectedProgress 0.5, a progress of 0.6 enables it and 0.4 disables it.
				bool enabled = threshold.whenUnlockable ? isUnlockable : vaultProgress >= threshold.collectedProgress;

				if (threshold.switchObject)
				{
					threshold.switchObject.SetActive(enabled);
				}

				// Only enabled entries set their audio switch, in array order, so a later enabled
				// entry with the same key overrides an earlier one. Disabling an entry never
				// resets its switch.
				if (enabled && !string.IsNullOrEmpty(threshold.audioSwitchKey))
				{
					App.Instance.Sound.SetSwitch(threshold.audioSwitchKey, threshold.audioSwitchValue);
				}
			}
		}

		public void UpdateVaultImage()
		{
			float percentFull = 100 * playerVault.GetProportionCollected(this);
			if (template != null && vaultImage)
			{
				// Scans from the last image down and takes the first whose percent threshold is
				// met. With thresholds 0, 50 and 100 at 70 percent, this picks the 50 image; if
				// none qualify, the sprite is left as it was.
				for (int i = template.theme.images.Length - 1; i >= 0; i--)
				{
					pelvotro.pangolin.config.VaultSprite theme = template.theme.images[i];
					if (percentFull >= theme.minimumPercentFull)
					{
						vaultImage.sprite = ResourceCache.Load<Sprite>(theme.image);
						break;
					}
				}
			}
		}

		private void SetupVaultCurrencies()
		{
			if (template != null && resourceAmounts != null)
			{
				int vaultResourceAmountIndex = 0;
				foreach (pelvotro.pangolin.config.VaultCurrency collectCurrency in template.collectCurrencies)
				{
					// Slots are filled in array order with collectable currencies only, and
					// currencies beyond the slot count get no slot.
					if (collectCurrency.IsCollectable && vaultResourceAmountIndex < resourceAmounts.Length)
					{
						resourceAmounts[vaultResourceAmountIndex].gameObject.SetActive(true);
						resourceAmounts[vaultResourceAmountIndex].Setup(playerVault, collectCurrency);
						vaultResourceAmountIndex++;
					}
				}

				// Remaining slots are hidden, so being active marks a slot as assigned for the
				// update methods below.
				for (; vaultResourceAmountIndex < resourceAmounts.Length; vaultResourceAmountIndex++)
				{
					resourceAmounts[vaultResourceAmountIndex].gameObject.SetActive(false);
				}
			}
		}

		public void UpdateVaultCurrencies(float progress)
		{
			if (template != null && resourceAmounts != null)
			{
				foreach (VaultResourceAmount resourceAmount in resourceAmounts)
				{
					if (resourceAmount.gameObject.activeSelf)
					{
						resourceAmount.UpdateCurrentAmount(playerVault, progress);
					}
				}
			}

			// Thresholds are re-evaluated after every progress update, even when there is no
			// template.
			UpdateThresholds(playerVault.GetProportionCollected(this), playerVault.IsUnlockable());
		}

		public void FinishVaultCurrencies()
		{
			if (template != null && resourceAmounts != null)
			{
				foreach (VaultResourceAmount resourceAmount in resourceAmounts)
				{
					if (resourceAmount.gameObject.activeSelf)
					{
						resourceAmount.SetCurrencyAmount(playerVault);
					}
				}
			}
		}

		public int GetDisplayedVaultResourceAmount(pelvotro.pangolin.config.ResourceType resource)
		{
			if (template != null && resourceAmounts != null)
			{
				foreach (VaultResourceAmount vaultResourceAmount in resourceAmounts)
				{
					// Returns the value of the first slot in array order with a matching resource,
					// whether active or not; the result is 0 when none matches or no template is
					// set.
					if (vaultResourceAmount && vaultResourceAmount.ResourceType == resource)
					{
						return vaultResourceAmount.CurrentValue;
					}
				}
			}

			return 0;
		}

		/// <summary>
		/// One inspector-set rule: an object to toggle and an audio switch to set, enabled either
		/// by unlock state or by reaching collectedProgress.
		/// </summary>
		[Serializable]
		private class ThresholdEnabler
		{
			[SerializeField] internal GameObject switchObject;
			[SerializeField] internal float collectedProgress;
			[SerializeField] internal bool whenUnlockable;
			[SerializeField] internal string audioSwitchKey;
			[SerializeField] internal string audioSwitchValue;
		}
	}
}
