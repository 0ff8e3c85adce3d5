/*
 * Runs in-app purchasing on top of OpenIAB. Initialise maps each configured SKU id to its store
 * SKU, subscribes static handlers to OpenIAB events and starts the store; once billing is
 * supported and the network is connected, an inventory query fills the shared Prices cache and
 * replays owned purchases. A purchase passes a server StartPurchaseCommand check before the store
 * is asked to buy. Each purchase the store reports then goes to the server through a
 * ConsumePurchaseCommand, whose results drive rewards, stats, analytics and the final store-side
 * consume. Static fields hold the state these steps share: billingSupported, Prices,
 * purchasesAwaitingPriceInfo and the UI transition lock.
 */
using System.Collections;
using System.Collections.Generic;
using Fabric.Core;
using JsonFx.Json;
using OnePF;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.iap;
using pelvotro.pangolin.model;
using pelvotro.rpc;
using pelvotro.eventbus;
using pelvotro.network;
using System;
using System.Linq;
using System.Text;
using pelvotro.unityui;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;
using valvivex;

/// <summary>
/// Everything is static, so state lasts for the whole process, and the OpenIAB handlers are plain
/// static methods wired up once by InitialiseStatic.
/// </summary>
public static class PangolinIAP
{
	/// <summary>
	/// At most one lock is held at a time: ShowTransition releases any earlier lock before taking a
	/// new one, and HideTransition clears the field after releasing.
	/// </summary>
	private static SAUITransitionLock transitionLock;

	/// <summary>
	/// Makes the handler wiring in InitialiseStatic happen only once; later Initialise calls can
	/// only refresh the inventory.
	/// </summary>
	private static bool alreadyInitialised = false;

	/// <summary>
	/// Set only by the OpenIAB billing events. It gates inventory queries and, outside the editor,
	/// purchase starts.
	/// </summary>
	private static bool billingSupported = false;

	/// <summary>
	/// Purchases whose local price was unknown when consume ran. Entries are unique by OrderId and
	/// are replayed, then cleared, on the next successful inventory query.
	/// </summary>
	private static List<Purchase> purchasesAwaitingPriceInfo = new List<Purchase>();

	/// <summary>
	/// Keyed by the config SKU id (item.id) and filled only from inventory results; GetPrice also
	/// resolves store SKUs to these keys.
	/// </summary>
	private static Dictionary<string, SkuDetails> Prices = new Dictionary<string, SkuDetails>();

	private static IIapPlatform iapPlatform = new IapPlatform();

	/// <summary>
	/// Starts at DateTime.MinValue, so the first StartPurchaseTask always passes the two-second
	/// throttle.
	/// </summary>
	private static DateTime lastStartPurchaseTime;

	/// <summary>
	/// Assigned just before the server start command; the success handler only tests it for null to
	/// log a warning.
	/// </summary>
	private static InAppPurchaseChestTemplate purchaseInProgress = null;

	/// <summary>
	/// Raised at the end of each successful inventory query, after Prices is updated and pending
	/// purchases are replayed, so listeners can re-read GetPriceStr.
	/// </summary>
	public static event Action PricesUpdated;

	public static void Initialise()
	{
		// All returns true for an empty database as well, so IAP also stays off when no SKU
		// templates exist.
		if (GameConfigHandler.Instance.Data.InAppPurchaseSkuDatabase.All((InAppPurchaseSkuTemplate sku) => string.IsNullOrEmpty(iapPlatform.GetPlatformSku(sku))))
		{
			Logger.InfoCh("iap", "Not initializing IAP, no SKUs for this platform");
			return;
		}
		Logger.InfoCh("iap", "Initialize", alreadyInitialised);
		// OpenIAB init is asynchronous; billing support arrives later through the events wired
		// here.
		if (!alreadyInitialised)
		{
			alreadyInitialised = true;
			InitialiseStatic();
			InitialiseOpenIAB();
			// Lets a later reconnect trigger an inventory query through HandleNetworkStateChanged.
			App.Instance.Bus.AddListener<NetworkStateChange>(HandleNetworkStateChanged);
		}
		else if (billingSupported && App.Instance.Network.State == NetworkManager.NetworkState.Connected)
		{
			// A repeat call only refreshes inventory, and only when billing is known to be
			// supported and the network is connected.
			QueryInventory();
		}
	}

	private static void InitialiseStatic()
	{
		// The event manager component has to exist on a persistent object before the OpenIAB
		// events below can fire.
		GetOrCreateStaticGameObject<OpenIABEventManager>("OpenIABEventManager");
		foreach (InAppPurchaseSkuTemplate item in GameConfigHandler.Instance.Data.InAppPurchaseSkuDatabase)
		{
			string platformSku = iapPlatform.GetPlatformSku(item);
			if (!string.IsNullOrEmpty(platformSku))
			{
				Logger.InfoCh("iap", "Map SKU", platformSku, "->", item.id);
				// Registers config id to store SKU for this store, so the later OpenIAB calls here
				// can pass config ids, as QueryInventory does.
				OpenIAB.mapSku(item.id, iapPlatform.GetStoreId(), platformSku);
			}
			else
			{
				Logger.InfoCh("iap", "No platform SKU for ", item.id);
			}
		}
		// Handlers are added with += and never removed; the alreadyInitialised guard keeps each
		// one from being attached twice.
		OpenIABEventManager.billingSupportedEvent += OnBillingSupportedEvent;
		OpenIABEventManager.billingNotSupportedEvent += OnBillingNotSupportedEvent;
		OpenIABEventManager.queryInventorySucceededEvent += OnQueryInventorySucceededEvent;
		OpenIABEventManager.queryInventoryFailedEvent += OnQueryInventoryFailedEvent;
		OpenIABEventManager.purchaseSucceededEvent += OnPurchaseSucceededEvent;
		OpenIABEventManager.purchaseDeferredEvent += OnPurchaseDeferredEvent;
		OpenIABEventManager.purchaseFailedEvent += OnPurchaseFailedEvent;
		OpenIABEventManager.consumePurchaseSucceededEvent += OnConsumeSucceededEvent;
		OpenIABEventManager.consumePurchaseFailedEvent += OnConsumeFailedEvent;
		OpenIABEventManager.restoreFailedEvent += OnRestoreFailedEvent;
		OpenIABEventManager.transactionRestoredEvent += OnTransactionRestoredEvent;
		OpenIABEventManager.restoreSucceededEvent += OnRestoreSucceededEvent;
	}

