/*
 * Small helpers over the config templates: the two compatibility checks pass their config on to
 * AppConfig, and the rest derive a value from a template's own fields.
 */
using pelvotro.pangolin.config;
using pelvotro.sharedlang;

namespace pangolin.Utility
{
    /// <summary>
    /// Helpers on the generated config templates.
    /// </summary>
    public static class ConfigExtensions
    {
        public static bool IsConfigCompatibleWithApp(GameConfig config)
        {
            return AppConfig.IsConfigCompatibleWithApp(config);
        }

        public static bool IsConfigCompatibleWithApp(LangConfig config)
        {
            return AppConfig.IsConfigCompatibleWithApp(config);
        }

        // The sprite a chest shows as a reward: its value sprite, else its icon.
        public static string GetChestResourceIcon(this ChestTemplate chest)
        {
            return !string.IsNullOrEmpty(chest.ChestValueSprite) ? chest.ChestValueSprite : chest.Icon;
        }

        public static int GetLiveryRank(this LiverySlot livery)
        {
            // The rank is the LiverySlot's underlying number, unchanged.
            return (int)livery;
        }

        public static string GetAmountAsText(this MissionTemplate template)
        {
            // Formats the template's own Amount through the overload below, which uses only the
            // number and ignores the template.
            return template.GetAmountAsText(template.Amount);
        }

        public static string GetAmountAsText(this MissionTemplate template, long amount)
        {
            return StringUtils.AddCommasToNumber((float)amount);
        }

        // No config field moves an event's start: it starts at StartDateMsecs.
        public static long GetEventStartOffset(this EventTemplate template)
        {
            return 0L;
        }

        public static long GetStartDate(this EventTemplate template)
        {
            // GetEventStartOffset returns 0, so this equals StartDateMsecs.
            return template.StartDateMsecs + template.GetEventStartOffset();
        }

        public static bool IsRaceAmountLimitedBuff(this PlayerBuffTemplate template)
        {
            // Only a positive RaceAmountLimit counts; 0 or a negative value means the buff is not
            // limited by race count.
            return template.RaceAmountLimit > 0;
        }

        public static bool IsEndOfRaceBuff(this PlayerBuffTemplate template)
        {
            // A buff counts as end-of-race when any of the three end-of-race bonus percents is
            // above zero; with all three at 0 or below, it does not.
            return template.EndOfRaceSoftCurrency1BonusPercent > 0
                || template.EndOfRacePremiumBonusPercent > 0
                || template.EndOfRaceXPBonusPercent > 0;
        }
    }
}
