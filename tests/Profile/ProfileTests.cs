using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using pelvotro.eventbus;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.servertime;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Profile
{
    public class ProfileTests : IDisposable
    {
        static readonly DateTime Start = new DateTime(2026, 1, 5, 12, 0, 0, DateTimeKind.Utc);

        readonly EventBus appBus = new EventBus("Master");
        readonly List<string> heard = new List<string>();

        public ProfileTests()
        {
            Environment.SetEnvironmentVariable(Application.DataPathVariable, Path.Combine(Path.GetTempPath(), "pangolin-profile-tests"));
            File.Delete(PlayerProfileUtil.ProfilePath);
            ServerTime.Instance = new BasicServerTime();
            SetNow(Start);
        }

        public void Dispose()
        {
            typeof(App).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        static void SetNow(DateTime now)
        {
            ServerTime.Instance.SetCurrentTime(DateUtils.DateTimeToUnixMs(now));
        }

        PlayerProfileUtil LoadProfile()
        {
            var util = new PlayerProfileUtil(appBus);
            util.LoadFromDisk();
            return util;
        }

        [Fact]
        public void AProfileSavedToDiskAndLoadedBackHoldsWhatItHad()
        {
            var util = LoadProfile();
            var profile = util.Profile;
            profile.Resources.Add(ResourceType.SoftCurrency1, 120);
            profile.Stats.Add(StatType.GamesPlayed, 3);
            profile.AvailableVehicles.Add("bike");
            Assert.True(util.NeedsSaving);
            util.Save();

            var reloaded = new PlayerProfileUtil(new EventBus());
            reloaded.LoadFromDisk();

            Assert.Equal(profile.LocalClide, reloaded.Profile.LocalClide);
            Assert.Equal(profile.Resources.Get(ResourceType.SoftCurrency1), reloaded.Profile.Resources.Get(ResourceType.SoftCurrency1));
            Assert.Equal(3, reloaded.Profile.Stats.Get(StatType.GamesPlayed));
            Assert.Contains("bike", reloaded.Profile.AvailableVehicles);
            Assert.False(reloaded.NeedsSaving);
        }

        [Fact]
        public void SpendingMoreThanThePlayerHasIsRefusedAndLeavesTheBalance()
        {
            var resources = LoadProfile().Profile.Resources;
            resources.Set(ResourceType.PremiumCurrency, 10, RewardTerminal.Cheat);

            Assert.False(resources.Spend(new Resource { type = ResourceType.PremiumCurrency, amount = 11 }, RewardTerminal.ShopPurchase));
            Assert.Equal(10, resources.Get(ResourceType.PremiumCurrency));

            Assert.True(resources.Spend(ResourceType.PremiumCurrency, 10, RewardTerminal.ShopPurchase));
            Assert.Equal(0, resources.Get(ResourceType.PremiumCurrency));
        }

        [Fact]
        public void FuelKeysRechargeOneAKeyRechargeTimeUpToTheMaximum()
        {
            GameConfigHandler.Instance.Data.GlobalConfig.KeyRechargeSeconds = 60;
            var resources = LoadProfile().Profile.Resources;
            resources.SetMaxKeys(3);
            resources.Set(ResourceType.SoftCurrency2, 3, RewardTerminal.Cheat);

            Assert.True(resources.SpendKey());
            Assert.True(resources.SpendKey());
            Assert.InRange((resources.CalculateTimeKeysRecharged() - Start).TotalSeconds, 119, 121);

            SetNow(Start.AddSeconds(59));
            resources.CheckForKeyRefresh();
            Assert.Equal(1, resources.Get(ResourceType.SoftCurrency2));

            SetNow(Start.AddSeconds(61));
            resources.CheckForKeyRefresh();
            Assert.Equal(2, resources.Get(ResourceType.SoftCurrency2));

            SetNow(Start.AddHours(1));
            resources.CheckForKeyRefresh();
            Assert.Equal(3, resources.Get(ResourceType.SoftCurrency2));
        }

        [Fact]
        public void RewardsLandInTheirSubModelsAndFireTheirEvents()
        {
            var util = LoadProfile();
            var app = new GameObject("App").AddComponent<App>();
            app.ProfileUtil = util;
            typeof(App).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, app);
            var profile = util.Profile;
            profile.EventBus.AddListener<StatUpdate>(e => heard.Add("stat " + e.StatType + " " + e.TrackingScope));
            profile.EventBus.AddListener<BuffsChangedEvent>(e => heard.Add("buffs"));
            var buff = new PlayerBuffTemplate { Id = "xp-boost", DurationSeconds = 600 };

            profile.Rewards.ApplyReward(new StatReward { stat = StatType.BossesKilled, amount = 2, awardType = StatAwardType.Add }, "test", RewardTerminal.Cheat, false);
            profile.Rewards.ApplyReward(new PlayerBuffReward { PlayerBuff = buff }, "test", RewardTerminal.Cheat, false);

            Assert.Equal(2, profile.Stats.Get(StatType.BossesKilled));
            Assert.Contains(buff, profile.Buffs.GetActiveBuffs());
            Assert.Contains("stat BossesKilled Global", heard);
            Assert.Contains("buffs", heard);
        }

        [Fact]
        public void ScopedStatsCountOnlyWhileTheirScopeIsOn()
        {
            var stats = LoadProfile().Profile.Stats;
            stats.Add(StatType.RivalsKilled, 5);
            stats.AddScope(StatScopeType.Race);
            stats.Add(StatType.RivalsKilled, 2);
            stats.Set(StatType.HighScore, 300, current => 300 > current);
            stats.Set(StatType.HighScore, 100, current => 100 > current);

            Assert.Equal(7, stats.Get(StatType.RivalsKilled));
            Assert.Equal(2, stats.Get(StatType.RivalsKilled, StatScopeType.Race));
            Assert.Equal(300, stats.Get(StatType.HighScore));

            stats.RemoveScope(StatScopeType.Race);
            Assert.Equal(0, stats.Get(StatType.RivalsKilled, StatScopeType.Race));
            Assert.Equal(7, stats.Get(StatType.RivalsKilled));
        }

        [Fact]
        public void RaceLimitedBuffsCountDownPerRaceAndEndOfRaceBuffsGoOnceRunOut()
        {
            var buffs = LoadProfile().Profile.Buffs;
            var boost = new Tag { id = "boost" };
            var twoRaces = new PlayerBuffTemplate { Id = "two-races", RaceAmountLimit = 2, Tag_id = boost.id };
            var cashBonus = new PlayerBuffTemplate { Id = "cash", DurationSeconds = 60, EndOfRaceSoftCurrency1BonusPercent = 50 };
            buffs.AddBuff(twoRaces);
            buffs.AddBuff(cashBonus);
            var raceTakings = new ResourcesCollection();
            raceTakings.Add(ResourceType.SoftCurrency1, 200);

            SetNow(Start.AddSeconds(90));
            Assert.Equal(100, buffs.GetBonusResources(raceTakings).Get(ResourceType.SoftCurrency1));
            buffs.PruneRaceRewardsBuffs();
            buffs.PruneRaceAmountLimitedBuffs();

            Assert.Equal(new[] { twoRaces }, buffs.GetActiveBuffs());
            Assert.Equal(1, buffs.GetRemainingRaceAmount(boost));
            Assert.Equal(0, buffs.GetBonusResources(raceTakings).Get(ResourceType.SoftCurrency1));

            buffs.PruneRaceAmountLimitedBuffs();
            Assert.Empty(buffs.GetActiveBuffs());
        }
    }
}
