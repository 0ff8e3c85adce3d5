/*
 * Opens a dialog that offers the shop's first item covering the player's shortfall of a resource,
 * then reports whether that purchase succeeds. The static prompt methods build Parameters and run
 * Sequence as a profiled coroutine. Sequence instantiates the prefab, calls Setup and waits until
 * the dialog is closed. Setup computes the shortfall, records an analytics event, fills the texts,
 * cost and shop item, and subscribes to two purchase events on the profile's event bus. A reward
 * from either event runs the success action and closes the dialog, and Close unsubscribes both
 * handlers.
 */
using System.Collections;
using pelvotro.pangolin;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.UI;
using pelvotro.pangolin.config;
using System;
using pelvotro.pangolin.events;

public class InsufficentFundsDialog : BaseDialog
{
    public struct Parameters
    {
        public Resource Cost;
        public Action SuccessAction;
        public Action CancelAction;
        public string ResourcePath;
        public PlayerShop Shop;
        public string Source;

        /// <summary>
        /// Shop defaults to the profile's shop and Source to a fixed tag; the holiday overload
        /// replaces Shop and appends to Source after construction.
        /// </summary>
        public Parameters(Resource cost, Action successAction, Action cancelAction, string resourcePath = "UIPrefabs/InsufficentFundsDialog")
        {
            Cost = cost;
            SuccessAction = successAction;
            CancelAction = cancelAction;
            ResourcePath = resourcePath;
            Shop = App.Instance.Profile.Shop;
            Source = "insufficentFundsDialog";
        }
    }

    [SerializeField] private Text title;
    [SerializeField] private Text content;
    [SerializeField] private ResourceSymbol costResource;
    [SerializeField] private RectTransform shopItemContainer;
    [SerializeField] [UsedImplicitly] private Button bg;

    private Parameters data;
    private ShopItemTemplate shopItemTemplate;
    private Resource cost;

    private void Setup(Parameters data)
    {
        this.data = data;

        // Shortfall, e.g. a cost of 500 with 320 held gives 180, and the first shop item able to
        // cover 180 is chosen.
        var amount = data.Cost.amount - App.Instance.Profile.Resources.Get(data.Cost.type);
        shopItemTemplate =
            data.Shop.GetFirstInsufficientFundsItem(data.Cost.type, amount);

        ChestTemplate chest = RewardUtil.GetChest(shopItemTemplate);
        PangolinAnalytics.TrackInGameInsufficientPurchase(chest.id, data.Cost, amount);

        int purchasingAmount = RewardUtil.GetChestCurrencyAmount(shopItemTemplate);

        // The lowercase resource type name selects the per-resource title and body keys.
        title.text = Lang.Tran("insufficent-funds-title-" + data.Cost.type.ToString().ToLower());
        content.text = Lang.Tran("insufficent-funds-body-" + data.Cost.type.ToString().ToLower(), "buyAmount", StringUtils.AddCommasToInt(purchasingAmount));

        // The cost symbol is set only for an item with a positive cost; otherwise it keeps its
        // prefab state.
        bool hasCost = (shopItemTemplate.Cost != null) && (shopItemTemplate.Cost.amount > 0);

        if (costResource && hasCost)
        {
            costResource.Set(shopItemTemplate.Cost.type, shopItemTemplate.Cost.amount);
        }
        
        var prefab = Resources.Load<ShopItem>(shopItemTemplate.Prefab);
        var shopItem = App.Instance.RootUI.AddPrefabToLayer(prefab, shopItemContainer);
        var trans = shopItem.transform as RectTransform;
        // Centres the shop item in its container by putting anchors and pivot at the middle and
        // zeroing its position.
        trans.anchorMax = trans.anchorMin = trans.pivot = Vector2.one/2;
        trans.localPosition = Vector3.zero;
        shopItem.Setup(shopItemTemplate, data.Shop, data.Source);

        // Tapping the background closes the dialog before running the cancel action.
        bg.onClick.AddListener(() =>
        {
            Close();
            data.CancelAction?.Invoke();
        });

        // Until Close removes these listeners, any reward claim or chest award on the bus is
        // handled as this dialog's purchase result.
        App.Instance.Profile.EventBus.AddListener<ServerRewardClaimCompleteEvent>(HandlePurchase);
        App.Instance.Profile.EventBus.AddListener<ChestAwardingEvent>(HandleChestPurchase);
    }

