using pelvotro.pangolin.model;

namespace pelvotro.pangolin.Util
{
    /// <summary>
    /// How a leaderboard shows a player: by the name the server sanitised when it did, else by the name they chose.
    /// </summary>
    public static class LeaderboardUtil
    {
        public static string GetName(LeagueRoomEntryModel entry)
        {
            return entry != null ? GetName(entry.PlayerInfo) : string.Empty;
        }

        public static string GetName(LeagueRoomEntryTO entry)
        {
            return entry != null ? GetName(entry.PlayerInfo) : string.Empty;
        }

        private static string GetName(LeagueRoomPlayerInfoTO info)
        {
            if (info == null)
            {
                return string.Empty;
            }
            return !string.IsNullOrEmpty(info.SanitisedName) ? info.SanitisedName : info.Name;
        }
    }
}
