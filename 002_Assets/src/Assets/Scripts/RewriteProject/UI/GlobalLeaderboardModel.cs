using System;
using System.Collections;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.network;
using UnityEngine;

/// <summary>
/// The global leaderboard (App.GlobalLeaderboard): the entries fetched so far by their place (from 0), the
/// player's own rank (from 1), and whether the player ranks among the top leaderboard (kept in a player pref).
/// Each entry fetched and each change of rank is told on the app's bus. A new best score asks for the rank again.
/// </summary>
public class GlobalLeaderboardModel : IDisposable
{
    private const string LogCh = "Leaderboard";

    private readonly IPangolinCoroutineRunner coroutineRunner;
    private readonly Dictionary<int, LeagueRoomEntryTO> entries = new Dictionary<int, LeagueRoomEntryTO>();
    private int? myPosition;
    private float firstFetchTime = -1f;
    private long knownHighScore = -1;
    private bool listening;

    public GlobalLeaderboardModel(IPangolinCoroutineRunner coroutineRunner)
    {
        this.coroutineRunner = coroutineRunner;
    }

    public void SetupProfileUtilListeners()
    {
        App.Instance.Bus.AddListener<LoadEvent>(HandleProfileLoad);
        App.Instance.Bus.AddListener<SaveEvent>(HandleProfileSave);
        listening = true;
    }

    public void Dispose()
    {
        if (listening && App.Instance != null)
        {
            App.Instance.Bus.RemoveListener<LoadEvent>(HandleProfileLoad);
            App.Instance.Bus.RemoveListener<SaveEvent>(HandleProfileSave);
        }
        listening = false;
    }

    // Another player's profile: nothing fetched for the last one holds.
    private void HandleProfileLoad(LoadEvent load)
    {
        ClearCache();
        knownHighScore = load.profile != null ? load.profile.Stats.Get(StatType.HighScore) : -1;
    }

    private void HandleProfileSave(SaveEvent save)
    {
        if (save.profile == null)
        {
            return;
        }

        long highScore = save.profile.Stats.Get(StatType.HighScore);
        if (highScore <= knownHighScore)
        {
            return;
        }

        knownHighScore = highScore;
        if (myPosition.HasValue && App.Instance.Network != null && App.Instance.Network.State == NetworkManager.NetworkState.Connected)
        {
            coroutineRunner.StartCoroutine(FetchRankAfterSend());
        }
    }

    // A frame on: the profile the save sends (queued once the save is told) goes to the server ahead of the question.
    private IEnumerator FetchRankAfterSend()
    {
        yield return null;
        yield return FetchRange(0, 0);
    }

    // Fetches count entries from offset (and the player's rank), keeping and telling each one.
    public IEnumerator FetchRange(int offset, int count)
    {
        var command = new GetLeaderboardCommand(offset, count, true);
        yield return command.Fetch();

        if (!command.HasReceived || command.Players == null)
        {
            Logger.WarnCh(LogCh, "Fetch failed offset=", offset, "count=", count, "error=", command.Error != null ? command.Error.message : "none");
            yield break;
        }

        if (firstFetchTime < 0f)
        {
            firstFetchTime = Time.realtimeSinceStartup;
        }

        for (int i = 0; i < command.Players.Length; i++)
        {
            entries[offset + i] = command.Players[i];
            App.Instance.Bus.Fire(new GlobalLeaderboardEntryUpdated { globalIndex = offset + i, entry = command.Players[i] });
        }

        if (command.MyPosition != myPosition)
        {
            myPosition = command.MyPosition;
            PlayerPrefs.SetInt(PlayerPrefKeys.AmIABlackWidow,
                myPosition.HasValue && myPosition.Value <= GameConfigHandler.Instance.Data.GlobalConfig.TopLeaderboardConstants.Size ? 1 : 0);
            App.Instance.Bus.Fire(new GlobalLeaderboardMyPositionChanged { position = myPosition });
        }
    }

    // The entries fetched from offset on, up to count of them, as far as they run without a gap.
    public List<LeagueRoomEntryTO> GetRange(int offset, int count)
    {
        var range = new List<LeagueRoomEntryTO>();
        LeagueRoomEntryTO entry;
        for (int i = offset; i < offset + count && entries.TryGetValue(i, out entry); i++)
        {
            range.Add(entry);
        }
        return range;
    }

    public int? GetMyPosition()
    {
        return myPosition;
    }

    // Whether the player ranks among the top leaderboard's places.
    public bool AmIABlackWidow()
    {
        return PlayerPrefs.GetInt(PlayerPrefKeys.AmIABlackWidow, 0) == 1;
    }

    // The player's entry as fetched, else as their profile has it.
    public LeagueRoomEntryTO GetOrCreateMyEntry()
    {
        PlayerProfile profile = App.Instance.Profile;
        string clide = profile.GetServerOrLocalClide();
        foreach (LeagueRoomEntryTO entry in entries.Values)
        {
            if (entry.Clide == clide)
            {
                return entry;
            }
        }

        return new LeagueRoomEntryTO
        {
            Clide = clide,
            Score = profile.Stats.Get(StatType.HighScore),
            PlayerInfo = profile.MakeLeagueRoomPlayerInfoTo()
        };
    }

    public void ClearCache()
    {
        entries.Clear();
        myPosition = null;
        firstFetchTime = -1f;
    }

    // Whether what was fetched is older than the config lets the leaderboard be shown from.
    public bool ShouldExpireCache()
    {
        return firstFetchTime >= 0f && Time.realtimeSinceStartup - firstFetchTime >= GameConfigHandler.Instance.Data.GlobalConfig.TopLeaderboardConstants.MinTimeBetweenFetches;
    }
}
