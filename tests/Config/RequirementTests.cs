using System;
using System.IO;
using Logic.Requirements;
using pelvotro.eventbus;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.servertime;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Config
{
    // Each kind of requirement, once met and once not, for a new player's profile.
    public class RequirementTests
    {
        readonly PlayerProfile profile;
        readonly ShopItemTemplate shopItem = new ShopItemTemplate { Id = "fuel-pack" };

        public RequirementTests()
        {
            string dataPath = Path.Combine(Path.GetTempPath(), "pangolin-requirement-tests");
            Environment.SetEnvironmentVariable(Application.DataPathVariable, dataPath);
            Directory.CreateDirectory(dataPath);
            File.Delete(PlayerProfileUtil.ProfilePath);
            ServerTime.Instance = new BasicServerTime();
            ServerTime.Instance.SetCurrentTime(DateUtils.DateTimeToUnixMs(DateTime.UtcNow));
            var util = new PlayerProfileUtil(new EventBus());
            util.LoadFromDisk();
            profile = util.Profile;
        }

        void Check(Requirement met, Requirement notMet)
        {
            Assert.True(Requirements.IsValid(met, profile, shopItem), met.GetType().Name + " met");
            Assert.False(Requirements.IsValid(notMet, profile, shopItem), notMet.GetType().Name + " not met");
        }

        static StatRequirement GamesPlayedAtLeast(long amount)
        {
            return new StatRequirement { StatCondition = new StatCondition { Stat = StatType.GamesPlayed, Test = EqualityType.GreaterThanOrEqual, Amount = amount } };
        }

        [Fact]
        public void EachKindOfRequirementPassesWhenMetAndFailsWhenNot()
        {
            long now = ServerTime.Instance.GetCurrentTimeLongMs();
            profile.Stats.Add(StatType.GamesPlayed, 3);
            profile.Stats.RegisterLoginTime(DateTime.Now.AddDays(-3));
            profile.Stats.RegisterLoginTime(DateTime.Now);
            var flag = new FeatureFlag { id = "feature-test", enabled = true };
            var body = new VehicleBodyConfig { id = 7 };

            Check(GamesPlayedAtLeast(3), GamesPlayedAtLeast(4));
            Check(new DateTimeRequirement { StartDateMsecs = now - 60000, EndDateMsecs = now + 60000 },
                new DateTimeRequirement { StartDateMsecs = now - 120000, EndDateMsecs = now - 60000 });
            Check(new OrListRequirement { Requirements = new Requirement[] { GamesPlayedAtLeast(4), GamesPlayedAtLeast(3) } },
                new OrListRequirement { Requirements = new Requirement[] { GamesPlayedAtLeast(4) } });
            Check(new RegionRequirement { Region = PreciseLocale.GetRegion() }, new RegionRequirement { Region = "no-region" });
            Check(new LanguageRequirement { Language = Lang.CurrentLanguage }, new LanguageRequirement { Language = "no-language" });
            Check(new DaysSinceLoginRequirement { MinDays = 2f }, new DaysSinceLoginRequirement { MinDays = 2f, MaxDays = 2.5f });
            Check(new EnvironmentRequirement { excludeEnvironments = new[] { "no-environment" } },
                new EnvironmentRequirement { excludeEnvironments = new[] { EnvironmentPrefs.environment } });
            Check(new FeatureFlagRequirement { featureFlag = flag }, new FeatureFlagRequirement { featureFlag = flag, requireFeatureOff = true });
            Check(new VehicleBodyRequirement { body = body, requireNotHave = true }, new VehicleBodyRequirement { body = body });

            var purchaseLimit = new PurchaseLimitRequirement { MaxPurchases = 1, ItemType = PurchaseRecordType.ShopItemId };
            var sincePurchase = new DaysSincePurchaseRequirement { MaxDays = 1f };
            Assert.True(Requirements.IsValid(purchaseLimit, profile, shopItem));
            Assert.False(Requirements.IsValid(sincePurchase, profile, shopItem));
            profile.PurchaseRecords.RecordPurchase(shopItem.Id, PurchaseRecordType.ShopItemId);
            profile.Stats.AddToPurchaseDayStat(99);
            Assert.False(Requirements.IsValid(purchaseLimit, profile, shopItem));
            Assert.True(Requirements.IsValid(sincePurchase, profile, shopItem));
        }
    }
}
