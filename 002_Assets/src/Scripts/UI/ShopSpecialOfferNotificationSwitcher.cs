/*
 * Keeps a target object active exactly while the profile's shop reports new offers available. It
 * checks again whenever a shop item is activated or removed, a notification update is published,
 * or this component is enabled.
 */
using pelvotro.eventbus;
using pelvotro.pangolin.events;
using UnityEngine;

namespace pelvotro.pangolin.ui
{
    /// <summary>
    /// Shows or hides the target depending on whether the shop contains a special offer item.
    /// </summary>
    public class ShopSpecialOfferNotificationSwitcher : MonoBehaviour
    {
        [SerializeField]
        private GameObject target;

        /// <summary>
        /// The listeners are registered once, in Awake, and are not tied to this component's
        /// enabled state here.
        /// </summary>
        void Awake()
        {
            App.Instance.Bus.AddListener<ShopItemActivatedEvent>(HandleItemActivated, this.gameObject);
            App.Instance.Bus.AddListener<ShopItemRemovedEvent>(HandleItemRemoved, this.gameObject);
            App.Instance.Bus.AddListener<ShopItemNotificationUpdate>(HandleNotificationUpdate, gameObject);
        }

        /// <summary>
        /// Checks again on enable, so the target shows the current state each time it becomes
        /// visible.
        /// </summary>
        private void OnEnable()
        {
            UpdateNotification();
        }

        private void HandleNotificationUpdate(ShopItemNotificationUpdate obj)
        {
            UpdateNotification();
        }

        void HandleItemActivated(ShopItemActivatedEvent activation)
        {
            UpdateNotification();
        }

        private void HandleItemRemoved(ShopItemRemovedEvent activation)
        {
            UpdateNotification();
        }



        void UpdateNotification()
        {
            // The target is active only when NewOffersAvailable is true.
            GameObjectUtils.SetActiveIfExists(target, App.Instance.Profile.Shop.NewOffersAvailable);

        }
    }
}
