using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

/// <summary>
/// The player's league room (App.Network.LeagueRoom): the room the server last sent, with the player's own entry
/// at their best score so far, or bots when no room came yet. Tells its listeners each time it is ranked anew.
/// </summary>
public class LeagueRoomModel : LeaderboardModel
{
    public readonly Command<List<LeagueRoomEntryModel>> RefreshLeagueRoomEntries = new Command<List<LeagueRoomEntryModel>>();

    public LeagueRoomModel() : base(new LeagueRoomSettings())
    {
        // No room kept on the device: the player's entry and bots until the server's room comes (a race asks for rivals at once).
        if (Entries.Count == 0)
        {
            StartRefresh();
        }
    }

    // The room the server answered with; null when there is no answer (offline): the room kept is ranked again.
    public void SetLeagueRoom(LeagueRoomTO room)
    {
        if (room != null)
        {
            ReceiveNewData(new List<LeagueRoomEntryTO>(room.Entries));
        }
        else
        {
            StartRefresh();
        }
    }

    protected override void OnEntriesRefreshed()
    {
        RefreshLeagueRoomEntries.Fire(new List<LeagueRoomEntryModel>(Entries));
    }

    private class LeagueRoomSettings : ILeaderboardModelSettings
    {
        public string LeagueCacheFilename { get { return "LeagueRoom"; } }
        public string SeenLeaguePlayerScoresPrefName { get { return "SeenLeaguePlayerScores"; } }
        public StatType ScoreStat { get { return StatType.HighScore; } }
        public bool AllowBots { get { return true; } }
        public bool OnlyReplaceSelf { get { return false; } }
        public string LogCh { get { return "Leagues"; } }

        // The league position is the server's: the profile takes it from the server's copy.
        public void SetLeaguePosition(int i)
        {
        }

        public bool ShouldReplaceLocalPlayerWithProfileData()
        {
            return true;
        }
    }
}
