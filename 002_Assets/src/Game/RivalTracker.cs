/*
 * Builds a queue of league-room opponents for a race and moves through it as the session score
 * climbs. Init stores the session and room, then queues a few entries below the player, the
 * player's own entry when it has a score, entries above, and finally a boss built from the room
 * template. The first queued entry becomes the current rival. Each Tick compares the live score
 * with the current rival's score and moves to the next rival, firing RivalChanged so listeners can
 * update.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using pelvotro.pangolin;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;

public class RivalTracker : ITickable {
    public GameSessionModel GameSession;
    private LeagueRoomModel LeagueRoom;

    public LeagueRoomEntryModel PlayerLeagueEntry { get; private set; }
    public long PlayerScore { get { return GameSession.TotalScore; } }
    public LeagueRoomEntryModel LastRival { get; private set; }
    public LeagueRoomEntryModel CurrentRival { get; private set; }
    public long RivalScore { get; private set; }

    public const int RivalsBelow = 2;
    public const int RivalsAbove = 4;

    public Queue<LeagueRoomEntryModel> Rivals { get; private set; }

    public bool RivalsAvailable {
        get{return Rivals.Count > 0;}
    }
    public bool PendingRivalUpdate { get; private set; }

    /// <summary>
    /// Both commands fire at the end of a refresh; RivalChanged also fires from Tick each time a
    /// rival is passed.
    /// </summary>
    public readonly Command<RivalTracker> PlayerChanged = new Command<RivalTracker>();
    public readonly Command<RivalTracker, bool> RivalChanged = new Command<RivalTracker, bool>();

    public void Init(GameSessionModel gameSession, LeagueRoomModel leagueRoom){
        Rivals = new Queue<LeagueRoomEntryModel>();
        GameSession = gameSession;
        LeagueRoom = leagueRoom;
        RefreshRivals();
    }

    /// <summary>
    /// Returns with an empty queue and no player entry when the room template has no entries, which
    /// Tick treats as nothing to track.
    /// </summary>
    private void RefreshRivals(){
        Rivals.Clear();

        LeagueRoomTemplate roomTemplate = GameSession.LeagueRoom;
        if (roomTemplate == null || roomTemplate.Entries == null || roomTemplate.Entries.Length == 0) {
            return;
        }

        LeagueRoomEntryTO bossEntry = new LeagueRoomEntryTO(){
            Score = roomTemplate.BossScoreToBeat,
            Clide = "BOSS",
            PlayerInfo = new LeagueRoomPlayerInfoTO(){
                Level = 0,
                Name = Lang.Tran(roomTemplate.BossName),
                ProfileImage = roomTemplate.BossPortrait
            }
        };
        
        string playerClide = App.Instance.Profile.GetServerOrLocalClide();
        int playerIndex = LeagueRoom.Entries.FindIndex(s => s.Clide == playerClide);
        PlayerLeagueEntry = LeagueRoom.Entries[playerIndex];
        PlayerLeagueEntry.PlayerInfo.Level = App.Instance.Profile.Resources.Level;
        PlayerLeagueEntry.PlayerInfo.Name = App.Instance.Profile.Name;
        PlayerLeagueEntry.PlayerInfo.ProfileImage = App.Instance.Profile.ProfileImage;
        
        // Capping by player level means a level 0 player gets no rivals above or below, and a
        // level 1 player gets one of each.
        int rivalsAbove = Mathf.Min(RivalsAbove, App.Instance.Profile.Resources.Level);
        int rivalsBelow = Mathf.Min(RivalsBelow, App.Instance.Profile.Resources.Level);

        List<LeagueRoomEntryModel> hardcodedList = new List<LeagueRoomEntryModel>();

        int lastIndex = LeagueRoom.Entries.Count - 1;
        int count = lastIndex - playerIndex;
        // Spreads the below picks across the entries after the player's index, starting half a
        // segment from the end. Example: 10 entries, player at 3, two below: count 6, segment 6/3
        // = 2, so indices 8 and 6 are taken.
        float lessSegmentSize = Mathf.Max(1f, (float)count / (rivalsBelow+1));
        int holderCount = 0;
        for (float i = lastIndex-lessSegmentSize*0.5f; i > playerIndex && holderCount < rivalsBelow; holderCount++, i -= lessSegmentSize) {
            hardcodedList.Add(LeagueRoom.Entries[(int)i]);
        }
        if (PlayerLeagueEntry.Score != 0) {
            hardcodedList.Add(PlayerLeagueEntry);
        }
        holderCount = 0;
        // Walks upward from just before the player's index, so with the player at 3, entries 2, 1
        // and 0 follow; the boss is queued last.
        for (int i = playerIndex - 1; i >= 0 && holderCount < rivalsAbove; i--, holderCount++) {
            hardcodedList.Add(LeagueRoom.Entries[i]);
        }

        for (int i = 0; i < hardcodedList.Count; i++) {
            Rivals.Enqueue(hardcodedList[i]);
        }
        Rivals.Enqueue(new LeagueRoomEntryModel(bossEntry));

        LastRival = null;
        // The first queued entry becomes the rival straight away and LastRival is cleared.
        CurrentRival = Rivals.Dequeue();
        RivalScore = CurrentRival.Score;

        PlayerChanged.Fire(this);
        RivalChanged.Fire(this, false);
    }

    public void Tick(float deltaTime){
        if (PlayerLeagueEntry == null) // a race without a league room (a holiday's) has no rivals to track
            return;

        long currentScore = GameSession.ScoreTracking.TotalScore;
        // Once the score reaches the rival's score, the next queued entry becomes the rival. The
        // flag reports whether the passed score was above the player's league entry score.
        if (currentScore >= RivalScore && !PendingRivalUpdate){
            PendingRivalUpdate = true;
            LastRival = CurrentRival;
            if (RivalsAvailable){
                long oldScore = RivalScore;

                CurrentRival = Rivals.Dequeue();
                RivalScore = CurrentRival.Score;
                RivalChanged.Fire(this, oldScore > PlayerLeagueEntry.Score);
                PendingRivalUpdate = false;
            }
            else{
                // With the queue empty, the player's own entry becomes the rival at the current
                // score, so on later ticks the score still meets RivalScore and this branch fires
                // again.
                CurrentRival = PlayerLeagueEntry;
                RivalScore = currentScore;
                RivalChanged.Fire(this, true);
                PendingRivalUpdate = false;
            }
        }
    }

}
