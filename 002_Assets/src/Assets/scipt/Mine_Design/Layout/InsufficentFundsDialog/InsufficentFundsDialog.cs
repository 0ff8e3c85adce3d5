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

        public Parameters(Resource cost, Action successAction, Action cancelAction, string resourcePath = "UIPrefabs/InsufficentFundsDialog")
        {
            Cost = cost;
            SuccessAction = successAction;
            CancelAction = cancelAction;
            ResourcePath = resourcePath;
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

        var amount = data.Cost.amount - App.Instance.Profile.Resources.Get(data.Cost.type);
        shopItemTemplate =
            App.Instance.Profile.Shop.GetFirstInsufficientFundsItem(data.Cost.type, amount);

        ChestTemplate chest = RewardUtil.GetChest(shopItemTemplate);
        PangolinAnalytics.TrackInGameInsufficientPurchase(chest.id, data.Cost, amount);

        int purchasingAmount = RewardUtil.GetChestCurrencyAmount(shopItemTemplate);

        title.text = Lang.Tran("insufficent-funds-title-" + data.Cost.type.ToString().ToLower());
        content.text = Lang.Tran("insufficent-funds-body-" + data.Cost.type.ToString().ToLower(), "buyAmount", StringUtils.AddCommasToInt(purchasingAmount));

        bool hasCost = (shopItemTemplate.Cost != null) && (shopItemTemplate.Cost.amount > 0);

        if (costResource && hasCost)
        {
            costResource.Set(shopItemTemplate.Cost.type, shopItemTemplate.Cost.amount);
        }
        
        var prefab = Resources.Load<ShopItem>(shopItemTemplate.Prefab);
        var shopItem = App.Instance.RootUI.AddPrefabToLayer(prefab, shopItemContainer);
        var trans = shopItem.transform as RectTransform;
        trans.anchorMax = trans.anchorMin = trans.pivot = Vector2.one/2;
        trans.localPosition = Vector3.zero;
        shopItem.Setup(shopItemTemplate, App.Instance.Profile.Shop, "insufficentFundsDialog");

        bg.onClick.AddListener(() =>
        {
            Close();
            data.CancelAction?.Invoke();
        });

        App.Instance.Profile.EventBus.AddListener<ServerRewardClaimCompleteEvent>(HandlePurchase);
        App.Instance.Profile.EventBus.AddListener<ChestAwardingEvent>(HandleChestPurchase);
    }

    private static IEnumerator Sequence(Parameters data)
    {
        var dialogPrefab = Resources.Load<InsufficentFundsDialog>(data.ResourcePath);
        var dialog = App.Instance.RootUI.AddDialogPrefab(dialogPrefab);
        dialog.Setup(data);

        while (!dialog.IsClosed)
        {
            yield return null;
        }
    }

    public static void DoPromptPurchase(Resource cost, Action successAction, Action cancelAction)
    {
        App.Instance.CoroutineRunner.StartProfiledCoroutine("InsufficentFundsDialog", Sequence(new Parameters(cost, successAction, cancelAction)));
    }

    public static bool CanPromptPurchase(Resource cost)
    {
        var amount = cost.amount - App.Instance.Profile.Resources.Get(cost.type);
        var shopItemTemplate =
            App.Instance.Profile.Shop.GetFirstInsufficientFundsItem(cost.type, amount);

        return shopItemTemplate != null;
    }

    private void HandlePurchase(ServerRewardClaimCompleteEvent e)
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
