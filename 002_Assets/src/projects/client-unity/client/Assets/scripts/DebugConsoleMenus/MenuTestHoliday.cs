/*
 * Adds test console entries that move the player's holiday leaderboard score into a chosen reward
 * tier. One entry is made per tier index, up to the largest tier count of any configured holiday.
 * Choosing an entry computes a score from the leaderboard entries that bound that tier of the
 * current holiday, writes it to the leaderboard stat and refreshes the leaderboard.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.Util;
using TorviNex.Linq;
using DebugConsole;

namespace pelvotro.pangolin.DebugConsoleMenus
{
	internal class MenuTestHoliday : IDebugMenu
	{
        void IDebugMenu.RegisterTest(DebugConsoleMenu menu)
        {
            var tierCount = 0;
            foreach (var holiday in GameConfigHandler.Instance.Data.holidays)
                tierCount = System.Math.Max(tierCount, holiday.mechanics.rewardTiers.Length);
            for (var i = 0; i < tierCount; i++)
            {
                // Copied on each pass so that each lambda keeps its own index rather than sharing
                // the loop variable.
                var tierIndex = i;
                menu.Register("test/holiday/Score to tier " + (tierIndex + 1), () => SetScoreToTierIndex(tierIndex));
            }
        }

	    private static void SetScoreToTierIndex(int tierIndex)
        {
            var player = App.Instance.Profile;
		    var holiday = player.Holidays.GetCurrentHoliday();
            var tier = holiday.mechanics.rewardTiers.ElementAtClamped(tierIndex);
            var entries = player.Holidays.LeaderboardModel.Entries;

            //NOTE: these are all to-index, not one-index (this is arrays so 0-indexed)
            var playerIndex = player.Holidays.LeaderboardPosition - 1;
            var indexTopWinner = tier.rankTop - 1;
            var indexBottomWinner = tier.rankBottom - 1;

            // Nothing happens, and the console stays open, when the leaderboard has too few
            // entries to reach the tier's bottom rank.
            if (indexBottomWinner < entries.Count )
            {
                //we can get an accurate score
                LeagueRoomEntryModel topWinner = entries[indexTopWinner];
                LeagueRoomEntryModel bottomWinner = entries[indexBottomWinner];
                // Addition binds before the shift, so this is the floor of the mean of the two
                // scores. Example: 1000 and 800 give 900. The first branch then makes 896 and
                // stores 899; the other branch makes 903 and stores 906.
                long score = topWinner.Score + bottomWinner.Score >> 1;

                if (playerIndex < indexTopWinner)
                {
                    //below
                    score = (score * 255) >> 8;
                }
                else
                {
                    //above, but still in winner zone
                    score = (score * 257) >> 8;
                }

                //set the score
                player.Stats.Set(holiday.mechanics.leaderboardStat, (score * 257) >> 8);
                player.MarkDirty();
                player.Holidays.LeaderboardModel.StartRefresh();
		        JBConsole.instance.Visible = false;
            }
        }
        
        void IDebugMenu.RegisterProd(DebugConsoleMenu menu)
	    {
	    }
	}
}
