using UnityEngine;

/// <summary>
/// Shows either the item list or the purchases-blocked notice, never both, based on the cached
/// IAP-blocked flag read once in Init.
/// </summary>
public class ShopMenu : BaseDialog
{
    [SerializeField]
    private ShopItemList shopItemList;
    public ShopItemList ItemList => shopItemList;

    [SerializeField]
    GameObject iAPBlockedContainer;

    public override void Init(RootUI rootUI)
    {
        base.Init(rootUI);

        bool isIapBlocked = (bool) PlayerPrefKeys.BlockedIAPValueCached; // this is a cached value.

        shopItemList.gameObject.SetActive(!isIapBlocked);

        iAPBlockedContainer.gameObject.SetActive(isIapBlocked);

    }    

    /// <summary>
    /// Method to set the traffic source to the shop
    /// </summary>
    /// <param name="trafficSource">This is the traffic source string</param>
    public void SetTrafficSource(string trafficSource)
    {
        // We check if the shopItemList exists
        if (shopItemList)
        {
            // We set the traffic source on it
            shopItemList.SetTrafficSource(trafficSource);
        }
    }

    public override void MovedDialogToTop(bool playTransition = true)
    {
        base.MovedDialogToTop(playTransition);
        // Refresh ShopItemList on open immediately if the animation should be skipped.
        if(!playTransition && shopItemList)
        {
            shopItemList.Refresh();
        }

    }

    protected override bool CanCloseFromEscKey => true;
    protected override string AppViewName => gameObject.name;
}