	private static void InitialiseOpenIAB()
	{
		Options options = new Options();
		options.simulateAskToBuyInSandbox = DeviceSettings.SimulateAskToBuyInSandbox;
		// The public key is registered under the store id returned by the platform, the same id
		// used for mapSku.
		options.storeKeys = new Dictionary<string, string> { 
		{
			iapPlatform.GetStoreId(),
			iapPlatform.GetStorePublicKey()
		} };
		// Results arrive later as billingSupportedEvent or billingNotSupportedEvent.
		OpenIAB.init(options);
	}

	private static void HandleNetworkStateChanged(NetworkStateChange change)
	{
		// Both conditions are needed: an inventory query before billing is confirmed would have
		// nothing to talk to.
		if (change.newState == NetworkManager.NetworkState.Connected && billingSupported)
		{
			Logger.InfoCh("iap", "PangolinIAP.HandleNetworkStateChanged query IAP inventory now we're online");
			QueryInventory();
		}
	}

	private static T GetOrCreateStaticGameObject<T>(string name) where T : MonoBehaviour
	{
		// The lookup path starting with "/" only finds a root-level object.
		GameObject gameObject = GameObject.Find("/" + name) ?? new GameObject("OpenIABEventManager");
		// DontDestroyOnLoad keeps the event manager alive across scene loads, and DontSave keeps
		// it out of saved scenes.
		UnityEngine.Object.DontDestroyOnLoad(gameObject);
		gameObject.hideFlags = HideFlags.DontSave;
		return gameObject.AddMissingComponent<T>();
	}

	/// <summary>
	/// Consumes every owned purchase on the store side without any server call, so no reward is
	/// granted. The handlers from InitialiseStatic also receive the same inventory result.
	/// </summary>
	public static void ConsumeEverythingWithoutAnyReward()
	{
		OpenIAB.queryInventory();
		OpenIABEventManager.queryInventorySucceededEvent += ConsumeEverythingWithoutAnyReward_OnInventoryQueried;
		OpenIABEventManager.queryInventoryFailedEvent += ConsumeEverythingWithoutAnyReward_OnInventoryFailed;
	}

	private static void ConsumeEverythingWithoutAnyReward_OnInventoryQueried(Inventory inventory)
	{
		// Either result detaches both one-off handlers, so later inventory queries do not consume
		// everything again.
		OpenIABEventManager.queryInventorySucceededEvent -= ConsumeEverythingWithoutAnyReward_OnInventoryQueried;
		OpenIABEventManager.queryInventoryFailedEvent -= ConsumeEverythingWithoutAnyReward_OnInventoryFailed;
		List<Purchase> allPurchases = inventory.GetAllPurchases();
		foreach (Purchase item in allPurchases)
		{
			OpenIAB_consumeProduct(item);
		}
	}

	private static void ConsumeEverythingWithoutAnyReward_OnInventoryFailed(string obj)
	{
		OpenIABEventManager.queryInventorySucceededEvent -= ConsumeEverythingWithoutAnyReward_OnInventoryQueried;
		OpenIABEventManager.queryInventoryFailedEvent -= ConsumeEverythingWithoutAnyReward_OnInventoryFailed;
		Logger.ErrorCh("iap", -1, "Failed to query inventory: ", obj);
	}

	/// <summary>
	/// When offline, the query waits for HandleNetworkStateChanged to see a Connected state.
	/// </summary>
	private static void OnBillingSupportedEvent()
	{
		billingSupported = true;
		if (App.Instance.Network.State == NetworkManager.NetworkState.Connected)
		{
			QueryInventory();
		}
	}

	private static void QueryInventory()
	{
		// Sends config ids, not store SKUs, and skips templates with no SKU on this platform; the
		// mapping done in InitialiseStatic translates them.
		string[] array = (from skuConfig in GameConfigHandler.Instance.Data.InAppPurchaseSkuDatabase
			where !string.IsNullOrEmpty(iapPlatform.GetPlatformSku(skuConfig))
			select skuConfig.id).ToArray();
		Logger.InfoCh("iap", "Querying inventory of IAPs: ", string.Join(", ", array));
		OpenIAB.queryInventory(array);
	}

	private static void OnBillingNotSupportedEvent(string errorMessage)
	{
		billingSupported = false;
		Logger.WarnCh("iap", "Got OnBillingNotSupportedEvent ", errorMessage);
	}

	/// <summary>
	/// First caches the price of every template with details, then starts consume for each owned
	/// purchase and drops any waiting entry with the same OrderId, then consumes what is left in
	/// the waiting list. Example: waiting holds A and B and inventory holds A and C; consume starts
	/// for A and C, A leaves the list, and B is consumed from the list. The list is then cleared.
	/// </summary>
	private static void OnQueryInventorySucceededEvent(Inventory inventory)
	{
		StringBuilder stringBuilder = new StringBuilder();
		foreach (InAppPurchaseSkuTemplate item in GameConfigHandler.Instance.Data.InAppPurchaseSkuDatabase)
		{
			bool flag = inventory.HasDetails(item.id);
			if (flag)
			{
				SkuDetails skuDetails = inventory.GetSkuDetails(item.id);
				stringBuilder.AppendLine(skuDetails.ToString());
				// A later query overwrites the earlier details for the same id.
				Prices[item.id] = skuDetails;
			}
			else if (item.active && !string.IsNullOrEmpty(iapPlatform.GetPlatformSku(item)))
			{
				// Warns only for active templates that should be sold on this platform; missing
				// details for other templates are expected.
				Logger.WarnCh("iap", "SKU ", item.id, " has NO details");
			}
		}
		Logger.InfoCh("iap", "Inventory:\n", stringBuilder.ToString());
		List<Purchase> allPurchases = inventory.GetAllPurchases();
		foreach (Purchase purchase in allPurchases)
		{
			Consume(purchase, retryPermitted: true, userInitiated: false);
			Purchase purchase2 = purchasesAwaitingPriceInfo.Find((Purchase p) => p.OrderId == purchase.OrderId);
			if (purchase2 != null)
			{
				purchasesAwaitingPriceInfo.Remove(purchase2);
			}
		}
		foreach (Purchase item2 in purchasesAwaitingPriceInfo)
		{
			// Prices are loaded now; if one is still missing, Consume_Sequence puts the purchase
			// back in the list.
			Consume(item2, retryPermitted: true, userInitiated: false);
		}
		purchasesAwaitingPriceInfo.Clear();
		if (PangolinIAP.PricesUpdated != null)
		{
			PangolinIAP.PricesUpdated();
		}
	}

