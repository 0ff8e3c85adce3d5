using pelvotro.pangolin.config;

/// <summary>What makes one LeaderboardModel differ from another (the holidays', the league room's).</summary>
public interface ILeaderboardModelSettings
{
    // The file (in the data folder) the last leaderboard received is kept in.
    string LeagueCacheFilename { get; }
    // The player pref the scores the player last saw are kept in (null: none kept).
    string SeenLeaguePlayerScoresPrefName { get; }
    // The player's stat their own entry shows when it is replaced with the profile's data.
    StatType ScoreStat { get; }
    // Tells where the player ranks, from 0.
    void SetLeaguePosition(int i);
    // Whether bots fill a leaderboard nothing was received for.
    bool AllowBots { get; }
    // Whether the profile's data only replaces the player's own entry, rather than also adding it when missing.
    bool OnlyReplaceSelf { get; }
    string LogCh { get; }
    bool ShouldReplaceLocalPlayerWithProfileData();
}