    private static IEnumerator Sequence(Parameters data)
    {
        var dialogPrefab = Resources.Load<InsufficentFundsDialog>(data.ResourcePath);
        var dialog = App.Instance.RootUI.AddDialogPrefab(dialogPrefab);
        dialog.Setup(data);

        // Polls once per frame, so the coroutine ends only when the dialog closes.
        while (!dialog.IsClosed)
        {
            yield return null;
        }
    }

    public static void DoPromptPurchase(Resource cost, Action successAction, Action cancelAction)
    {
        App.Instance.CoroutineRunner.StartProfiledCoroutine("InsufficentFundsDialog", Sequence(new Parameters(cost, successAction, cancelAction)));
    }

    // Offers the top-up from this shop (a holiday's shop for a holiday); the purchase's source names the holiday.
    public static void DoPromptPurchase(PlayerShop shop, ResourceType type, int amount, Action successAction, Action cancelAction, HolidayConfig holiday = null)
    {
        var parameters = new Parameters(new Resource { type = type, amount = amount }, successAction, cancelAction) { Shop = shop };
        // e.g. a holiday with id h1 gives the source insufficentFundsDialog:h1.
        if (holiday != null)
            parameters.Source += ":" + holiday.id;
        App.Instance.CoroutineRunner.StartProfiledCoroutine("InsufficentFundsDialog", Sequence(parameters));
    }

    public static bool CanPromptPurchase(Resource cost)
    {
        return CanPromptPurchase(App.Instance.Profile.Shop, cost.type, cost.amount);
    }

    public static bool CanPromptPurchase(PlayerShop shop, ResourceType type, int amount)
    {
        // The shop is asked for an item covering the shortfall, not the full cost; no matching
        // item means no prompt.
        var missing = amount - App.Instance.Profile.Resources.Get(type);
        return shop.GetFirstInsufficientFundsItem(type, missing) != null;
    }

    // Prompts the top-up if the shop sells one, else runs cannotPromptAction.
    public static void TryPromptPurchase(PlayerShop shop, Resource cost, Action successAction, Action cancelAction, Action cannotPromptAction, HolidayConfig holiday = null)
    {
        if (CanPromptPurchase(shop, cost.type, cost.amount))
            DoPromptPurchase(shop, cost.type, cost.amount, successAction, cancelAction, holiday);
        else if (cannotPromptAction != null)
            cannotPromptAction();
    }

    private void HandlePurchase(ServerRewardClaimCompleteEvent e)
    {
        // A reward runs the success action and then closes the dialog. No reward runs the cancel
        // action but leaves the dialog open.
        if (e.Rewards != null && data.SuccessAction != null)
        {
            data.SuccessAction.Invoke();
            Close();
        }
        else if (e.Rewards == null && data.CancelAction != null)
        {
            data.CancelAction.Invoke();
        }
    }

    /// <summary>
    /// Handles chest awards the same way HandlePurchase handles reward claims.
    /// </summary>
    private void HandleChestPurchase(ChestAwardingEvent e)
    {
        if (e.Rewards != null && data.SuccessAction != null)
        {
            data.SuccessAction.Invoke();
            Close();
        }
        else if (e.Rewards == null && data.CancelAction != null)
        {
            data.CancelAction.Invoke();
        }
    }

    public override void Close()
    {
        App.Instance.Profile.EventBus.RemoveListener<ServerRewardClaimCompleteEvent>(HandlePurchase);
        App.Instance.Profile.EventBus.RemoveListener<ChestAwardingEvent>(HandleChestPurchase);
        base.Close();
    }
}
