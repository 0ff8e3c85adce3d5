/*
 * Runs a radio-style music player on top of App.Instance.Sound. Start drops expired tracks and
 * empty stations and refreshes the cached music setting. It then picks a random station and track
 * and plays it. After that, Update polls Sound.MusicState and moves to the next track when the
 * current one reports Finished. Station and track navigation wrap their indices with Mathf.Repeat
 * and go through PlayTrack, which returns early while music is disabled and otherwise fires
 * OnTrackChanged. Manual interruptions are reported to PangolinAnalytics with the seconds since
 * the track started.
 */
using System;
using UnityEngine;
using pelvotro.pangolin;

public class Radio : MonoBehaviour
{
    [Serializable]
    public class Station
    {
        public string Name;
        public Sprite Icon;
        public Track[] Tracks;
    }

    [Serializable]
    public class Track
    {
        public string Name;
        public string Artist;
        public string Event;
        /// <summary>
        /// A year of zero or less means the track never expires. Otherwise year, month and day form
        /// the expiry date, and the DateTime constructor throws if the month or day is out of
        /// range.
        /// </summary>
        public int ExpiryYear;
        public int ExpiryMonth;
        public int ExpiryDay;
    }

    /// <summary>
    /// FilterStations replaces this array at Start. After that it must hold at least one station,
    /// because index 0 is still used when Random.Range(0, 0) returns it.
    /// </summary>
    public Station[] Stations;

    public int CurrentStationIdx { get; private set; }
    public Station CurrentStation => Stations[CurrentStationIdx];

    public int CurrentTrackIdx { get; private set; }
    public Track CurrentTrack => CurrentStation.Tracks[CurrentTrackIdx];

    public bool IsPaused { get; private set; } = false;

    public readonly Command<Station> OnStationChanged = new Command<Station>();
    public readonly Command<Track> OnTrackChanged = new Command<Track>();

    /// <summary>
    /// Set in PlayTrack; the analytics calls report the seconds elapsed since this moment.
    /// </summary>
    private DateTime trackStartTime = DateTime.MinValue;

    protected void Start()
    {
        FilterStations();
        // Initialise the music enabled settings so the music player knows whether it's should or should not play
        PlayerPrefKeys.RefreshCaches();
        CurrentStationIdx = UnityEngine.Random.Range(0, Stations.Length);
        CurrentTrackIdx = UnityEngine.Random.Range(0, CurrentStation.Tracks.Length);
        PlayTrack(false);
    }

    protected void Update()
    {
        if (!PlayerPrefKeys.MusicEnabledValueCached)
        {
            // Do not continue playing the next song if music is disabled
            return;
        }
        // Finished is set only by Sound's completion notification, so a stopped or failed track is
        // not advanced past here.
        if (!IsPaused && App.Instance.Sound.MusicState == Sound.MusicStates.Finished)
        {
            DoNextTrack();
        }
    }

    public void PlayPause()
    {
        if(App.Instance.Sound.MusicState == Sound.MusicStates.Play && CurrentTrack != null)
        {
            PangolinAnalytics.TrackMusicInterrupted(CurrentTrack.Artist, CurrentTrack.Name, "Pause", (DateTime.UtcNow - trackStartTime).TotalSeconds);
        }
        App.Instance.Sound.ToggleMusicPaused();
        // Read back from Sound instead of toggled locally, because ToggleMusicPaused changes
        // nothing when no music event is current or the state is Stop or Finished.
        IsPaused = App.Instance.Sound.MusicState == Sound.MusicStates.Pause;
    }

    public void Play()
    {
        PlayTrack();
    }

