/*
 * Wraps a LeagueRoomEntryTO with a score and player details that can be changed. Name, Level and
 * PortraitSprite read straight from PlayerInfo, and ToTO builds a new transfer object from the
 * current values.
 */
using pelvotro.pangolin.model;

/// <summary>One player's place in a league room or holiday leaderboard: their clide, score and public details.</summary>
public class LeagueRoomEntryModel
{
    public string Clide { get; private set; }
    public long Score { get; set; }
    public LeagueRoomPlayerInfoTO PlayerInfo { get; set; }

    public LeagueRoomEntryModel(string clide, long score, LeagueRoomPlayerInfoTO playerInfo)
    {
        Clide = clide;
        Score = score;
        // A null info is replaced by an empty one, so the Name, Level and PortraitSprite getters
        // never dereference null.
        PlayerInfo = playerInfo ?? new LeagueRoomPlayerInfoTO();
    }

    public LeagueRoomEntryModel(LeagueRoomEntryTO entry) : this(entry.Clide, entry.Score, entry.PlayerInfo)
    {
    }

    public string Name
    {
        get { return PlayerInfo.Name; }
    }

    public int Level
    {
        get { return PlayerInfo.Level; }
    }

    public string PortraitSprite
    {
        get { return PlayerInfo.ProfileImage; }
    }

    public LeagueRoomEntryTO ToTO()
    {
        // The new object shares this model's PlayerInfo instance, so a change through either shows
        // in both.
        return new LeagueRoomEntryTO { Clide = Clide, Score = Score, PlayerInfo = PlayerInfo };
    }

    public override string ToString()
    {
        return "[LeagueRoomEntryModel " + Clide + " " + Name + " " + Score + "]";
    }
}
