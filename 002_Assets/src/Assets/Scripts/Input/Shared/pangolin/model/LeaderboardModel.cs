/*
 * Keeps a leaderboard on the device and ranks it for display. ReceiveNewData fills in missing
 * player details from those that GetMissingInfo and ReceiveNewPlayerInfo gathered, writes the
 * entries to a file in the persistent data folder, then calls StartRefresh. StartRefresh rebuilds
 * Entries, patches in or adds the player's entry from the profile when the settings allow it, may
 * add bots, sorts the entries and tells the settings the player's index from 0. The constructor
 * reads the file back, so Entries can be filled before anything is received. The scores the player
 * has seen are stored apart from the entries, in a player pref.
 */
using System;
using System.Collections.Generic;
using System.IO;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Network;
using UnityEngine;

/// <summary>
/// A leaderboard kept on the device: the entries last received (kept in a file), the players' details fetched
/// for them, and, while the settings say so, the player's own entry as their profile has it now. Entries are
/// ranked best first; the settings are told where the player ranks.
/// </summary>
public class LeaderboardModel : ILeaderboardModel
{
    private readonly ILeaderboardModelSettings settings;
    /// <summary>
    /// The entries as last received or read from the cache; StartRefresh rebuilds Entries from
    /// these each time.
    /// </summary>
    private readonly List<LeagueRoomEntryTO> received = new List<LeagueRoomEntryTO>();
    /// <summary>
    /// Player details by clide, gathered from pages and fetches; kept across ReceiveNewData calls
    /// so that later entries without details can take them.
    /// </summary>
    private readonly Dictionary<string, LeagueRoomPlayerInfoTO> playerInfos = new Dictionary<string, LeagueRoomPlayerInfoTO>();
    /// <summary>
    /// The list last handed to GetMissingInfo; ReceiveNewPlayerInfo matches its answers to these
    /// clides by index.
    /// </summary>
    private List<string> missingInfoClides;

    public List<LeagueRoomEntryModel> Entries { get; private set; }

    public LeaderboardModel(ILeaderboardModelSettings settings)
    {
        this.settings = settings;
        Entries = new List<LeagueRoomEntryModel>();
        // Reads the cache file, and ranks it when the file exists, before anything is received.
        LoadCache();
    }

    private string CachePath
    {
        get { return Path.Combine(Application.persistentDataPath, settings.LeagueCacheFilename); }
    }

    public void ClearCache()
    {
        received.Clear();
        playerInfos.Clear();
        Entries.Clear();
        if (File.Exists(CachePath))
        {
            File.Delete(CachePath);
        }
    }

    // Notes the details of the players in this page of results, and adds the clides of those still unknown to clidesToFetch
    // (the details fetched for them come back through ReceiveNewPlayerInfo in that order).
    public void GetMissingInfo(LeagueRoomEntryTO[] results, List<string> clidesToFetch)
    {
        missingInfoClides = clidesToFetch;
        foreach (LeagueRoomEntryTO entry in results)
        {
            if (entry.PlayerInfo != null)
            {
                // Details that come with an entry replace any that are already known for that
                // clide.
                playerInfos[entry.Clide] = entry.PlayerInfo;
            }
            else if (!playerInfos.ContainsKey(entry.Clide) && !clidesToFetch.Contains(entry.Clide))
            {
                // Each unknown clide is listed once, even when it appears on several pages or is
                // already queued.
                clidesToFetch.Add(entry.Clide);
            }
        }
    }

    public void ReceiveNewPlayerInfo(LeagueRoomPlayerInfoTO[] infos)
    {
        if (infos == null || missingInfoClides == null)
        {
            return;
        }

        // Answer i belongs to missingInfoClides[i]; items beyond the shorter of the two lists are
        // ignored, and a null answer leaves that clide unknown.
        for (int i = 0; i < infos.Length && i < missingInfoClides.Count; i++)
        {
            if (infos[i] != null)
            {
                playerInfos[missingInfoClides[i]] = infos[i];
            }
        }
    }

    public void ReceiveNewData(List<LeagueRoomEntryTO> entries)
    {
        received.Clear();
        foreach (LeagueRoomEntryTO entry in entries)
        {
            LeagueRoomPlayerInfoTO info;
            // Entries that arrive without details take the ones already known for their clide.
            if (entry.PlayerInfo == null && playerInfos.TryGetValue(entry.Clide, out info))
            {
                entry.PlayerInfo = info;
            }
            received.Add(entry);
        }

        // Saved before ranking, so the file holds the received entries without the profile's
        // changes or bots.
        SaveCache();
        StartRefresh();
    }

