/*
 * Builds the shop's scrollable item list from the configured shop items and keeps it up to date.
 * Refresh keeps only the templates the profile's shop reports as active and valid, sorts special
 * offers first and then by Order, and creates each template's prefab either directly under content
 * or packed into shared rows; external links are added last. Bus handlers call Refresh on buff,
 * subscription, activation and relevant stat changes, while a removed item that sits alone on its
 * row is deleted in place. A scroll target set before Start is scrolled to once, after the first
 * build.
 */
using pelvotro.eventbus;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.unityui;
using DG.Tweening;
using UnityEngine;
using System.Collections;
using System;
using System.Linq;

public class ShopItemList : MonoBehaviour
{
    [SerializeField] private UnityEngine.UI.ScrollRect scrollRect;
    [SerializeField] private RectTransform content;
    [SerializeField] private RectTransform rowPrefab;
    [SerializeField] private RectTransform externalLinksPrefab;

    /// <summary>
    /// Items created by the latest Refresh, in display order; HandleShopItemRemoved searches this
    /// list by template Id.
    /// </summary>
    private readonly System.Collections.Generic.List<ShopItem> activeItems = new System.Collections.Generic.List<ShopItem>();
    /// <summary>
    /// Scratch buffer used for filtering and sorting inside Refresh; it is cleared at the end of
    /// every Refresh, so it is empty between calls.
    /// </summary>
    private readonly System.Collections.Generic.List<ShopItemTemplate> tempActiveShopItems = new System.Collections.Generic.List<ShopItemTemplate>();

    /// <summary>
    /// The row now being filled with multi-per-row items, and the fraction of its width already
    /// used, from 0 up to about 1.
    /// </summary>
    private RectTransform currentRow = null;
    private float currentRowOffset = 0;

    private string trafficSource;
    /// <summary>
    /// Set through SetInitialScrollToItem before Start; Start scrolls to it once, after the first
    /// Refresh, and then clears it.
    /// </summary>
    private ShopItemTemplate initialScrollToItem;

    // Method to set the traffic source of the shop
    public void SetTrafficSource(string trafficSource)
    {
        // Sets the traffic source
        this.trafficSource = trafficSource;
    }


    private void Start()
    {
        Refresh();

        EventBus bus = App.Instance.Bus;
        bus.AddListener<StatUpdate>(HandleStatUpdate, this.gameObject);
        bus.AddListener<BuffsChangedEvent>(HandleBuffChanged, this.gameObject);
        bus.AddListener<SubscriptionAddedEvent>(HandleSubscriptionAdded, this.gameObject);
        bus.AddListener<SubscriptionRemovedEvent>(HandleSubscriptionRemoved, this.gameObject);
        bus.AddListener<ShopItemRemovedEvent>(HandleShopItemRemoved, this.gameObject);
        bus.AddListener<ShopItemActivatedEvent>(HandleShopItemActivated, this.gameObject);
        // This happens after Refresh because the target item must already exist to be found; the
        // coroutine then waits a frame for layout.
        if (initialScrollToItem != null)
        {
            StartCoroutine(ScrollToItem(initialScrollToItem));
            initialScrollToItem = null;
        }
    }

    private void HandleShopItemActivated(ShopItemActivatedEvent obj)
    {
        Refresh();
    }

    private void HandleShopItemRemoved(ShopItemRemovedEvent e)
    {
        // An item that shares a row can't be removed alone without upsetting the row packing, so
        // it triggers a full rebuild; an item alone on its row is destroyed in place.
        for (int i = 0; i < activeItems.Count; i++)
        {
            var si = activeItems[i];
            bool shouldRemove = si.ShopItemTemplate != null &&
                                string.Equals(si.ShopItemTemplate.Id, e.shopItemId, StringComparison.Ordinal);
            if (shouldRemove) 
            {
                // if only item in row just remove the game object
                if (si.ShopItemTemplate.NumPerRow <= 1)
                {
                    Destroy(si.gameObject);
                    // i-- keeps the index on the element that shifted into this slot, and continue
                    // keeps scanning, so every item with the same Id is removed.
                    activeItems.RemoveAt(i--);
                    continue;
                }
                else
                {
                    // refresh if item in row
                    Refresh();
                    // Refresh has rebuilt activeItems, so the loop must not go on over the new
                    // list.
                    break;
                }
            }
        }
    }

    private void HandleSubscriptionRemoved(SubscriptionRemovedEvent obj)
    {
        // Unity's overloaded bool is false once this component is destroyed, so an event arriving
        // late does nothing; the other handlers below use the same guard.
        if (this){
            Refresh();
        }
    }

    private void HandleSubscriptionAdded(SubscriptionAddedEvent obj)
    {
        if (this){
            Refresh();
        }
    }

    private void HandleBuffChanged(BuffsChangedEvent obj)
    {
        if (this){
            Refresh();
        }
    }


    private void HandleStatUpdate(StatUpdate stat)
    {
        if (this){
            // Only refresh if a shop item depends on the updated stat
            bool shouldRefresh = false;
            // Checks every configured template, not only the visible ones, because a stat change
            // can make a hidden item visible or unlock one.
            foreach (ShopItemTemplate si in GameConfigHandler.Instance.Data.ShopItems)
            {
                if (HasConditionsWithTrackingScopeAndStat(stat, si))
                {
                    shouldRefresh = true;
                    break;
                }
            }

            if (shouldRefresh)
            {
                Refresh();
            }
        } 
    }

