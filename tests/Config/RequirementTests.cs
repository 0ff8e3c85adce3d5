/*
 * Checks Requirements.IsValid for each requirement type against a freshly booted player's profile.
 * The check helper asserts that one instance passes and another fails. The profile first gets
 * three games played and logins three days ago and now, so the stat, day-count and or-list cases
 * have known inputs. The purchase requirements are then checked both before and after a purchase
 * is recorded.
 */
using System;
using Logic.Requirements;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using pelvotro.servertime;
using Pangolin.Tests.Support;
using Xunit;

namespace Pangolin.Tests.Config
{
    // Each kind of requirement, once met and once not, for a new player's profile as App boots it.
    public class RequirementTests
    {
        /// <summary>
        /// The item every requirement is checked for; the purchase requirements match on its Id.
        /// </summary>
        readonly ShopItemTemplate shopItem = new ShopItemTemplate { Id = "fuel-pack" };

        /// <summary>
        /// Builds a GamesPlayed &gt;= amount test. With the 3 games added below, 3 passes and 4
        /// fails.
        /// </summary>
        static StatRequirement GamesPlayedAtLeast(long amount)
        {
            return new StatRequirement { StatCondition = new StatCondition { Stat = StatType.GamesPlayed, Test = EqualityType.GreaterThanOrEqual, Amount = amount } };
        }

        [Fact]
        public void EachKindOfRequirementPassesWhenMetAndFailsWhenNot()
        {
            using (var game = new BootedGame("requirement"))
            {
                var profile = game.App.Profile;
                Action<Requirement, Requirement> check = (met, notMet) =>
                {
                    Assert.True(Requirements.IsValid(met, profile, shopItem), met.GetType().Name + " met");
                    Assert.False(Requirements.IsValid(notMet, profile, shopItem), notMet.GetType().Name + " not met");
                };
                long now = ServerTime.Instance.GetCurrentTimeLongMs();
                profile.Stats.Add(StatType.GamesPlayed, 3);
                // With logins three days ago and now, the test expects a minimum of 2 days to pass
                // and a window capped at 2.5 days to fail.
                profile.Stats.RegisterLoginTime(DateTime.Now.AddDays(-3));
                profile.Stats.RegisterLoginTime(DateTime.Now);
                var flag = new FeatureFlag { id = "feature-test", enabled = true };
                var body = new VehicleBodyConfig { id = 7 };

                check(GamesPlayedAtLeast(3), GamesPlayedAtLeast(4));
                // A window of now ±60 s contains now; one that ended 60 s ago does not.
                check(new DateTimeRequirement { StartDateMsecs = now - 60000, EndDateMsecs = now + 60000 },
                    new DateTimeRequirement { StartDateMsecs = now - 120000, EndDateMsecs = now - 60000 });
                // An or-list passes when any member passes (4 fails, 3 passes); with only the
                // failing member it fails.
                check(new OrListRequirement { Requirements = new Requirement[] { GamesPlayedAtLeast(4), GamesPlayedAtLeast(3) } },
                    new OrListRequirement { Requirements = new Requirement[] { GamesPlayedAtLeast(4) } });
                check(new RegionRequirement { Region = PreciseLocale.GetRegion() }, new RegionRequirement { Region = "no-region" });
                check(new LanguageRequirement { Language = Lang.CurrentLanguage }, new LanguageRequirement { Language = "no-language" });
                check(new DaysSinceLoginRequirement { MinDays = 2f }, new DaysSinceLoginRequirement { MinDays = 2f, MaxDays = 2.5f });
                // Excluding an unknown environment passes; excluding the running one fails.
                check(new EnvironmentRequirement { excludeEnvironments = new[] { "no-environment" } },
                    new EnvironmentRequirement { excludeEnvironments = new[] { EnvironmentPrefs.environment } });
                check(new FeatureFlagRequirement { featureFlag = flag }, new FeatureFlagRequirement { featureFlag = flag, requireFeatureOff = true });
                // requireNotHave passes because the new profile is expected not to own body 7.
                // Without that flag, the same body fails.
                check(new VehicleBodyRequirement { body = body, requireNotHave = true }, new VehicleBodyRequirement { body = body });

                // MaxPurchases 1 passes while nothing is recorded and fails once the item has been
                // bought once.
                var purchaseLimit = new PurchaseLimitRequirement { MaxPurchases = 1, ItemType = PurchaseRecordType.ShopItemId };
                var sincePurchase = new DaysSincePurchaseRequirement { MaxDays = 1f };
                Assert.True(Requirements.IsValid(purchaseLimit, profile, shopItem));
                // With no purchase yet, the one-day since-purchase limit fails. It passes after
                // the purchase is recorded and the purchase-day stat is set.
                Assert.False(Requirements.IsValid(sincePurchase, profile, shopItem));
                profile.PurchaseRecords.RecordPurchase(shopItem.Id, PurchaseRecordType.ShopItemId);
                profile.Stats.AddToPurchaseDayStat(99);
                Assert.False(Requirements.IsValid(purchaseLimit, profile, shopItem));
                Assert.True(Requirements.IsValid(sincePurchase, profile, shopItem));
            }
        }
    }
}