    // Ranks the entries received again, with the player's own entry as their profile has it now.
    public void StartRefresh()
    {
        Entries.Clear();
        foreach (LeagueRoomEntryTO entry in received)
        {
            Entries.Add(new LeagueRoomEntryModel(entry));
        }

        PlayerProfile profile = App.HasProfile ? App.Instance.Profile : null;
        string myClide = profile != null ? profile.GetServerOrLocalClide() : null;
        // The player's entry gets the profile's current value of the settings' stat and the
        // profile's details; when the player isn't listed, an entry is added for them unless
        // OnlyReplaceSelf is set.
        if (profile != null && settings.ShouldReplaceLocalPlayerWithProfileData())
        {
            long score = profile.Stats.Get(settings.ScoreStat);
            LeagueRoomEntryModel mine = Entries.Find(e => e.Clide == myClide);
            if (mine != null)
            {
                mine.Score = score;
                mine.PlayerInfo = profile.MakeLeagueRoomPlayerInfoTo();
            }
            else if (!settings.OnlyReplaceSelf)
            {
                Entries.Add(new LeagueRoomEntryModel(myClide, score, profile.MakeLeagueRoomPlayerInfoTo()));
            }
        }

        // Bots are added only when nothing was received or cached.
        if (settings.AllowBots && received.Count == 0)
        {
            LeaderboardHelpers.GenerateBotsForOfflineLeaderboard(Entries);
        }

        LeaderboardHelpers.SortLeaderboard(Entries, e => e.Clide, e => e.Score);

        // The index is from 0 after sorting; it is -1 when there is no profile or the player isn't
        // listed, and then the settings are not told.
        int position = myClide != null ? Entries.FindIndex(e => e.Clide == myClide) : -1;
        if (position >= 0)
        {
            settings.SetLeaguePosition(position);
        }

        Logger.InfoCh(settings.LogCh, "Leaderboard refreshed. entries=", Entries.Count, "position=", position);
        OnEntriesRefreshed();
    }

    /// <summary>
    /// Hook for subclasses, called at the end of every refresh.
    /// </summary>
    protected virtual void OnEntriesRefreshed()
    {
    }

    // The scores of the players as the player last saw them, by clide.
    public Dictionary<string, long> GetSeenLeagueScores()
    {
        var scores = new Dictionary<string, long>();
        string prefName = settings.SeenLeaguePlayerScoresPrefName;
        if (!string.IsNullOrEmpty(prefName))
        {
            foreach (string pair in PlayerPrefs.GetString(prefName, string.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // The pair is split at its last colon, so "a:b:120" gives clide "a:b" and score
                // 120; pairs with no clide or a bad number are skipped.
                int colon = pair.LastIndexOf(':');
                long score;
                if (colon > 0 && long.TryParse(pair.Substring(colon + 1), out score))
                {
                    scores[pair.Substring(0, colon)] = score;
                }
            }
        }
        return scores;
    }

    public void SetSeenLeagueScores(Dictionary<string, long> scores)
    {
        string prefName = settings.SeenLeaguePlayerScoresPrefName;
        if (string.IsNullOrEmpty(prefName))
        {
            return;
        }

        var pairs = new List<string>();
        foreach (KeyValuePair<string, long> score in scores)
        {
            pairs.Add(score.Key + ":" + score.Value);
        }
        // Stored as "clide:score" pairs joined by semicolons, the form that GetSeenLeagueScores
        // reads back.
        PlayerPrefs.SetString(prefName, string.Join(";", pairs.ToArray()));
    }

    private void SaveCache()
    {
        try
        {
            // A write that fails is logged and ignored; the entries in memory are kept.
            File.WriteAllBytes(CachePath, new LeagueRoomTO { Entries = received.ToArray() }.ToBytes());
        }
        catch (Exception e)
        {
            Logger.WarnCh(settings.LogCh, "Leaderboard cache not saved", e.Message);
        }
    }

    private void LoadCache()
    {
        try
        {
            if (File.Exists(CachePath))
            {
                // A file that can't be read is logged, and the leaderboard starts out empty.
                received.AddRange(valvivex.ProtoItem.FromBytes<LeagueRoomTO>(File.ReadAllBytes(CachePath)).Entries);
                StartRefresh();
            }
        }
        catch (Exception e)
        {
            Logger.WarnCh(settings.LogCh, "Leaderboard cache not read", e.Message);
        }
    }
}
