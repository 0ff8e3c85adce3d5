/*
 * Debug menu whose production hook reads server time, the IAP SKU prices and the shop items but
 * registers no console entries. Its test hook is empty.
 */
using System;
using System.Linq;
using UnityEngine;

namespace pelvotro.pangolin.DebugConsoleMenus
{
    class MenuTestIap : IDebugMenu
    {
        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
        {
            // The day number is counted in whole days since the Unix epoch and taken from server
            // time rather than the device clock.
            var curDay = DateUtils.DateTimeToUnixDays(ServerTime.Instance.GetCurrentTime());
            var distinctPrices = GameConfigHandler.Instance.Data.InAppPurchaseSkuDatabase.Select(s => s.nominalUsdCentsValue).Distinct().ToArray();
            // Prices are de-duplicated and then sorted in ascending order.
            Array.Sort(distinctPrices);
            // i runs from 15 down to 0, covering the 16 days that end today, oldest first.
            for (var i = 15; i >= 0; i--)
            {
                var day = curDay - i;
                // Formats the date as a two-digit year, short month name, day and short weekday
                // name.
                var dateAsString = DateUtils.UnixMsToDateTime(DateUtils.DaysToMillis(day)).ToString("yy-MMM-dd ddd");
                for (int j = 0; j < distinctPrices.Length; j++)
                {
                    var pricePoint = distinctPrices[j];
                }
            }

            foreach (var shopItem in GameConfigHandler.Instance.Data.ShopItems)
            {
                // Only shop items that have an IAP chest list and a positive Duration are
                // inspected.
                if (shopItem.IapChest != null && shopItem.Duration > 0)
                {
                    foreach (var iapChest in shopItem.IapChest)
                    {
                        var iapChestSku = iapChest.sku_id;
                        var iapChestChest = iapChest.chest_id;
                        if (iapChest.chest != null && iapChest.sku != null)
                        {

                        }
                    }
                }
                var shopItemCaptured = shopItem;
            }

            foreach (var shopItem in GameConfigHandler.Instance.Data.ShopItems)
            {
            }
        }

        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
        }
    }
}
