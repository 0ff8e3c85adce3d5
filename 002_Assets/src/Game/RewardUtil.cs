/*
 * Converts reward and resource amounts into level-scaled values and sorts rewards into broad
 * types. Currency rewards and plain resources are multiplied by a per-currency factor from a
 * player level template. The "AtCurrentLevel" variants read the level from the running app's
 * profile and fall back to the unscaled amount when there is none. Shop items resolve to a chest
 * either directly or through the profile's in-app purchase chest lookup, and a chest's single
 * currency reward can be summed into one display amount.
 */
using System.Linq;
using pelvotro.pangolin.config;
using UnityEngine;

public static class RewardUtil {
    public enum RewardType
    {
        Unknown,
        PlayerBuff,
        Currency,
        Drone,
        Skin,
        Subscription,
        Stat,
        VaultUnlock,
        VehicleBody
    }

    /// <summary>
    /// Returns the unscaled amount when there is no app instance or profile, so it can be called
    /// before a profile is loaded.
    /// </summary>
    public static int GetModifiedRewardAmountAtCurrentLevel(this CurrencyReward reward) {
        int amount = reward.Currency.amount;
        if (App.Instance != null && App.Instance.Profile != null) {
            amount = GetModifiedRewardAmount(reward, App.Instance.Profile.Resources.LevelConfig);
        }
        return amount;
    }

    public static int GetModifiedRewardAmount(this CurrencyReward reward, int playerLevel) {
        PlayerLevelTemplate playerLevelTemplate = GameConfigHandler.Instance.GetPlayerLevel(playerLevel);
        return GetModifiedRewardAmount(reward, playerLevelTemplate);
    }

    /// <summary>
    /// Scales only SoftCurrency1, PremiumCurrency, Xp and EventCurrency1, and only when the reward
    /// opts in with ScalesWithPlayerLevel; any other type keeps its raw amount. Example: 100 soft
    /// currency with a scale of 1.25 gives RoundToInt(125.0) = 125.
    /// </summary>
    public static int GetModifiedRewardAmount(this CurrencyReward reward, PlayerLevelTemplate levelTemplate) {
        int modAmount = reward.Currency.amount;
        if (reward.ScalesWithPlayerLevel) {
            switch (reward.Currency.type) {
                case ResourceType.SoftCurrency1:
                    modAmount = Mathf.RoundToInt(modAmount * levelTemplate.RewardScaleSoftCurrency1);
                    break;
                case ResourceType.PremiumCurrency:
                    modAmount = Mathf.RoundToInt(modAmount * levelTemplate.RewardScalePremium);
                    break;
                case ResourceType.Xp:
                    modAmount = Mathf.RoundToInt(modAmount * levelTemplate.RewardScaleXp);
                    break;
                case ResourceType.EventCurrency1:
                    modAmount = Mathf.RoundToInt(modAmount * levelTemplate.RewardScaleEventCurrency1);
                    break;
            }
        }
        return modAmount;
    }

    /// <summary>
    /// Passes a null profile when the app has none, which makes the overload below return the raw
    /// amount.
    /// </summary>
    public static int GetModifiedCurrencyAmountAtCurrentLevel(this Resource resource) {
        PlayerProfile profile = App.HasProfile ? App.Instance.Profile : null;
        return GetModifiedCurrencyAmountAtCurrentLevel(resource, profile);
    }
    
    public static int GetModifiedCurrencyAmountAtCurrentLevel(this Resource resource, PlayerProfile profile) {
        if(resource == null) {
            return 0;
        }
        return profile != null ? GetModifiedCurrencyAmount(resource, profile.Resources.Level) : resource.amount;
    }
    /// <summary>
    /// Unlike the CurrencyReward version, this scales whenever the type matches, with no opt-in
    /// flag. A null resource yields 0 before the level template is fetched.
    /// </summary>
    public static int GetModifiedCurrencyAmount(this Resource resource, int playerLevel) {
        if (resource == null) {
            return 0;
        }
        int modAmount = resource.amount;
        PlayerLevelTemplate levelTemplate = GameConfigHandler.Instance.GetPlayerLevel(playerLevel);
        switch (resource.type) {
            case ResourceType.SoftCurrency1:
                modAmount = Mathf.RoundToInt(modAmount * levelTemplate.RewardScaleSoftCurrency1);
                break;
            case ResourceType.PremiumCurrency:
                modAmount = Mathf.RoundToInt(modAmount * levelTemplate.RewardScalePremium);
                break;
            case ResourceType.Xp:
                modAmount = Mathf.RoundToInt(modAmount * levelTemplate.RewardScaleXp);
                break;
            case ResourceType.EventCurrency1:
                modAmount = Mathf.RoundToInt(modAmount * levelTemplate.RewardScaleEventCurrency1);
                break;
        }
        return modAmount;
    }

    /// <summary>
    /// Sums quantity across every reward, so a chest with rewards of quantity 2 and 3 counts 5
    /// items.
    /// </summary>
    public static int GetTotalBoxItems(this ChestTemplate chest) {
        var rewards = chest.GetRewards();
        return rewards.Sum(r => r.quantity);
    }

    public static ChestTemplate GetChest(this ShopItemTemplate shopItem) {
        // The in-app purchase lookup runs before the Chest check and needs App.Instance.Profile to
        // exist; a directly assigned Chest wins over it.
        InAppPurchaseChestTemplate inAppPurchaseChestTemplate = App.Instance.Profile.Shop.GetIapChestTemplate(shopItem);
        if (shopItem.Chest != null) {
            return shopItem.Chest;
        } else if (inAppPurchaseChestTemplate != null) {
            return inAppPurchaseChestTemplate.chest;
        }
        return null;
    }

    /// <summary>
    /// Gives a number only when the chest holds exactly one counted currency reward, and
    /// MaxSoftCurrency2 rewards are skipped. Example: one 500 soft-currency reward gives its
    /// level-scaled amount, while two currency rewards give 0, as does a missing chest.
    /// </summary>
    public static int GetChestCurrencyAmount(this ShopItemTemplate shopItem) {
        int amount = 0;
        int rewardCount = 0;

        ChestTemplate chest = shopItem.GetChest();
        if (chest == null) {
            return amount;
        }

        foreach (var reward in chest.GetRewards()) {
            CurrencyReward currencyReward = reward as CurrencyReward;
            if (currencyReward != null && currencyReward.Currency.type != ResourceType.MaxSoftCurrency2) {
                amount += currencyReward.GetModifiedRewardAmountAtCurrentLevel();
                rewardCount++;
            }
        }
        return rewardCount == 1 ? amount : 0;
    }

    /// <summary>
    /// Type checks run in order and the first match wins; a null reward or any unlisted subclass
    /// maps to Unknown.
    /// </summary>
    public static RewardUtil.RewardType GetRewardType(this Reward reward) {
        if (reward is CurrencyReward) {
            return RewardUtil.RewardType.Currency;
        }

        if (reward is SkinReward) {
            return RewardUtil.RewardType.Skin;
        }

        if (reward is PlayerBuffReward) {
            return RewardUtil.RewardType.PlayerBuff;
        }

        if (reward is DroneReward) {
            return RewardUtil.RewardType.Drone;
        }

        if (reward is StatReward) {
            return RewardUtil.RewardType.Stat;
        }

        if (reward is VehicleBodyReward) {
            return RewardUtil.RewardType.VehicleBody;
        }

        if (reward is VaultUnlockReward) {
            return RewardUtil.RewardType.VaultUnlock;
        }

        if(reward is SubscriptionReward){
            return RewardType.Subscription;
        }

        return RewardType.Unknown;
    }
}
