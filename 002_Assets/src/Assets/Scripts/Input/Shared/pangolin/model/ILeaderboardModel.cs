using System.Collections.Generic;

/// <summary>A leaderboard as a race reads it: its entries, best first.</summary>
public interface ILeaderboardModel
{
    List<LeagueRoomEntryModel> Entries { get; }
}