	private static void OnQueryInventoryFailedEvent(string errorMessage)
	{
		Logger.WarnCh("iap", "Got OnQueryInventoryFailedEvent ", errorMessage);
	}

	public static string GetDeveloperPayload(this InAppPurchaseChestTemplate iapChest)
	{
		// Ignores the chest and returns the server client identity. Consume_Sequence compares
		// subscription payloads against this same value.
		return App.Instance.Profile.ServerClide;
	}

	public static string GetPriceStr(this InAppPurchaseSkuTemplate sku)
	{
		string text = null;
		SkuDetails value;
		if (Prices.TryGetValue(sku.id, out value))
		{
			text = value.Price;
		}
		// Falls back to the nominal value when no store price is cached or it is empty. Example:
		// 499 cents gives 4.99, shown as "$4.99". N2 follows the current culture, so separators
		// can differ, as in "$1,234.56".
		if (string.IsNullOrEmpty(text))
		{
			text = "$" + ((float)sku.nominalUsdCentsValue / 100f).ToString("N2");
		}
		return text;
	}

	private static SkuDetails GetPrice(Purchase purchase)
	{
		SkuDetails value;
		// Purchase.Sku may be a config id or a store SKU. It is tried as a cache key first, then
		// mapped to its template and retried with that template's id; the result is null if
		// neither works.
		if (!Prices.TryGetValue(purchase.Sku, out value))
		{
			InAppPurchaseSkuTemplate skuTemplateByStoreSku = GetSkuTemplateByStoreSku(purchase.Sku);
			if (skuTemplateByStoreSku != null)
			{
				Prices.TryGetValue(skuTemplateByStoreSku.id, out value);
			}
		}
		return value;
	}

	public static SkuDetails GetSkuDetails(InAppPurchaseChestTemplate iapChest)
	{
		SkuDetails value = null;
		// Returns null until an inventory query has cached details for the chest's sku_id.
		Prices.TryGetValue(iapChest.sku_id, out value);
		return value;
	}

	private static InAppPurchaseSkuTemplate GetSkuTemplateByStoreSku(string skuId)
	{
		// Returns the first template whose platform SKU equals skuId, or null; the platform SKU of
		// each template is looked up on every call.
		return GameConfigHandler.Instance.Data.InAppPurchaseSkuDatabase.FirstOrDefault((InAppPurchaseSkuTemplate config) => iapPlatform.GetPlatformSku(config) == skuId);
	}

	/// <summary>
	/// Handles a purchase started outside the app, which OpenIAB reports as a pending store SKU.
	/// </summary>
	public static void TriggerExternalPurchasesIfNecessary()
	{
		if (!FeatureFlags.ExternalPromotedIAP)
		{
			return;
		}
		string pendingExternallyTriggeredPurchaseID = OpenIAB.getPendingExternallyTriggeredPurchaseID();
		if (!string.IsNullOrEmpty(pendingExternallyTriggeredPurchaseID))
		{
			// A shop item matches if any of its chests has a SKU whose App Store SKU (on iPhone)
			// or Google Play SKU (on Android) equals the pending id. On other platforms nothing
			// matches.
			List<ShopItemTemplate> list = App.Instance.Profile.Shop.GetActiveShopItems().ToList().FindAll(delegate(ShopItemTemplate template)
			{
				InAppPurchaseChestTemplate[] iapChest = template.IapChest;
				return iapChest != null && iapChest.Any((InAppPurchaseChestTemplate chestTemplate) => chestTemplate.sku != null && ((UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer && chestTemplate.sku.appStoreSku == pendingExternallyTriggeredPurchaseID) || (UnityEngine.Application.platform == RuntimePlatform.Android && chestTemplate.sku.googlePlaySku == pendingExternallyTriggeredPurchaseID)));
			});
			// Exactly one matching item is required, and it must be flagged as promoted; every
			// other case logs and stops.
			if (list == null || list.Count == 0)
			{
				Logger.ErrorCh("iap", 37, "Tried to process Externally triggered purchase, but an applicable shop item was not found.");
				return;
			}
			if (list.Count > 1)
			{
				Logger.ErrorCh("iap", 37, "Tried to process Externally triggered purchase, but too many applicable shop item were found.");
				return;
			}
			if (!list[0].IsPromotedIAP)
			{
				Logger.ErrorCh("iap", 37, "The shop item that was found for externally triggered purchase sku=", pendingExternallyTriggeredPurchaseID, " is not set to be a PromotedIAP");
				return;
			}
			// Hands over to the profile's shop purchase flow as a real-money operation labelled
			// "ExternalPurchase".
			App.Instance.Profile.BuyShopItem(list[0], OpTypes.Real, "ExternalPurchase", true);
		}
	}

	public static void StartPurchase(InAppPurchaseChestTemplate iapChest, string trafficSource, ShopItemTemplate sourceShopItem = null, bool triggeredExternally = false)
	{
		// Runs the task as a coroutine on App, so the caller returns at once and results come back
		// through dialogs and OpenIAB events.
		App.Instance.StartCoroutine(StartPurchaseTask(iapChest, trafficSource, sourceShopItem, triggeredExternally));
	}

