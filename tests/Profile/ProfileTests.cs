/*
 * Exercises the profile of a freshly booted player through its sub-models: what survives a save
 * and a reload, spending limits, key recharge over time, rewards landing in stats and buffs with
 * their events, scoped stats, and buff pruning at a race's end. Each test boots its own game and
 * disposes it at the end. The time-dependent tests fix the server clock with SetNow before each
 * step, so key and buff timing follow the seconds the test picks and not the wall clock.
 */
using System;
using System.Collections.Generic;
using pelvotro.eventbus;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.servertime;
using Pangolin.Tests.Support;
using Xunit;

namespace Pangolin.Tests.Profile
{
    // The profile of a new player, as App boots it (loaded from the device, logged in and synced on the server stand-in).
    public class ProfileTests
    {
        /// <summary>
        /// Fixed instant that the time-dependent tests offset from. It is in UTC, so converting it
        /// to Unix milliseconds involves no local-zone shift.
        /// </summary>
        static readonly DateTime Start = new DateTime(2026, 1, 5, 12, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Sets the server clock in Unix milliseconds. The tests move it before reading key and
        /// buff timing.
        /// </summary>
        static void SetNow(DateTime now)
        {
            ServerTime.Instance.SetCurrentTime(DateUtils.DateTimeToUnixMs(now));
        }

        [Fact]
        public void AProfileSavedToDiskAndLoadedBackHoldsWhatItHad()
        {
            using (var game = new BootedGame("profile"))
            {
                var util = game.App.ProfileUtil;
                var profile = util.Profile;
                profile.Resources.Add(ResourceType.SoftCurrency1, 120);
                profile.Stats.Add(StatType.GamesPlayed, 3);
                profile.AvailableVehicles.Add("bike");
                util.SaveAndSend(); // as App does at a race's end

                // As App loads it at its next start.
                var reloaded = new PlayerProfileUtil(new EventBus());
                // A separate util on its own bus holds only what the save wrote, so the assertions
                // below check the disk copy and not the live object.
                reloaded.LoadFromDisk();

                Assert.Equal("Racer", reloaded.Profile.Name);
                Assert.Equal(profile.ServerClide, reloaded.Profile.ServerClide);
                Assert.Equal(profile.LocalClide, reloaded.Profile.LocalClide);
                Assert.Equal(profile.Resources.Get(ResourceType.SoftCurrency1), reloaded.Profile.Resources.Get(ResourceType.SoftCurrency1));
                Assert.Equal(3, reloaded.Profile.Stats.Get(StatType.GamesPlayed));
                Assert.Contains("bike", reloaded.Profile.AvailableVehicles);
                Assert.False(reloaded.NeedsSaving);
            }
        }

        [Fact]
        public void SpendingMoreThanThePlayerHasIsRefusedAndLeavesTheBalance()
        {
            using (var game = new BootedGame("profile"))
            {
                var resources = game.App.Profile.Resources;
                // The Cheat terminal sets the balance directly, so the test starts from exactly 10
                // whatever a new player is given.
                resources.Set(ResourceType.PremiumCurrency, 10, RewardTerminal.Cheat);

                // Asking for 11 against 10 must fail, and the next line confirms that nothing was
                // taken.
                Assert.False(resources.Spend(new Resource { type = ResourceType.PremiumCurrency, amount = 11 }, RewardTerminal.ShopPurchase));
                Assert.Equal(10, resources.Get(ResourceType.PremiumCurrency));

                // Spending exactly the whole balance is allowed and leaves 0, so the limit is an
                // amount no greater than the balance.
                Assert.True(resources.Spend(ResourceType.PremiumCurrency, 10, RewardTerminal.ShopPurchase));
                Assert.Equal(0, resources.Get(ResourceType.PremiumCurrency));
            }
        }

        [Fact]
        public void FuelKeysRechargeOneAKeyRechargeTimeUpToTheMaximum()
        {
            using (var game = new BootedGame("profile"))
            {
                var resources = game.App.Profile.Resources;
                int recharge = GameConfigHandler.Instance.Data.GlobalConfig.KeyRechargeSeconds;
                int max = resources.MaxKeys;
                Assert.Equal(max, resources.Get(ResourceType.SoftCurrency2)); // a new player starts full

                SetNow(Start);
                // Two keys are spent at Start. The next assertion expects a full recharge about
                // two recharge periods later, with a one-second margin either way.
                Assert.True(resources.SpendKey());
                Assert.True(resources.SpendKey());
                Assert.InRange((resources.CalculateTimeKeysRecharged() - Start).TotalSeconds, 2 * recharge - 1, 2 * recharge + 1);

                // One second short of a period, no key has returned, so the count stays at max -
                // 2.
                SetNow(Start.AddSeconds(recharge - 1));
                resources.CheckForKeyRefresh();
                Assert.Equal(max - 2, resources.Get(ResourceType.SoftCurrency2));

                // Just past one period, a single key comes back, giving max - 1.
                SetNow(Start.AddSeconds(recharge + 1));
                resources.CheckForKeyRefresh();
                Assert.Equal(max - 1, resources.Get(ResourceType.SoftCurrency2));

                // Ten periods would earn more keys than the one still missing, yet the count stops
                // at max.
                SetNow(Start.AddSeconds(10 * recharge));
                resources.CheckForKeyRefresh();
                Assert.Equal(max, resources.Get(ResourceType.SoftCurrency2));
            }
        }

        [Fact]
        public void RewardsLandInTheirSubModelsAndFireTheirEvents()
        {
            using (var game = new BootedGame("profile"))
            {
                var heard = new List<string>();
                var profile = game.App.Profile;
                // Records each update as "stat <type> <scope>", so the assertion below checks both
                // the stat and the Global scope that an unscoped reward reports.
                profile.EventBus.AddListener<StatUpdate>(e => heard.Add("stat " + e.StatType + " " + e.TrackingScope));
                profile.EventBus.AddListener<BuffsChangedEvent>(e => heard.Add("buffs"));
                var buff = GameConfigHandler.Instance.Data.PlayerBuffTemplate[0];

                profile.Rewards.ApplyReward(new StatReward { stat = StatType.BossesKilled, amount = 2, awardType = StatAwardType.Add }, "test", RewardTerminal.Cheat, false);
                profile.Rewards.ApplyReward(new PlayerBuffReward { PlayerBuff = buff }, "test", RewardTerminal.Cheat, false);

                Assert.Equal(2, profile.Stats.Get(StatType.BossesKilled));
                Assert.Contains(buff, profile.Buffs.GetActiveBuffs());
                Assert.Contains("stat BossesKilled Global", heard);
                Assert.Contains("buffs", heard);
            }
        }

        [Fact]
        public void ScopedStatsCountOnlyWhileTheirScopeIsOn()
        {
            using (var game = new BootedGame("profile"))
            {
                var stats = game.App.Profile.Stats;
                // These 5 are counted before any scope is on, so they reach only the global total.
                stats.Add(StatType.RivalsKilled, 5);
                stats.AddScope(StatScopeType.Race);
                // With the Race scope on, these 2 go to both totals: global 5 + 2 = 7, and race 2.
                stats.Add(StatType.RivalsKilled, 2);
                // The predicate gets the current value, and the write happens only when it returns
                // true. Here 300 > 0 sets 300, then 100 > 300 is false, so the high score stays
                // 300.
                stats.Set(StatType.HighScore, 300, current => 300 > current);
                stats.Set(StatType.HighScore, 100, current => 100 > current);

                Assert.Equal(7, stats.Get(StatType.RivalsKilled));
                Assert.Equal(2, stats.Get(StatType.RivalsKilled, StatScopeType.Race));
                Assert.Equal(300, stats.Get(StatType.HighScore));

                // Removing the scope drops its counts, which then read as 0, but keeps the global
                // 7.
                stats.RemoveScope(StatScopeType.Race);
                Assert.Equal(0, stats.Get(StatType.RivalsKilled, StatScopeType.Race));
                Assert.Equal(7, stats.Get(StatType.RivalsKilled));
            }
        }

        [Fact]
        public void RaceLimitedBuffsCountDownPerRaceAndEndOfRaceBuffsGoOnceRunOut()
        {
            using (var game = new BootedGame("profile"))
            {
                var buffs = game.App.Profile.Buffs;
                var boost = new Tag { id = "boost" };
                // This buff is limited to two races and tagged, so its remaining race count can be
                // read by tag.
                var twoRaces = new PlayerBuffTemplate { Id = "two-races", RaceAmountLimit = 2, Tag_id = boost.id };
                // This buff lasts 60 seconds and adds 50% to the race's SoftCurrency1 at the
                // race's end.
                var cashBonus = new PlayerBuffTemplate { Id = "cash", DurationSeconds = 60, EndOfRaceSoftCurrency1BonusPercent = 50 };
                SetNow(Start);
                buffs.AddBuff(twoRaces);
                buffs.AddBuff(cashBonus);
                var raceTakings = new ResourcesCollection();
                raceTakings.Add(ResourceType.SoftCurrency1, 200);

                // At 90 seconds the cash buff's 60 seconds are over, yet it still pays 50% of 200
                // = 100 until it is pruned.
                SetNow(Start.AddSeconds(90));
                Assert.Equal(100, buffs.GetBonusResources(raceTakings).Get(ResourceType.SoftCurrency1));
                // These run in the same order as at a race's end. The expired end-of-race buff
                // goes first, then each race-limited buff loses one race, which leaves two-races
                // at 1.
                buffs.PruneRaceRewardsBuffs();
                buffs.PruneRaceAmountLimitedBuffs();

                Assert.Equal(new[] { twoRaces }, buffs.GetActiveBuffs());
                Assert.Equal(1, buffs.GetRemainingRaceAmount(boost));
                Assert.Equal(0, buffs.GetBonusResources(raceTakings).Get(ResourceType.SoftCurrency1));

                // The second race uses up the last count, so two-races is removed and no buff
                // stays active.
                buffs.PruneRaceAmountLimitedBuffs();
                Assert.Empty(buffs.GetActiveBuffs());
            }
        }
    }
}
