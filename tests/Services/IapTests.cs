using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using Pangolin.Server;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Services
{
    // A purchase on the billing stand-in, which answers unpaid, with the client logged in to the game-server stand-in.
    public class IapTests : IDisposable
    {
        readonly GameServer server = GameServer.Start(0);
        readonly List<string> log = new List<string>();

        public IapTests()
        {
            Environment.SetEnvironmentVariable(SAComms.GameServerVariable, "127.0.0.1:" + server.Port);
            Application.logMessageReceived += Heard;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= Heard;
            Environment.SetEnvironmentVariable(SAComms.GameServerVariable, null);
            EngineLoop.Reset();
            server.Dispose();
        }

        void Heard(string condition, string stackTrace, LogType type) { log.Add(condition); }

        static bool RunUntil(Func<bool> condition, double seconds = 10)
        {
            var clock = Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < seconds)
            {
                EngineLoop.Step();
                Thread.Sleep(2);
            }
            return condition();
        }

        [Fact]
        public void APurchaseAnsweredUnpaidLeavesTheProfileAndSaysSo()
        {
            var app = GameSetup.App("iap");
            var profile = app.Profile;
            Analytics.ApplicationAnalytics = new PangolinApplicationAnalytics();
            PangolinAnalytics.Init();
            GameSetup.Set(app, "RootUI", new GameObject("RootUI", typeof(RectTransform)).AddComponent<RootUI>());
            app.SequenceRunner.Activate(app.CoroutineRunner);
            var network = new NetworkManager();
            GameSetup.Set(app, "Network", network);
            network.Init(app.CoroutineRunner, app.Bus, LoginStartMode.Online);
            Assert.True(RunUntil(() => network.State == NetworkManager.NetworkState.Connected && !string.IsNullOrEmpty(profile.ServerClide)));

            var sku = new InAppPurchaseSkuTemplate { id = "gems-small", googlePlaySku = "gems_small", nominalUsdCentsValue = 99 };
            var chest = new InAppPurchaseChestTemplate { id = "gems-small-chest", chest_id = "gems" };
            chest.sku = sku;
            var data = GameConfigHandler.Instance.Data;
            data.InAppPurchaseSkuDatabase = new[] { sku };
            data.InAppPurchaseChestDatabase = new[] { chest };
            var consumed = new List<PurchaseConsumedEvent>();
            profile.EventBus.AddListener<PurchaseConsumedEvent>(consumed.Add);
            int premium = profile.Resources.Get(ResourceType.PremiumCurrency);
            PangolinIAP.Initialise();
            EngineLoop.RunFrames(2);

            PangolinIAP.StartPurchase(chest, "shop");

            Assert.True(RunUntil(() => UnityEngine.Object.FindObjectOfType<BasicDialog>() != null));
            Assert.Contains(log, l => l.Contains("Got OnPurchaseFailedEvent errorCode=") && l.Contains("6"));
            Assert.Empty(consumed);
            Assert.Equal(premium, profile.Resources.Get(ResourceType.PremiumCurrency));
            Assert.Equal(0, profile.Stats.Get(StatType.IAPCount));
            Assert.Equal(0, profile.Stats.Get(StatType.IAPSpend));
        }
    }
}
