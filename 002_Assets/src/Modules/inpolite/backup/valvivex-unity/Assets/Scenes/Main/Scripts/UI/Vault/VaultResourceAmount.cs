/*
 * Shows one vault resource amount in a Text, either alone or as amount over the vault's cap, and
 * can count up from an earlier value. Setup picks the resource and its icon, then calls
 * SetCurrencyAmount, which sets the baseline stored in previousValue. UpdateCurrentAmount then
 * shows a value between that baseline and the vault's current amount, scaled by a progress
 * fraction. With showLimit on, SetCurrencyAmount must run before UpdateCurrentAmount, because it
 * creates the replacements dictionary and fills in the total.
 */
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.Util;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Vault
{
    public class VaultResourceAmount : MonoBehaviour
    {
        [SerializeField]
        private ResourceType resourceType;
        [SerializeField]
        private Image resourceImage;
        [SerializeField]
        private Text resourceAmount;
        [SerializeField]
        private bool showLimit;
        
        /// <summary>
        /// Holds the vault's latest amount, not the interpolated number shown on screen.
        /// </summary>
        private int currentDisplayAmount;
        /// <summary>
        /// Baseline for interpolation, set only by SetCurrencyAmount.
        /// </summary>
        private int previousValue;
        /// <summary>
        /// Created by SetCurrencyAmount when showLimit is on. UpdateCurrentAmount overwrites only
        /// "amount", so "total" keeps the cap from the last SetCurrencyAmount call.
        /// </summary>
        private Dictionary<string, string> replacements;

        public int PreviousValue
        {
            get
            {
                return this.previousValue;
            }
        }

        public ResourceType ResourceType
        {
            get
            {
                return this.resourceType;
            }
        }
        
        public int CurrentValue
        {
            get
            {
                return this.currentDisplayAmount;
            }
        }

        /// <summary>
        /// Overwrites the serialized resourceType with the currency's resource before reading the
        /// vault.
        /// </summary>
        public void Setup(PlayerVault vault, VaultCurrency collectCurrency)
        {
            this.resourceType = collectCurrency.resource;

            if (this.resourceImage)
            {
                this.resourceImage.sprite = GameConfigHandler.Instance.GetResourceSprite(collectCurrency.resource);
            }

            SetCurrencyAmount(vault);
        }

        public void SetCurrencyAmount(PlayerVault vault)
        {
            int currentAmount = vault.Get(this.resourceType);
            this.previousValue = currentAmount;
            this.currentDisplayAmount = currentAmount;
            
            if (this.resourceAmount)
            {
                var amountText = StringUtils.AddCommasToInt(currentAmount);
                if (this.showLimit)
                {
                    this.replacements = new Dictionary<string, string>();
                    this.replacements["amount"] = amountText;
                    this.replacements["total"] = StringUtils.AddCommasToInt(vault.GetCap(this.resourceType));
                    // Translates the "amount-of-total" key with both replacements, falling back to
                    // the "[amount]/[total]" pattern.
                    this.resourceAmount.text = Lang.Tran("amount-of-total", replacements, "[amount]/[total]");
                }
                else
                {
                    this.resourceAmount.text = amountText;
                }
            }
        }

        /// <summary>
        /// Progress 0 shows the baseline and 1 shows the current amount; values above 1 go past it.
        /// Without a Text nothing runs, so currentDisplayAmount is not updated either.
        /// </summary>
        public void UpdateCurrentAmount(PlayerVault vault, float progress)
        {
            if (this.resourceAmount)
            {
                int currentAmount = vault.Get(this.resourceType);
                this.currentDisplayAmount = currentAmount;
                // Example: previous 100, current 300, progress 0.25 gives 100 + 200 × 0.25 = 150;
                // previous 100, current 105, progress 0.5 gives 102.5, which the cast truncates to
                // 102.
                var printAmount = (int)(this.previousValue + (currentAmount - this.previousValue) * progress);
                var amountText = StringUtils.AddCommasToInt(printAmount);
                if (this.showLimit)
                {
                    this.replacements["amount"] = amountText;
                    this.resourceAmount.text = Lang.Tran("amount-of-total", replacements, "[amount]/[total]");
                }
                else
                {
                    this.resourceAmount.text = amountText;
                }
            }
        }
    }
}
