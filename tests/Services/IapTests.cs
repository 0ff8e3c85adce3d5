using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using Pangolin.Tests.Support;
using Xunit;

namespace Pangolin.Tests.Services
{
    // A purchase on the billing stand-in, which answers unpaid, from the main menu of the booted game (logged in on the
    // game-server stand-in; App.Start set billing up for the baked config's SKU).
    public class IapTests
    {
        [Fact]
        public void APurchaseAnsweredUnpaidLeavesTheProfileAndSaysSo()
        {
            using (var game = new BootedGame("iap"))
            {
                var profile = game.App.Profile;
                var chest = GameConfigHandler.Instance.Data.InAppPurchaseChestDatabase[0];
                var consumed = new List<PurchaseConsumedEvent>();
                profile.EventBus.AddListener<PurchaseConsumedEvent>(consumed.Add);
                // The balance before the purchase, for comparison.
                int premium = profile.Resources.Get(ResourceType.PremiumCurrency);

                PangolinIAP.StartPurchase(chest, "shop");

                // The failure dialog can take up to 500 steps to appear.
                Assert.True(game.Step(() => UnityEngine.Object.FindObjectOfType<BasicDialog>() != null, 500));
                // The trailing space keeps the match from accepting a longer code that starts with
                // 6.
                Assert.Contains(game.Log, l => l.Contains("Got OnPurchaseFailedEvent errorCode= 6 "));
                // The purchase's loading screen is released after the failure.
                Assert.True(game.Step(() => game.App.RootUI.Transitions.FadedOut, 60)); // the purchase's loading screen let go
                Assert.Empty(consumed);
                Assert.Equal(premium, profile.Resources.Get(ResourceType.PremiumCurrency));
                // A failed purchase adds to neither the purchase count nor the spend.
                Assert.Equal(0, profile.Stats.Get(StatType.IAPCount));
                Assert.Equal(0, profile.Stats.Get(StatType.IAPSpend));
            }
        }
    }
}