	public static IEnumerator StartPurchaseTask(InAppPurchaseChestTemplate iapChest, string trafficSource, ShopItemTemplate sourceShopItem = null, bool triggeredExternally = false)
	{
		DateTime now = DateTime.Now;
		// Ignores a call silently when the last accepted start was under two seconds ago. The
		// timestamp only moves on accepted calls. Example: starts at 10.0 s and 11.5 s give one
		// purchase; a third start at 12.1 s (2.1 s after 10.0) goes through.
		if ((now - lastStartPurchaseTime).TotalSeconds < 2.0)
		{
			yield break;
		}
		lastStartPurchaseTime = now;
		// The editor skips this check, so purchases can be tried where billing is never reported.
		if (!UnityEngine.Application.isEditor && !billingSupported)
		{
			BasicDialog.Show(App.Instance.CoroutineRunner, Lang.Tran("iap-not-supported", "Sorry, in app purchases are not supported"), closeOnClick: true);
			yield break;
		}
		// Every exit below hides the transition except the store call itself, where the purchase
		// succeeded, deferred or failed handlers hide it.
		ShowTransition();
		// Only the Disconnected state triggers a reconnect attempt; every state other than
		// Connected still fails at the next check.
		if (App.Instance.Network.State == NetworkManager.NetworkState.Disconnected)
		{
			yield return App.Instance.Network.TryConnectNow(3f);
		}
		if (App.Instance.Network.State != NetworkManager.NetworkState.Connected)
		{
			HideTransition();
			BasicDialog.Show(App.Instance.CoroutineRunner, Lang.Tran("iap-not-connected", "Sorry, cannot connect to start in app purchase"), closeOnClick: true);
			yield break;
		}
		// Polls once a second, at most three times, for the server identity that becomes the
		// developer payload.
		for (int count = 0; count < 3 && string.IsNullOrEmpty(App.Instance.Profile.ServerClide); count++)
		{
			yield return new WaitForSeconds(1f);
		}
		if (string.IsNullOrEmpty(App.Instance.Profile.ServerClide))
		{
			Logger.WarnCh("iap", "StartPurchaseTask no ServerClide, giving up");
			HideTransition();
			BasicDialog.Show(App.Instance.CoroutineRunner, Lang.Tran("iap-no-server-identity", "Sorry, cannot start purchase: can't find network identity"), closeOnClick: true);
		}
		else
		{
			purchaseInProgress = iapChest;
			StartPurchaseResult startPurchaseResult = StartPurchaseResult.Unknown;
			// The callback leaves startPurchaseResult at Unknown if no response arrives, and that
			// falls to the silent error branch below.
			StartPurchaseCommand cmd = new StartPurchaseCommand(iapPlatform.GetStoreType(), iapChest.id, sourceShopItem?.Id, delegate(StartPurchaseResp response)
			{
				if (response != null)
				{
					startPurchaseResult = response.result;
				}
				else
				{
					Logger.ErrorCh("iap", 8, "Start purchase had null response");
				}
			});
			// RunCommand returns on completion or on timeout; a timeout cancels the call and
			// leaves the status for the check below.
			yield return App.Instance.StartCoroutine(RunCommand(cmd, GameConfigHandler.Instance.Data.NetworkConfig.StartPurchaseTimeout));
			if (cmd.CallStatus == null || cmd.CallStatus.Status == NetworkCallStatus.Failed)
			{
				HideTransition();
				ShowBasicDialog(Lang.Tran("iap-not-network-problem", "Sorry, could not connect to start in app purchase"), closeOnClick: true);
				yield break;
			}
			// Blocked gets a user dialog. Any other result except Ok is only logged.
			if (startPurchaseResult == StartPurchaseResult.Blocked)
			{
				HideTransition();
				ShowBasicDialog(Lang.Tran("iap-rejected-body", "Transaction rejected. If you think this is a problem please contact support."), closeOnClick: true);
				yield break;
			}
			if (startPurchaseResult != StartPurchaseResult.Ok)
			{
				Logger.ErrorCh("iap", 22, "Error starting purchase", startPurchaseResult.ToString());
				HideTransition();
				yield break;
			}
			TrackStartPurchase(iapChest, trafficSource);
			Logger.InfoCh("iap", "calling OpenIAB.purchaseProduct", "iapChest.sku_id", iapChest.sku_id, "devpayload", GetDeveloperPayload(iapChest));
			// Subscriptions and products use different store calls but the same payload; the
			// outcome comes back through OpenIAB events.
			if (iapChest.sku.isSubscription)
			{
				OpenIAB.purchaseSubscription(iapChest.sku_id, GetDeveloperPayload(iapChest));
			}
			else
			{
				OpenIAB.purchaseProduct(iapChest.sku_id, GetDeveloperPayload(iapChest));
			}
			if (triggeredExternally)
			{
				// For a promoted purchase, the store is also told to process its pending
				// externally started purchases once the buy is under way.
				ProcessPendingExternallyTriggeredPurchases();
			}
		}
	}

	private static void ShowBasicDialog(string description, bool closeOnClick, BasicDialog.Button[] buttons = null)
	{
		// Shows the dialog at once only while the game is active and in the Starting state;
		// otherwise it is queued through AppendSequence.
		if (App.Instance.IsGameActive && App.Instance.GameStatus == GameSessionModel.GameState.Starting)
		{
			BasicDialog.Show(App.Instance.CoroutineRunner, description, closeOnClick, buttons);
		}
		else
		{
			BasicDialog.AppendSequence(description, true, buttons);
		}
	}

