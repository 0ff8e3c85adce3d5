/*
 * Dialog for the player's vault. Setup stores the profile, configures the VaultDisplay, switches
 * the lock overlay and purchase button sprite based on IsUnlockable, and binds the vault's shop
 * item. Start subscribes on the profile's event bus, so Setup must run first; OpenVaultMenu does
 * this by calling Setup right after adding the prefab, before Unity calls Start. A VaultChange
 * reruns Setup in Normal mode, and a reset refreshes only the overlay and shop item.
 * VaultUnlockSequence plays the opening, hands out rewards one at a time, restores the display and
 * closes the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using UnityEngine;
using UnityEngine.UI;

namespace UI.Vault
{
    public class VaultMenu : BaseDialog
    {
        [SerializeField]
        private VaultDisplay vaultDisplay;
        [SerializeField]
        private ShopItem shopItem;

        [SerializeField]
        private RewardEffects rewardOverlay;

        /// <summary>
        /// Not serialized; it is set by Setup and dereferenced by Start, the event handlers and the
        /// purchase button.
        /// </summary>
        private PlayerProfile profile;
        [SerializeField]
        private UIAnimSequence vaultOpenSequence;
        /// <summary>
        /// Fixed wait in seconds after the open sequence is triggered; it doesn't track the
        /// animation's real length.
        /// </summary>
        [SerializeField]
        private float vaultOpenSequenceWait = 1f;
        [SerializeField]
        private GameObject purchaseLockedOverlay;
        [SerializeField]
        private ButtonSymbol purchaseButton;
        [SerializeField]
        private Sprite purchaseAvailableButtonImage;
        [SerializeField]
        private Sprite purchaseLockedButtonImage;
        [SerializeField]
        private GameObject purchaseLockedInfo;
        
        protected override bool CanCloseFromEscKey { get { return true; } }

        protected override string AppViewName
        {
            get
            {
                return this.gameObject.name;
            }
        }


        protected override void Start()
        {
            base.Start();
            this.profile.EventBus.AddListener<VaultChange>(HandleVaultChange, this.gameObject);
            this.profile.EventBus.AddListener<VaultResetEvent>(HandleVaultReset, this.gameObject);

            // Clears the runtime listeners first, so calling Start leaves exactly one runtime
            // purchase handler on the button.
            this.purchaseButton.Button.onClick.RemoveAllListeners();
            this.purchaseButton.Button.onClick.AddListener(HandlePurchaseButton);
        }
        
        private void HandleVaultChange(VaultChange change)
        {
            Setup(this.profile, VaultDisplayMode.Normal);
        }

        private void HandleVaultReset(VaultResetEvent obj)
        {
            UpdateLockOverlay();
            UpdateShopItem();
        }

        /// <summary>
        /// The vault display stays active only while this dialog is on top; moving to the queue
        /// hides it again.
        /// </summary>
        public override void MovedDialogToTop(bool playTransition = true)
        {
            base.MovedDialogToTop(playTransition);
            if (this.vaultDisplay)
            {
                this.vaultDisplay.gameObject.SetActive(true);
            }
        }

        public override void MovedToDialogQueue(bool playTransition = true)
        {
            base.MovedToDialogQueue(playTransition);
            if (this.vaultDisplay)
            {
                this.vaultDisplay.gameObject.SetActive(false);
            }
        }

        public void Setup(PlayerProfile profile, VaultDisplayMode vaultDisplayMode)
        {
            this.profile = profile;

            if (this.vaultDisplay)
            {
                this.vaultDisplay.Setup(profile.Vault, vaultDisplayMode);
            }

            UpdateLockOverlay();

            UpdateShopItem();
        }

        private void UpdateShopItem()
        {
            if (this.shopItem)
            {
                // If there is no template or no shop item, the earlier shop item binding stays as
                // it was.
                VaultTemplate myVaultTemplate = profile.Vault.GetVaultTemplate();
                if (myVaultTemplate != null && myVaultTemplate.shopItem != null)
                {
                    this.shopItem.Setup(myVaultTemplate.shopItem, profile.Shop, "vault");
                }
            }
        }

        /// <summary>
        /// Called from both Setup and the reset handler, so the overlay and button sprite always
        /// follow the vault's current unlockable state.
        /// </summary>
        private void UpdateLockOverlay()
        {
            bool unlockable = this.profile.Vault.IsUnlockable();
            if (this.purchaseLockedOverlay)
            {
                this.purchaseLockedOverlay.SetActive(!unlockable);
            }
            if (this.purchaseButton && this.purchaseButton.Button && this.purchaseButton.Button.image)
            {
                this.purchaseButton.Button.image.sprite = unlockable ? this.purchaseAvailableButtonImage : this.purchaseLockedButtonImage;
            }
        }

        /// <summary>
        /// Order: refresh the vault image, wait a frame, trigger the open sequence and wait the
        /// configured seconds, complete the currency counts, then refresh the image again. Each
        /// reward's AddReward coroutine is awaited before the next starts, so rewards show one
        /// after another. After the overlay teardown the display resets to Normal, and the dialog
        /// closes half a second later.
        /// </summary>
        internal IEnumerator VaultUnlockSequence(VaultUnlockEvent vaultUnlockEvent, int playerLevelAtTimeOfReward)
        {
            this.vaultDisplay.UpdateVaultImage();
            yield return null;

            if (this.vaultOpenSequence)
            {
                this.vaultOpenSequence.OnTriggerSequence();
                yield return new WaitForSeconds(this.vaultOpenSequenceWait);
            }

            this.vaultDisplay.FinishVaultCurrencies();
            this.vaultDisplay.UpdateVaultImage();

            for (int i =0; i < vaultUnlockEvent.rewards.Length; i++)
            {
                var reward = vaultUnlockEvent.rewards[i];
                yield return this.StartCoroutine(rewardOverlay.AddReward(reward, playerLevelAtTimeOfReward));
            }
            yield return rewardOverlay.Teardown();

            this.vaultDisplay.Setup(profile.Vault, VaultDisplayMode.Normal);

            yield return new WaitForSeconds(0.5f);
            Close();
        }

        /// <summary>
        /// When unlockable, buys the vault template's shop item with OpTypes.Real and source
        /// "vault"; otherwise it shows the locked info object if there is one.
        /// </summary>
        private void HandlePurchaseButton()
        {
            if (this.profile.Vault.IsUnlockable())
            {
                VaultTemplate vaultTemplate = this.profile.Vault.GetVaultTemplate();
                this.profile.BuyShopItem(vaultTemplate.shopItem, OpTypes.Real, "vault", false);
            } 
            else 
            {
                this.purchaseLockedInfo.SetActiveIfExists(true);
            }
        }

        /// <summary>
        /// Loads the "UIPrefabs/VaultMenu" prefab, adds it as a dialog on the root UI and sets it
        /// up with the app's profile.
        /// </summary>
        public static VaultMenu OpenVaultMenu(VaultDisplayMode vaultDisplayMode)
        {
            VaultMenu vaultMenu = App.Instance.RootUI.AddDialogPrefab<VaultMenu>(ResourceCache.Load<VaultMenu>("UIPrefabs/VaultMenu"));
            vaultMenu.Setup(App.Instance.Profile, vaultDisplayMode);

            return vaultMenu;
        }
    }
}