    /// <summary>
    /// Returns true when any StatRequirement in the template's visible or unlocked requirements
    /// watches the same scope and stat as the update; other requirement types are ignored.
    /// </summary>
    private static bool HasConditionsWithTrackingScopeAndStat(StatUpdate stat, ShopItemTemplate si)
    {
        foreach (Requirement requirement in si.VisibleRequirement)
        {
            StatRequirement statRequirement = requirement as StatRequirement;
            if (statRequirement != null)
            {
                StatCondition condition = statRequirement.StatCondition;
                if (condition.Scope == stat.TrackingScope && condition.Stat == stat.StatType)
                {
                    return true;
                }
            }
        }

        foreach (Requirement requirement in si.UnlockedRequirement)
        {
            StatRequirement statRequirement = requirement as StatRequirement;
            if (statRequirement != null)
            {
                StatCondition condition = statRequirement.StatCondition;
                if (condition.Scope == stat.TrackingScope && condition.Stat == stat.StatType)
                {
                    return true;
                }
            }
        }

        return false;
    }



    /// <summary>
    /// Rebuilds the list of shop items.
    /// </summary>
    public void Refresh()
    {
        // The previous build is cleared first, so Refresh can be called any number of times
        // without duplicating items.
        content.gameObject.DestroyChildren();

        activeItems.Clear();

        App.Instance.Profile.Shop.PlayerHasSeenOffer();

        foreach (ShopItemTemplate item in GameConfigHandler.Instance.Data.ShopItems)
        {
            var si = item;
            // A template is listed only when the profile's shop reports it active and valid and
            // none of the three exclusion flags is set.
            if (App.Instance.Profile.Shop.IsShopItemActiveAndValid(item) && !si.IsDroneMenuItem && !si.IsPromotedIAP && !si.ExcludedFromShop)
            {
                tempActiveShopItems.Add(item);
            }
        }

        // Sort the shop items, by whether they are in the special offer category first
        tempActiveShopItems.Sort((a, b) =>
        {
            // bool.CompareTo ranks true above false, so negating it puts special offers first;
            // ties fall back to ascending Order, and List.Sort is not stable for equal Order
            // values.
            int i = -a.IsSpecialOffer.CompareTo(b.IsSpecialOffer);
            if (i == 0) i = a.Order.CompareTo(b.Order);
            return i;
        });

        foreach (ShopItemTemplate item in tempActiveShopItems)
        {
            RectTransform parent = content;
            if (item.NumPerRow > 1)
            {
                float x = 1f / item.NumPerRow;
                // The small tolerance absorbs float rounding; with NumPerRow 3, x is 0.333, so the
                // first item opens a row, the second brings it to 0.667, the third to about 1.0
                // (still within tolerance), and the fourth overflows to 1.333 and opens a new row.
                if (currentRow == null || ((currentRowOffset + x) - 1f) > 0.00024414062f)
                {
                    currentRow = App.Instance.RootUI.AddPrefabToLayer(rowPrefab, content);
                    currentRowOffset = x;
                }
                else
                {
                    currentRowOffset += x;
                }
                parent = currentRow;
            }
            else
            {
                // A full-width item closes any open row, so the next multi-per-row item starts a
                // fresh row below it.
                currentRow = null;
                currentRowOffset = 0;
            }

            // item.Prefab is a Resources path; the loaded prefab is instantiated under the chosen
            // parent, which is either content or the current row.
            ShopItem loadedPrefab = Resources.Load<ShopItem>(item.Prefab);
            ShopItem go = App.Instance.RootUI.AddPrefabToLayer(loadedPrefab, parent);
            activeItems.Add(go);

            // Each item receives its template, the profile's shop and the traffic source most
            // recently set by SetTrafficSource.
            go.Setup(item, App.Instance.Profile.Shop, trafficSource);
        }

        tempActiveShopItems.Clear();
        // Added after all items so the links sit at the end of the content.
        AddExternalLinks();
    }

    void AddExternalLinks() 
    {
        if (externalLinksPrefab != null)
        {
            App.Instance.RootUI.AddPrefabToLayer(externalLinksPrefab, content);
        }
    }

    public void SetInitialScrollToItem(ShopItemTemplate item)
    {
        initialScrollToItem = item;
    }

    /// <summary>
    /// Finds the first child ShopItem built from this exact template instance, compared by
    /// reference, and runs the per-item scroll within this coroutine; it does nothing if none
    /// matches.
    /// </summary>
    public IEnumerator ScrollToItem(ShopItemTemplate shopItemTemplate)
    {
        foreach (var item in content.GetComponentsInChildren<ShopItem>())
        {
            if (item && item.ShopItemTemplate == shopItemTemplate)
            {
                yield return ScrollToItem(item);
                break;
            }
        }
    }

    internal IEnumerator ScrollToItem(ShopItem shopItem)
    {
        var itemTransform = (RectTransform)shopItem.transform;

        // Waits one frame so the layout of newly built items is calculated before the offset is
        // measured.
        yield return null;

        // The list or its ScrollRect may have been destroyed during the wait; Unity's null check
        // catches this and ends the coroutine.
        if (!this || !scrollRect)
        {
            yield break;
        }

        float normalizedItemOffset = scrollRect.GetNormalizedVerticalScrollPositionFor(itemTransform, 0.5f);
        // Tweens the vertical scroll position to the item's offset over one second.
        var tweener = scrollRect.DOVerticalNormalizedPos(normalizedItemOffset, 1f);

        yield return tweener.WaitForCompletion();

        // Checked again because the list or the item may be destroyed while the tween is running.
        if (!this || !shopItem)
        {
            yield break;
        }

        // A short scale punch of 0.125 over 0.4 seconds draws attention to the item after it
        // scrolls into view.
        tweener = shopItem.transform.DOPunchScale(new Vector3(0.125f, 0.125f, 0.125f), 0.4f);
        yield return tweener.WaitForCompletion();
    }
}