	/// <summary>
	/// Adds the crate, SKU, traffic source, nominal cents and the cached local price to an
	/// "iap.attempt" analytics event.
	/// </summary>
	private static void TrackStartPurchase(InAppPurchaseChestTemplate iapChest, string trafficSource)
	{
		Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{ "attributes:iap_crate_id", iapChest.id },
			{ "attributes:iap_sku", iapChest.sku_id }
		};
		if (!string.IsNullOrEmpty(trafficSource))
		{
			parameters["attributes:iap_traffic_source"] = trafficSource;
		}
		InAppPurchaseSkuTemplate sku = iapChest.sku;
		if (sku != null)
		{
			parameters["attributes:iap_usd_cents"] = sku.nominalUsdCentsValue.ToString();
		}
		SkuDetails value;
		if (Prices.TryGetValue(iapChest.sku_id, out value))
		{
			parameters["attributes:iap_local_paid"] = value.GetPriceValue();
			parameters["attributes:iap_local_currency"] = value.CurrencyCode;
		}
		else
		{
			string text;
			// Serializing the cache can throw; the exception message is logged in its place so
			// tracking still goes ahead.
			try
			{
				text = JsonWriter.Serialize(Prices);
			}
			catch (Exception ex)
			{
				text = ex.Message;
			}
			if (!UnityEngine.Application.isEditor)
			{
				Logger.ErrorCh("iap", 18, "Non fatal error: Didn't get SKU details for", iapChest.sku_id, "in", text);
			}
		}
		PangolinAnalytics.AddClientParameters(parameters);
		PangolinAnalytics.AddApplicationParameters(parameters);
		Analytics.TrackEvent("iap.attempt", parameters);
	}

	/// <summary>
	/// With Conditional, calls to this method are removed at compile time unless NOT_FULL_RELEASE
	/// is defined.
	/// </summary>
	[System.Diagnostics.Conditional("NOT_FULL_RELEASE")]
	private static void FakeConsume(InAppPurchaseChestTemplate bundle)
	{
	}

	private static void OnPurchaseSucceededEvent(Purchase purchase)
	{
		Logger.LogCh("iap", "purchase succeeded event", JsonWriter.Serialize(purchase));
		// The transition shown by StartPurchaseTask is hidden on every store outcome handled here
		// and in the deferred and failed handlers.
		HideTransition();
		if (purchaseInProgress == null)
		{
			Logger.WarnCh("iap", 17, "Got OnPurchaseSucceededEvent without purchase in progress!");
		}
		// This debug setting throws before consume, so the purchase stays owned on the store side
		// and is picked up by the next inventory query.
		if (DeviceSettings.IAP_ErrorBeforeServerConsumes)
		{
			throw new Exception("IAP - feature flag requested to simulate an error after purchase");
		}
		// Marked as user initiated, which is passed on to the reward claim event; inventory
		// replays pass false.
		Consume(purchase, retryPermitted: true, userInitiated: true);
	}

	private static void OnPurchaseDeferredEvent(Purchase purchase)
	{
		Logger.LogCh("iap", "OnPurchaseDeferredEvent", JsonWriter.Serialize(purchase));
		HideTransition();
		// A deferred purchase waits for approval; the user is told, and an "iap.deferred" event is
		// tracked with the order id when it is known.
		ShowBasicDialog(Lang.Tran("iap-deferred-body", "Waiting for approval for the transaction."), closeOnClick: true);
		Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{ "attributes:iap_sku", purchase.Sku }
		};
		if (purchase != null && !string.IsNullOrEmpty(purchase.OrderId))
		{
			parameters["attributes:iap_order_id"] = purchase.OrderId;
		}
		PangolinAnalytics.AddClientParameters(parameters);
		PangolinAnalytics.AddApplicationParameters(parameters);
		Analytics.TrackEvent("iap.deferred", parameters);
	}

	private static void OnPurchaseFailedEvent(int errorCode, string errorMessage)
	{
		Logger.LogCh("iap", "OnPurchaseFailedEvent", errorCode, errorMessage);
		HideTransition();
		// A user cancel is only logged; any other error shows the store message in a dialog.
		if (!OpenIABEventManager.IsPurchaseErrorCodeCancel(errorCode))
		{
			ShowBasicDialog(Lang.Tran("iap-failed-body", "error", errorMessage, "Purchase failed. Don't worry, you have not been charged!"), closeOnClick: true);
			Logger.WarnCh("iap", "Got OnPurchaseFailedEvent errorCode=", errorCode, "errorMessage=", errorMessage);
		}
		else
		{
			Logger.InfoCh("iap", "Got OnPurchaseFailedEven for a cancel");
		}
	}

	private static void Consume(Purchase purchase, bool retryPermitted, bool userInitiated)
	{
		// Unity cannot start a coroutine on an inactive MonoBehaviour, so this warning comes
		// before a start that will probably fail.
		if (!App.Instance.isActiveAndEnabled)
		{
			Logger.WarnCh("iap", "Trying to start consume, but app not active and enabled so will probably just fail!");
		}
		App.Instance.StartCoroutine(Consume_Sequence(purchase, retryPermitted, userInitiated));
	}

	/// <summary>
	/// Checks subscription receipts, connects and authenticates, resolves the local price, then
	/// sends ConsumePurchaseCommand. Server rewards are fired as a claim event, and each
	/// per-purchase result is applied. The store-side consume happens only for non-subscription
	/// purchases that earned rewards.
	/// </summary>
	private static IEnumerator Consume_Sequence(Purchase purchase, bool retryPermitted, bool userInitiated)
	{
		if (purchase == null)
		{
			Logger.ErrorCh("iap", 22, "Purchase is null for consume?!", purchase);
			HideTransition();
			yield break;
		}
		// Purchase.Sku may hold a config id or a store SKU, so both lookups are tried.
		InAppPurchaseSkuTemplate skuTemplate = GameConfigHandler.Instance.Data.GetInAppPurchaseSkuDatabaseById(purchase.Sku);
		if (skuTemplate == null)
		{
			skuTemplate = GetSkuTemplateByStoreSku(purchase.Sku);
		}
		if (skuTemplate != null && skuTemplate.isSubscription)
		{
			// Decodes the receipt in the purchase token and picks the entry whose transactionId
			// equals this OrderId.
			ReceiptDecoderJob decodeJob = new ReceiptDecoderJob(purchase.Token);
			yield return decodeJob.RunDecode();
			ReceiptDecoder.IapReceipt receipt = ((decodeJob.iapReceipts != null) ? decodeJob.iapReceipts.Find((ReceiptDecoder.IapReceipt ir) => ir.transactionId == purchase.OrderId) : null);
			// A subscription cancelled at or before now is removed locally and never reaches the
			// server.
			if (receipt != null && receipt.cancellationDate.HasValue && receipt.cancellationDate <= DateTime.UtcNow)
			{
				Logger.WarnCh("iap", "Subscription cancelled at ", receipt.cancellationDate);
				App.Instance.Profile.Subscriptions.RemoveSubscriptions((CurrentSubscription sub) => sub.orderId == purchase.OrderId);
				yield break;
			}
			bool subscriptionAlreadyActive = App.Instance.Profile.Subscriptions.DoesSubscriptionExist(purchase.OrderId);
			// A payload mismatch is only logged; processing continues.
			if (App.Instance.Profile.ServerClide != purchase.DeveloperPayload)
			{
				Logger.WarnCh("iap", "Subscription developer payload incorrect", App.Instance.Profile.ServerClide, "!=", purchase.DeveloperPayload);
			}
			// An order id already held as a subscription stops here, so an active subscription is
			// not sent to the server again.
			if (subscriptionAlreadyActive)
			{
				yield break;
			}
		}
		Logger.LogCh("iap", "Starting consume sequence", purchase, "order id", purchase.OrderId, "sku", purchase.Sku, "network state", App.Instance.Network.State);
		// One short attempt, then a second attempt using the consume timeout from config.
		yield return App.Instance.Network.TryConnectNow(3f);
		if (App.Instance.Network.State != NetworkManager.NetworkState.Connected)
		{
			Logger.WarnCh("iap", "Network not connected, assuming we're doing prod->review redirect & retrying connection");
			yield return App.Instance.Network.TryConnectNow(GameConfigHandler.Instance.Data.NetworkConfig.ConsumePurchaseTimeout);
		}
		// Needs an authenticated connection. Otherwise the purchase stays unconsumed on the store
		// side, and the next inventory query while online retries it.
		if (App.Instance.Network.State != NetworkManager.NetworkState.Connected || !App.Instance.Network.ConnectionProvider.IsAuthenticated)
		{
			Logger.WarnCh("iap", "Could not connect to complete in app purchase, will try again when restarting the app online", purchase, "order id", purchase.OrderId, "sku", purchase.Sku);
			ShowBasicDialog(Lang.Tran("iap-network-consumeproblem", "Sorry, could not connect to complete in app purchase, will try again when restarting the app online"), closeOnClick: true);
			HideTransition();
			yield break;
		}
		// With no cached price the purchase is queued once per OrderId and retried after the next
		// successful inventory query.
		SkuDetails price = GetPrice(purchase);
		if (price == null)
		{
			Logger.WarnCh("iap", 22, "Failed to find price for purchase", purchase, purchase?.Sku ?? string.Empty, " storing to retry after prices become available.");
			if (purchasesAwaitingPriceInfo.Find((Purchase p) => p.OrderId == purchase.OrderId) == null)
			{
				purchasesAwaitingPriceInfo.Add(purchase);
			}
			HideTransition();
			yield break;
		}
		ConsumePurchaseResp consumedPurchaseResults = null;
		// Sends the store type, local currency, price value, store country and serialized
		// purchase; the callback keeps the response for the checks below.
		ConsumePurchaseCommand cmd = new ConsumePurchaseCommand(iapPlatform.GetStoreType(), price.CurrencyCode, price.GetPriceValue(), price.StoreCountry, purchase.Serialize(), delegate(ConsumePurchaseResp response)
		{
			if (response != null)
			{
				Logger.InfoCh("iap", "Got consume purchase response for", purchase, "order id", purchase.OrderId, "sku", purchase.Sku, "results", JsonWriter.Serialize(response.consumedPurchaseResults), "rewards", JsonWriter.Serialize(response.rewards));
				consumedPurchaseResults = response;
			}
			else
			{
				Logger.ErrorCh("iap", 8, "Start purchase had null response");
			}
		});
		yield return App.Instance.StartCoroutine(RunCommand(cmd, GameConfigHandler.Instance.Data.NetworkConfig.ConsumePurchaseTimeout));
		// On a failed or missing status nothing is consumed at the store, so the purchase stays
		// owned and returns with the next inventory query.
		if (cmd.CallStatus == null || cmd.CallStatus.Status == NetworkCallStatus.Failed)
		{
			HideTransition();
			Logger.ErrorCh("iap", 22, "Failed to complete consume purchase command", (cmd.CallStatus != null) ? cmd.CallStatus.Status.ToString() : "NULL");
			yield break;
		}
		// With rewards, the transition stays up until a ServerRewardClaimCompleteEvent arrives;
		// the one-shot listener is added before the start event is fired.
		bool gotAnyServerRewards = consumedPurchaseResults != null && consumedPurchaseResults.rewards != null && consumedPurchaseResults.rewards.Length > 0;
		EventBus profileEventBus = App.Instance.Profile.EventBus;
		if (gotAnyServerRewards)
		{
			profileEventBus.AddOneShotListener<ServerRewardClaimCompleteEvent>(delegate
			{
				HideTransition();
			});
			profileEventBus.Fire(new ServerRewardClaimStartEvent
			{
				Rewards = consumedPurchaseResults.rewards,
				UserInitiated = userInitiated
			});
		}
		else
		{
			Logger.LogCh("iap", "OnConsumeFinished NO SERVER REWARDS");
			HideTransition();
		}
		// Reached even after rewards were fired. Without per-purchase results, iPhone offers a
		// receipt refresh and other platforms show a failure dialog.
		if (consumedPurchaseResults == null || consumedPurchaseResults.consumedPurchaseResults == null || consumedPurchaseResults.consumedPurchaseResults.Length <= 0)
		{
			if (UnityEngine.Application.platform == RuntimePlatform.IPhonePlayer)
			{
				ShowBasicDialog(Lang.Tran("iap-emptyreceipt-body", "The receipt for your purchase does not appear to be current, should we refresh it or ignore it?"), closeOnClick: false, new BasicDialog.Button[2]
				{
					new BasicDialog.Button
					{
						Text = Lang.Tran("button-receipt-refresh", "Refresh"),
						Action = OpenIAB.RefreshReceipt,
						IsClose = true
					},
					new BasicDialog.Button
					{
						Text = Lang.Tran("button-receipt-ignore", "Ignore"),
						IsClose = true
					}
				});
			}
			else
			{
				ShowBasicDialog(Lang.Tran("iap-consume-failed", "Consume purchase failed"), closeOnClick: true);
			}
			yield break;
		}
		// Any result flagged retry, or either debug setting, sends the purchase through consume
		// again.
		bool hadRetryResult = false;
		ConsumePurchaseResult[] array = consumedPurchaseResults.consumedPurchaseResults;
		foreach (ConsumePurchaseResult consumePurchaseResult in array)
		{
			hadRetryResult |= consumePurchaseResult.retry;
		}
		if (hadRetryResult || DeviceSettings.IAP_ConsumePurchaseAlwaysRetry || DeviceSettings.IAP_ConsumePurchaseRetryOnce)
		{
			// The retry-once setting is cleared before retrying, so it forces only a single retry.
			DeviceSettings.IAP_ConsumePurchaseRetryOnce.Value = false;
			Logger.WarnCh("iap", "Consume attempt asked for a retry. We are not telling OpenIAB to consume.", "retryPermitted:", retryPermitted);
			// The retry is a new coroutine with retryPermitted false, so each chain makes at most
			// two server attempts. Example: the first attempt returns retry, the second runs, and
			// if it also returns retry the failure dialog shows.
			if (retryPermitted)
			{
				Consume(purchase, retryPermitted: false, userInitiated);
				yield break;
			}
			ShowBasicDialog(Lang.Tran("iap-consume-failed", "Consume purchase failed"), closeOnClick: true);
			yield break;
		}
		array = consumedPurchaseResults.consumedPurchaseResults;
		foreach (ConsumePurchaseResult purchaseResult in array)
		{
			// Results for a subscription template's own id are only logged; all other results go
			// through consumePurchase, whose return value is not used here.
			if (skuTemplate == null || !(purchaseResult.skuId == skuTemplate.id) || !skuTemplate.isSubscription)
			{
				consumePurchase(purchaseResult, purchase);
				continue;
			}
			Logger.LogCh("iap", "Subscription consume purchase result " + JsonWriter.Serialize(purchaseResult) + " skuTemplate=" + JsonWriter.Serialize(skuTemplate));
		}
		if (price != null)
		{
			// Adds the template's nominal cents to the purchase-day stat.
			App.Instance.Profile.Stats.AddToPurchaseDayStat(skuTemplate.nominalUsdCentsValue);
		}
		bool flag = skuTemplate == null || !skuTemplate.isSubscription;
		// The store consume needs rewards and a non-subscription SKU. A purchase with no rewards
		// stays owned unless consumePurchase consumed it for an AlreadyConsumed result.
		if (gotAnyServerRewards && flag)
		{
			Logger.LogCh("iap", "OpenIAB.consumeProduct", purchase);
			OpenIAB_consumeProduct(purchase);
		}
	}

	private static IEnumerator RunCommand<ReqType, RespType>(AbstractRpcCommand<ReqType, RespType> cmd, int timeoutMs) where ReqType : ProtoItem, new() where RespType : ProtoItem, new()
	{
		Logger.InfoCh("iap", "RunCommand Starting", cmd);
		// The request is enqueued and flushed at once rather than waiting for a normal send.
		App.Instance.Network.EnqueueRequest(cmd, true);
		App.Instance.Network.ForceFlushAllPending();
		// timeoutMs is milliseconds: with 5000 the call is cancelled once UtcNow passes start plus
		// five seconds.
		DateTime timeoutAt = DateTime.UtcNow.AddMilliseconds(timeoutMs);
		// Polls every frame while the status is missing, Invalid or New; the caller reads
		// CallStatus afterwards to tell success from failure.
		while (cmd.CallStatus == null || cmd.CallStatus.Status == NetworkCallStatus.Invalid || cmd.CallStatus.Status == NetworkCallStatus.New)
		{
			if (DateTime.UtcNow >= timeoutAt)
			{
				Logger.LogCh("iap", "RunCommand Timed out", cmd);
				if (cmd.CallStatus != null)
				{
					cmd.CallStatus.Cancel();
				}
				yield break;
			}
			yield return null;
		}
		Logger.InfoCh("iap", "RunCommand Finished", cmd);
	}

	/// <summary>
	/// Returns true only for a Rejected result flagged retry. Result values other than the three
	/// handled here do nothing.
	/// </summary>
	private static bool consumePurchase(ConsumePurchaseResult purchaseResult, Purchase purchase)
	{
		bool result = false;
		if (purchaseResult != null)
		{
			switch (purchaseResult.result)
			{
			case PurchaseResult.Accepted:
			{
				PlayerProfile profile = App.Instance.Profile;
				// The chest is matched on both chest id and SKU id; if no chest matches, its stat
				// bonus is skipped but SKU stats and events still run.
				InAppPurchaseChestTemplate iapChestTemplate = ArrayUtils.Find(GameConfigHandler.Instance.Data.InAppPurchaseChestDatabase, (InAppPurchaseChestTemplate iapc) => iapc.chest_id == purchaseResult.inAppPurchaseChestId && iapc.sku_id == purchaseResult.skuId);
				if (iapChestTemplate != null)
				{
					if (iapChestTemplate.increaseStatOnSuccess != StatType.None)
					{
						profile.Stats.Add(iapChestTemplate.increaseStatOnSuccess);
					}
				}
				else
				{
					Logger.WarnCh("iap", "Failed to find IAP Chest for inAppPurchaseChestId=", purchaseResult.inAppPurchaseChestId, "purchaseSku=", purchaseResult.skuId);
				}
				InAppPurchaseSkuTemplate inAppPurchaseSkuDatabaseById = GameConfigHandler.Instance.Data.GetInAppPurchaseSkuDatabaseById(purchaseResult.skuId);
				if (inAppPurchaseSkuDatabaseById != null)
				{
					int nominalUsdCentsValue = inAppPurchaseSkuDatabaseById.nominalUsdCentsValue;
					profile.Stats.Add(StatType.IAPSpend, nominalUsdCentsValue);
					profile.Stats.Add(StatType.IAPCount);
					// Mean spend is recomputed from the running totals. Example: purchases of 499
					// and 999 cents give spend 1498, count 2 and mean 749.
					profile.Stats.Set(StatType.MeanIAPSpend, profile.Stats.Get(StatType.IAPSpend) / profile.Stats.Get(StatType.IAPCount));
					if (nominalUsdCentsValue > profile.Stats.Get(StatType.IAPBestSpend))
					{
						profile.Stats.Set(StatType.IAPBestSpend, nominalUsdCentsValue);
					}
				}
				else
				{
					Logger.ErrorCh("iap", 19, "consumePurchase purchaseResult=", purchaseResult.result, "SKU not found! purchaseSku=", purchaseResult.skuId);
				}
				// Fired after the stats are updated, so listeners see the new totals.
				profile.EventBus.Fire(new PurchaseConsumedEvent
				{
					chestId = purchaseResult.inAppPurchaseChestId,
					skuId = purchaseResult.skuId,
					shopItemId = purchaseResult.shopItemId
				});
				TrackConsumeEvent(purchaseResult, purchase);
				break;
			}
			case PurchaseResult.Rejected:
				Logger.WarnCh("iap", "consumePurchase purchaseResult=", purchaseResult.result, "retryFlag=", purchaseResult.retry);
				if (purchaseResult.retry)
				{
					result = true;
				}
				else
				{
					// A rejection without retry tells the user; with retry it is only logged, and
					// the caller's retry check handles it.
					ShowBasicDialog(Lang.Tran("iap-rejected-body", "Transaction rejected. If you think this is a problem please contact support."), closeOnClick: true);
				}
				break;
			case PurchaseResult.AlreadyConsumed:
				if (purchase != null)
				{
					Logger.LogCh("iap", "consumePurchase purchaseResult=", purchaseResult.result, "purchaseOrderId=", purchase.OrderId, "purchaseSku=", purchase.Sku, " CONSUMING ALREADY-CONSUMED PURCHASE!");
					// The server has already processed this order, so it is only consumed at the
					// store, which stops it being reported again.
					OpenIAB_consumeProduct(purchase);
				}
				else
				{
					Logger.WarnCh("iap", "consumePurchase purchaseResult=", purchaseResult.result, " No purchase, not consuming");
				}
				break;
			}
		}
		else
		{
			// Only the null-result branch of this message can run here.
			Logger.WarnCh("iap", "consumePurchase on " + ((purchaseResult != null) ? (" purchase with result " + purchaseResult.result) : "null consume purchase"));
		}
		return result;
	}

	private static void OpenIAB_consumeProduct(Purchase purchase)
	{
		OpenIAB.consumeProduct(purchase);
	}

	private static void TrackConsumeEvent(ConsumePurchaseResult purchaseResult, Purchase purchase)
	{
		// Builds the "iap.success" event from the server result; the local price is added only
		// when the SKU template and its cached details are found.
		Dictionary<string, object> parameters = new Dictionary<string, object>
		{
			{ "attributes:iap_sku", purchaseResult.skuId }
		};
		InAppPurchaseSkuTemplate inAppPurchaseSkuDatabaseById = GameConfigHandler.Instance.Data.GetInAppPurchaseSkuDatabaseById(purchaseResult.skuId);
		SkuDetails value = null;
		if (inAppPurchaseSkuDatabaseById != null)
		{
			parameters["attributes:iap_usd_cents"] = inAppPurchaseSkuDatabaseById.nominalUsdCentsValue.ToString();
			if (Prices.TryGetValue(inAppPurchaseSkuDatabaseById.id, out value))
			{
				parameters["attributes:iap_local_paid"] = value.GetPriceValue();
				parameters["attributes:iap_local_currency"] = value.CurrencyCode;
			}
		}
		else
		{
			Logger.ErrorCh("iap", 19, "OnConsume sku not found", purchaseResult.skuId);
		}
		if (!string.IsNullOrEmpty(purchaseResult.inAppPurchaseChestId))
		{
			parameters["attributes:iap_crate_id"] = purchaseResult.inAppPurchaseChestId;
		}
		if (!string.IsNullOrEmpty(purchaseResult.transactionId))
		{
			parameters["attributes:iap_order_id"] = purchaseResult.transactionId;
		}
		PangolinAnalytics.AddClientParameters(parameters);
		PangolinAnalytics.AddApplicationParameters(parameters);
		// The purchase token is added only on Android.
		if (UnityEngine.Application.platform == RuntimePlatform.Android && purchase != null && !string.IsNullOrEmpty(purchase.Token))
		{
			parameters["attributes:iap_purchase_token"] = purchase.Token;
		}
		Analytics.TrackEvent("iap.success", parameters);
		if (!AppConfig.APPSFLYERENABLED)
		{
			return;
		}
		// consumePurchase updates IAPCount before tracking, so a count of exactly 1 marks the
		// first payment.
		if (App.Instance.Profile.Stats.Get(StatType.IAPCount) == 1)
		{
			AppsFlyerUtils.TrackFirstPayment(purchase.Sku);
		}
		Dictionary<string, string> dictionary = new Dictionary<string, string> { { "af_quantity", "1" } };
		// Revenue uses the local store price when known, otherwise nominal USD. Example: 499 cents
		// gives "4.99" with F2, whose decimal separator follows the current culture.
		if (value != null)
		{
			dictionary.Add("af_currency", value.CurrencyCode);
			dictionary.Add("af_revenue", value.GetPriceValue());
		}
		else if (inAppPurchaseSkuDatabaseById != null)
		{
			dictionary.Add("af_currency", "USD");
			dictionary.Add("af_revenue", ((float)inAppPurchaseSkuDatabaseById.nominalUsdCentsValue / 100f).ToString("F2"));
		}
		AppsFlyerUtils.TrackPayment(dictionary);
	}

	private static void OnConsumeSucceededEvent(Purchase purchase)
	{
		// The result of the store-side consume is only logged.
		Logger.LogCh("iap", "Got OnConsumeSucceededEvent ", JsonWriter.Serialize(purchase));
	}

	private static void OnConsumeFailedEvent(string errorMessage)
	{
		Logger.WarnCh("iap", "Got OnConsumeFailedEvent ", errorMessage);
	}

	private static void OnRestoreFailedEvent(string errorMessage)
	{
		// Ends the transition started by RestorePurchases.
		HideTransition();
		Logger.ErrorCh("iap", 16, "Got OnRestoreFailedEvent ", errorMessage);
	}

	private static void OnRestoreSucceededEvent()
	{
		// Restored purchases then go through the normal inventory replay and consume path.
		QueryInventory();
		HideTransition();
		Logger.LogCh("iap", "Got OnRestoreSucceededEvent");
	}

	private static void OnTransactionRestoredEvent(string payload)
	{
		Logger.LogCh("iap", "Got OnTransactionRestoredEvent ", payload);
	}

	private static void ShowTransition()
	{
		// Releasing first keeps a second transition from leaving an earlier lock held.
		HideTransition();
		transitionLock = App.Instance.RootUI.ShowRandomTransition();
	}

	private static void HideTransition()
	{
		if (transitionLock != null)
		{
			transitionLock.Release();
			transitionLock = null;
		}
	}

	public static void RestorePurchases()
	{
		// The transition stays up until a restore succeeded or failed event.
		ShowTransition();
		OpenIAB.restoreTransactions();
	}

	private static void OnAppStorePaymentForProductError(string json)
	{
		// Falls back to "Missing" when the JSON has no "error" key, is null, or fails to parse;
		// parse exceptions are swallowed.
		object value = "Missing";
		try
		{
			Dictionary<string, object> dictionary = JsonReader.Deserialize<Dictionary<string, object>>(json);
			if (dictionary == null || !dictionary.TryGetValue("error", out value))
			{
				value = "Missing";
			}
		}
		catch (Exception)
		{
		}
		Logger.ErrorCh("iap", 37, "Error starting external app store purchase.");
	}

	private static void OnProcessPendingAppStorePurchases(string json)
	{
	}

	private static void OnProcessPendingAppStorePurchasesError()
	{
		Logger.ErrorCh("iap", 37, "Error processing pending app store purchases.");
	}

	public static void ProcessPendingExternallyTriggeredPurchases()
	{
		// Asks OpenIAB to run the purchases that were started outside the app and are still
		// pending.
		OpenIAB.processPendingExternallyTriggeredPurchases();
	}
}
