/*
 * Dialog that lists upsell shop items and closes itself once a purchase is consumed. Setup clears
 * the container and then loads each template's prefab from Resources. An item goes straight into
 * the container, or into a shared row prefab when its template asks for more than one item per
 * row.
 */
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using UnityEngine;

namespace UI
{
    public class BoostUpsellDialog : BaseDialog
    {
        [SerializeField]
        private RectTransform shopItemsContainer;
        [SerializeField]
        private RectTransform rowPrefab;

        private RectTransform currentRow;
        private float currentRowOffset;

        private readonly List<ShopItem> activeItems = new List<ShopItem>();
		
		protected override void Start()
		{
			base.Start();
			App.Instance.Bus.AddListener<PurchaseConsumedEvent>(HandlePurchaseConsumed, gameObject);
		}
		
		private void HandlePurchaseConsumed(PurchaseConsumedEvent consume)
		{
			Close();
		}

        public void Setup(ShopItemTemplate[] shopItems, string trafficSource)
        {
            shopItemsContainer.gameObject.DestroyChildren();
            activeItems.Clear();

            foreach(var currItem in shopItems)
            {
                var currRow = shopItemsContainer;

                if(currItem.NumPerRow > 1)
                {
                    var rowWidth = 1f / currItem.NumPerRow;

                    // Rows fill by fraction. With NumPerRow 3, each item adds 0.333, so the
                    // offsets run 0.333, 0.667 and then about 1.0, which stays within the small
                    // tolerance above 1. A fourth item would reach 1.333 and opens a new row.
                    if(currentRow == null || currentRowOffset + rowWidth - 1 > 0.00024414062f)
                    {
                        currentRow = App.Instance.RootUI.AddPrefabToLayer(rowPrefab, shopItemsContainer);
                        currentRowOffset = rowWidth;
                    }
                    else
                    {
                        currentRowOffset += rowWidth;
                    }

                    currRow = currentRow;
                }
                else
                {
                    // A full-width item ends the current row, so the next multi-per-row item
                    // starts a fresh one.
                    currentRow = null;
                    currentRowOffset = 0;
                }

                var rawShopItemPrefab = Resources.Load<ShopItem>(currItem.Prefab);
                var newShopItem = App.Instance.RootUI.AddPrefabToLayer(rawShopItemPrefab, currRow);
                activeItems.Add(newShopItem);
                newShopItem.Setup(currItem, App.Instance.Profile.Shop, trafficSource);
            }
        }
    }
}
