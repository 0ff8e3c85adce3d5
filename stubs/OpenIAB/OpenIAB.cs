// Stand-in for the OpenIAB billing plugin (OnePF): a store that answers unpaid. Billing is set up and the
// inventory answers, but no purchase is paid for (purchaseFailedEvent) unless a test's own call to
// OpenIAB.SucceedNextPurchase says the next one is; nothing in the game calls it. Answers come on the next frame,
// as the plugin's messages from the device do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace OnePF
{
    public class Options
    {
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
        public bool simulateAskToBuyInSandbox;
    }

    public static class OpenIAB_Android
    {
        public const string STORE_GOOGLE = "com.google.play";
    }

    public class SkuDetails
    {
        public string Sku { get; internal set; }
        public string Price { get; internal set; }
        public string CurrencyCode { get; internal set; }
        public string PriceValue { get; internal set; }
        public string StoreCountry { get; internal set; }
        public string Json { get; internal set; }

        public override string ToString()
        {
            return "SkuDetails: sku=" + Sku + " price=" + Price + " currency=" + CurrencyCode + " value=" + PriceValue + " country=" + StoreCountry;
        }
    }

    public class Purchase
    {
        public string ItemType { get; internal set; }
        public string OrderId { get; internal set; }
        public string Sku { get; internal set; }
        public string Token { get; internal set; }
        public string DeveloperPayload { get; internal set; }

        /// <summary>The purchase as JSON text (the receipt the game hands to its server).</summary>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "itemType", ItemType }, { "orderId", OrderId }, { "sku", Sku }, { "token", Token }, { "developerPayload", DeveloperPayload },
            });
        }

        public override string ToString()
        {
            return "Purchase: orderId=" + OrderId + " sku=" + Sku + " payload=" + DeveloperPayload;
        }
    }

    public class Inventory
    {
        readonly Dictionary<string, SkuDetails> details;
        readonly List<Purchase> purchases;

        internal Inventory(Dictionary<string, SkuDetails> details, List<Purchase> purchases)
        {
            this.details = details;
            this.purchases = purchases;
        }

        public bool HasDetails(string sku) { return sku != null && details.ContainsKey(sku); }

        public SkuDetails GetSkuDetails(string sku)
        {
            SkuDetails d;
            return sku != null && details.TryGetValue(sku, out d) ? d : null;
        }

        public List<Purchase> GetAllPurchases() { return new List<Purchase>(purchases); }
    }

    /// <summary>Where the plugin's answers arrive, as static events.</summary>
    public class OpenIABEventManager : MonoBehaviour
    {
        public const int ErrorUserCancelled = 1;
        public const int ErrorNotPaid = 6;

#pragma warning disable CS0067 // events this store never has cause to raise
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<Purchase> purchaseDeferredEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;
        public static event Action<string> restoreFailedEvent;
        public static event Action<string> transactionRestoredEvent;
        public static event Action restoreSucceededEvent;
#pragma warning restore CS0067

        public static bool IsPurchaseErrorCodeCancel(int errorCode) { return errorCode == ErrorUserCancelled; }

        internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void InventoryQueried(Inventory inventory) { queryInventorySucceededEvent?.Invoke(inventory); }
        internal static void InventoryFailed(string error) { queryInventoryFailedEvent?.Invoke(error); }
        internal static void PurchaseSucceeded(Purchase purchase) { purchaseSucceededEvent?.Invoke(purchase); }
        internal static void PurchaseFailed(int code, string error) { purchaseFailedEvent?.Invoke(code, error); }
        internal static void ConsumeSucceeded(Purchase purchase) { consumePurchaseSucceededEvent?.Invoke(purchase); }
        internal static void ConsumeFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
        internal static void RestoreSucceeded() { restoreSucceededEvent?.Invoke(); }
    }

    public static class OpenIAB
    {
        static readonly Dictionary<string, string> storeSkus = new Dictionary<string, string>();
        static readonly Dictionary<string, SkuDetails> details = new Dictionary<string, SkuDetails>();
        static readonly List<Purchase> owned = new List<Purchase>();
        static bool initialised;
        static int paidPurchases, orders;

        /// <summary>
        /// The storeName argument is ignored and each SKU keeps a single store SKU, so a later call
        /// for another store overwrites the earlier one; OpenIAB keeps a separate mapping for each
        /// store.
        /// </summary>
        public static void mapSku(string sku, string storeName, string storeSku) { storeSkus[sku] = storeSku; }

        /// <summary>
        /// The options are ignored, and billing is reported as supported on the next frame. The
        /// plugin sets up a store from the options and can raise billingNotSupportedEvent instead.
        /// </summary>
        public static void init(Options options)
        {
            initialised = true;
            Later(OpenIABEventManager.BillingSupported);
        }

        public static void queryInventory() { queryInventory(null); }

        /// <summary>
        /// The skus argument is ignored. The inventory holds only the details that AddSkuDetails
        /// put in and the purchases still owned, whereas the plugin asks the store about the listed
        /// SKUs.
        /// </summary>
        public static void queryInventory(string[] skus)
        {
            Later(() =>
            {
                if (!initialised) OpenIABEventManager.InventoryFailed("Billing is not set up");
                else OpenIABEventManager.InventoryQueried(new Inventory(new Dictionary<string, SkuDetails>(details), new List<Purchase>(owned)));
            });
        }

        public static void purchaseProduct(string sku, string developerPayload) { Buy(sku, developerPayload, "inapp"); }

        public static void purchaseSubscription(string sku, string developerPayload) { Buy(sku, developerPayload, "subs"); }

        /// <summary>
        /// No payment flow is opened, as it would be by the plugin. Whether this purchase succeeds
        /// is settled when the call is made, not on the next frame. For example, one
        /// SucceedNextPurchase call followed by two purchases gives one success and one
        /// ErrorNotPaid failure.
        /// </summary>
        static void Buy(string sku, string developerPayload, string itemType)
        {
            bool paid = paidPurchases > 0;
            if (paid) paidPurchases--;
            Later(() =>
            {
                if (!paid)
                {
                    OpenIABEventManager.PurchaseFailed(OpenIABEventManager.ErrorNotPaid, "Payment was not taken: no store account on this device");
                    return;
                }
                orders++;
                var purchase = new Purchase { ItemType = itemType, OrderId = "TEST." + orders, Sku = sku, Token = "test-token-" + orders, DeveloperPayload = developerPayload };
                owned.Add(purchase);
                OpenIABEventManager.PurchaseSucceeded(purchase);
            });
        }

        public static void consumeProduct(Purchase purchase)
        {
            Later(() =>
            {
                var p = purchase == null ? null : owned.FirstOrDefault(x => x.OrderId == purchase.OrderId);
                if (p == null) { OpenIABEventManager.ConsumeFailed("Item not owned"); return; }
                owned.Remove(p);
                OpenIABEventManager.ConsumeSucceeded(p);
            });
        }

        /// <summary>
        /// Only restoreSucceededEvent is raised here, with no transactionRestoredEvent for owned
        /// items, which the plugin raises for each restored purchase.
        /// </summary>
        public static void restoreTransactions() { Later(OpenIABEventManager.RestoreSucceeded); }

        public static string getPendingExternallyTriggeredPurchaseID() { return null; }

        public static void processPendingExternallyTriggeredPurchases() { }

        public static void RefreshReceipt() { }

        /// <summary>For tests only: the next purchase is paid for and succeeds.</summary>
        public static void SucceedNextPurchase() { paidPurchases++; }

        /// <summary>For tests only: the store lists this SKU (the game's own id) with a price.</summary>
        public static void AddSkuDetails(string sku, string price, string currencyCode, decimal amount, string storeCountry)
        {
            string value = amount.ToString(System.Globalization.CultureInfo.InvariantCulture);
            details[sku] = new SkuDetails
            {
                Sku = sku, Price = price, CurrencyCode = currencyCode, PriceValue = value, StoreCountry = storeCountry,
                Json = JsonConvert.SerializeObject(new Dictionary<string, object>
                {
                    { "productId", storeSkus.TryGetValue(sku, out var s) ? s : sku }, { "price", price },
                    { "price_currency_code", currencyCode }, { "price_amount_micros", (long)(amount * 1000000m) },
                }),
            };
        }

        static void Later(Action answer) { EngineLoop.StartCoroutine(NextFrame(answer)); }

        static IEnumerator NextFrame(Action answer)
        {
            yield return null;
            answer();
        }
    }
}
