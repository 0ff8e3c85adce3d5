/*
 * Plays tracks from the stations in AppMusicScriptableObject as a stereo input. Prepare loads the
 * station list. Activate then picks a random station and track and starts it through
 * App.Instance.Sound, and the skip buttons step between stations. Each started track records its
 * start time, which gives the elapsed seconds reported to PangolinAnalytics when the player pauses
 * or skips. Each track also queues a now-playing display event through the base class. Tick moves
 * on to the next station whenever the sound system leaves its Play state.
 */
using System;
using UnityEngine;

namespace SAStereoNS {
    public class SAStereoInputAppMusic : SAStereoInputBase {
        /// <summary>
        /// Filled only by Prepare, so Prepare must run before Activate, which indexes into this
        /// array.
        /// </summary>
        private Station[] stations;

        /// <summary>
        /// Set by PlayTrack; every analytics duration is DateTime.UtcNow minus this value, in
        /// seconds.
        /// </summary>
        private DateTime trackStartTime;
        
        private int CurrentStationIdx { get; set; }
        private Station CurrentStation => stations[CurrentStationIdx];
        
        private int CurrentTrackIdx { get; set; }
        /// <summary>
        /// Indexes into the current station's tracks, so the station index must be chosen before
        /// the track index.
        /// </summary>
        private Track CurrentTrack => CurrentStation.Tracks[CurrentTrackIdx];

        public bool IsPaused { get; private set; }

        public override string InputNameId()
        {
            return "sastereo-gamemusic";
        }
        
        public override void Prepare()
        {
            base.Prepare();

            AppMusicScriptableObject appMusic = AppMusicScriptableObject.LoadAppMusic();

            if (appMusic != null)
            {
                stations = appMusic.Stations;
            }
        }
        
        public override void Activate()
        {
            base.Activate();

            // Refreshes the cached prefs so the MusicEnabledValueCached check in PlayTrack sees
            // the current setting.
            PlayerPrefKeys.RefreshCaches();

            IsPaused = false;
            CurrentStationIdx = UnityEngine.Random.Range(0, stations.Length);
            // The range uses the station picked on the previous line, so these two lines must stay
            // in this order.
            CurrentTrackIdx = UnityEngine.Random.Range(0, CurrentStation.Tracks.Length);

            // If music is disabled, PlayTrack returns at once, which leaves the indexes chosen but
            // nothing playing.
            PlayTrack(false);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            
            App.Instance.Sound.StopMusic();
        }

        public override bool IsPlaying()
        {
            // Since we always play, our playing state should always be opposite of our pause state
            return !IsPaused;
        }

        public override void PlayPauseButtonPressed()
        {
            // Reports an interruption only while music is in the Play state, so pressing to resume
            // sends nothing.
            if (App.Instance.Sound.MusicState == Sound.MusicStates.Play)
            {
                PangolinAnalytics.TrackMusicInterrupted(CurrentTrack.Artist, 
                    CurrentTrack.Name, 
                    "Pause", 
                    (DateTime.UtcNow - trackStartTime).TotalSeconds);
            }
            
            App.Instance.Sound.ToggleMusicPaused();
            // Reads the state back after the toggle, so IsPaused follows the sound system instead
            // of flipping a local flag.
            IsPaused = App.Instance.Sound.MusicState == Sound.MusicStates.Pause;
        }
        
        public void NextStation()
        {
            // Skip presses and Tick both route here, and this guard makes them do nothing while
            // music is disabled or paused.
            if (!PlayerPrefKeys.MusicEnabledValueCached ||
                IsPaused) return;
            
            // Mathf.Repeat wraps the index: with 5 stations, index 4 plus 1 becomes 0.
            CurrentStationIdx = (int)Mathf.Repeat(CurrentStationIdx + 1, stations.Length);
            // Adds a random offset from 1 to n-1, where n is the new station's track count, modulo
            // n. For example, with n=4, index 2 and offset 3, the result is (2+3)%4=1. With one
            // track, Range(1,1) gives 1, and the result is 0.
            CurrentTrackIdx = (CurrentTrackIdx + UnityEngine.Random.Range(1, CurrentStation.Tracks.Length)) % CurrentStation.Tracks.Length;
            PlayTrack();
        }

        public void PrevStation()
        {
            if (!PlayerPrefKeys.MusicEnabledValueCached ||
                IsPaused) return;

            // Wraps backwards: with 5 stations, index 0 minus 1 becomes 4.
            CurrentStationIdx = (int)Mathf.Repeat(CurrentStationIdx - 1, stations.Length);
            CurrentTrackIdx = (CurrentTrackIdx + UnityEngine.Random.Range(1, CurrentStation.Tracks.Length)) % CurrentStation.Tracks.Length;
            PlayTrack();
        }

        public override void SkipBackButtonPressed()
        {
            // While paused, neither the analytics call nor PrevStation acts, so a paused skip
            // changes nothing.
            if (!IsPaused && CurrentTrack != null)
            {
                PangolinAnalytics.TrackMusicInterrupted(CurrentTrack.Artist, 
                    CurrentTrack.Name, 
                    "Previous", 
                    (DateTime.UtcNow - trackStartTime).TotalSeconds);
            }
            // The back button moves to the previous station, not the previous track.
            PrevStation();
        }
        
        public override void SkipNextButtonPressed()
        {
            if (!IsPaused && CurrentTrack != null)
            {
                PangolinAnalytics.TrackMusicInterrupted(CurrentTrack.Artist, 
                    CurrentTrack.Name, 
                    "Next", 
                    (DateTime.UtcNow - trackStartTime).TotalSeconds);
            }
            NextStation();
        }
        
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);

            if (!PlayerPrefKeys.MusicEnabledValueCached) return;
            if (IsPaused) return;
            
            // Any state other than Play, such as after a track ends, advances to the next station
            // and plays a track there.
            if (App.Instance.Sound.MusicState != Sound.MusicStates.Play)
            {
                NextStation();
            }
        }
        
        private void PlayTrack(bool randomiseStart = true, float crossFade = 0.65f)
        {
            if (false == PlayerPrefKeys.MusicEnabledValueCached)
            {
                return;
            }
            
            // Resets the start time before playing so later interruption reports measure this
            // track only.
            trackStartTime = DateTime.UtcNow;
            App.Instance.Sound.PlayMusic(CurrentTrack.Event);
            
            SAStereoDisplayUpdateEventNowPlaying displayEvent = new SAStereoDisplayUpdateEventNowPlaying
            {
                trackName = CurrentTrack.Name,
                artist = CurrentTrack.Artist,
                sprite = CurrentStation.Icon
            };

            // Only queues the event; the base Tick forwards it to the stereo while this input is
            // active.
            UpdateUIDisplays(displayEvent);
        }

        public override void DisplayButtonPressed() {
        }
    }
}