    private void FilterStations()
    {
        // Uses the later of server time and device UTC time, so a track is dropped if either clock
        // has passed its expiry. For example, server day 10, device day 12 and expiry day 11 drops
        // it.
        DateTime latestNow = ServerTime.Instance.GetCurrentTime();
        DateTime utcNow = DateTime.UtcNow;
        if (utcNow > latestNow)
        {
            latestNow = utcNow;
        }
        
        foreach (Station station in Stations)
        {
            station.Tracks = Array.FindAll(station.Tracks, track =>
            {
                bool ret = true;
                if (track.ExpiryYear > 0)
                {
                    DateTime expiry = new DateTime(track.ExpiryYear, track.ExpiryMonth, track.ExpiryDay);
                    ret = latestNow < expiry;
                }
                return ret;
            });
        }
        Stations = Array.FindAll(Stations, station => station.Tracks.Length > 0);
    }
    
    public void NextStation()
    {
        if (!PlayerPrefKeys.MusicEnabledValueCached)
        {
            // Do not continue playing the next song if music is disabled
            return;
        }
        if (IsPaused)
        {
            return;
        }
        // Mathf.Repeat wraps in both directions: with three stations, 2 + 1 gives 0 here, and 0 -
        // 1 gives 2 in PrevStation.
        CurrentStationIdx = (int)Mathf.Repeat(CurrentStationIdx + 1, Stations.Length);
        CurrentTrackIdx = UnityEngine.Random.Range(0, CurrentStation.Tracks.Length);

        OnStationChanged.Fire(CurrentStation);
        PlayTrack();
    }

    public void PrevStation()
    {
        if (!PlayerPrefKeys.MusicEnabledValueCached)
        {
            // Do not continue playing the next song if music is disabled
            return;
        }
        if (IsPaused)
        {
            return;
        }
        CurrentStationIdx = (int)Mathf.Repeat(CurrentStationIdx - 1, Stations.Length);
        CurrentTrackIdx = UnityEngine.Random.Range(0, CurrentStation.Tracks.Length);

        OnStationChanged.Fire(CurrentStation);
        PlayTrack();
    }

    public void NextTrack()
    {
        if(!IsPaused && CurrentTrack != null)
        {
            PangolinAnalytics.TrackMusicInterrupted(CurrentTrack.Artist, CurrentTrack.Name, "Next", (DateTime.UtcNow - trackStartTime).TotalSeconds);
        }
        DoNextTrack();
    }

    /// <summary>
    /// Shared by Update's auto-advance and NextTrack, and only NextTrack reports an interruption,
    /// so natural track ends aren't logged. Unlike station changes, this runs while paused, and the
    /// new track clears IsPaused.
    /// </summary>
    private void DoNextTrack()
    {
        if (!PlayerPrefKeys.MusicEnabledValueCached)
        {
            // Do not continue playing the next song if music is disabled
            return;
        }
        CurrentTrackIdx = (int)Mathf.Repeat(CurrentTrackIdx + 1, CurrentStation.Tracks.Length);
        PlayTrack();
    }

    public void PrevTrack()
    {
        if (!IsPaused && CurrentTrack != null)
        {
            PangolinAnalytics.TrackMusicInterrupted(CurrentTrack.Artist, CurrentTrack.Name, "Previous", (DateTime.UtcNow - trackStartTime).TotalSeconds);
        }
        if (!PlayerPrefKeys.MusicEnabledValueCached)
        {
            // Do not continue playing the next song if music is disabled
            return;
        }
        CurrentTrackIdx = (int)Mathf.Repeat(CurrentTrackIdx - 1, CurrentStation.Tracks.Length);
        PlayTrack();
    }

    private void PlayTrack(bool randomiseStart = true, float crossFade = 0.65f)
    {
        if (!PlayerPrefKeys.MusicEnabledValueCached)
        {
            // Do not continue playing the next song if music is disabled
            return;
        }
        var sound = App.Instance.Sound;
        // Posted with isMusic set, so the static sound still plays when sound effects are muted.
        sound.Play("Radio_Static", null, true);
        trackStartTime = DateTime.UtcNow;
        sound.PlayMusic(CurrentTrack.Event);
        OnTrackChanged.Fire(CurrentTrack);

        // After PlayMusic the state is Play or Stop, so this clears any earlier pause.
        IsPaused = sound.MusicState == Sound.MusicStates.Pause;
    }
}
