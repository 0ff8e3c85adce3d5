/*
 * Loads the station list asset from Resources, removes expired tracks and then any station left
 * with none, and returns the result. The cut-off is the later of the server time and the device's
 * UTC time. A track expires once that time reaches midnight of its expiry date.
 */
using System;
using UnityEngine;

namespace SAStereoNS
{
    public class AppMusicScriptableObject : ScriptableObject
    {
        public Station[] Stations;
        public Radio Radio;

        public static AppMusicScriptableObject LoadAppMusic()
        {
            // FilterStations changes this loaded object in place, replacing its Stations array and
            // each station's Tracks array.
            var appMusic = Resources.Load<AppMusicScriptableObject>("RadioTracks/StereoStations");
            appMusic.FilterStations();
            return appMusic;
        }

        private void FilterStations()
        {
            // Whichever of the server time and the device's UTC time is later is used as "now" for
            // every expiry check.
            DateTime latestNow = ServerTime.Instance.GetCurrentTime();
            DateTime local_now = DateTime.UtcNow;
            if (local_now > latestNow)
            {
                latestNow = local_now;
            }

            foreach (var station in Stations)
            {
                station.Tracks = Array.FindAll(station.Tracks, (track) =>
                {
                    bool valid = true;
                    // An ExpiryYear of zero or less means the track never expires. Otherwise the
                    // expiry is midnight at the start of the given date, and the track is kept
                    // only while now is strictly earlier. A month or day out of range makes the
                    // DateTime constructor throw.
                    if (track.ExpiryYear > 0)
                    {
                        var expiry = new DateTime(track.ExpiryYear, track.ExpiryMonth, track.ExpiryDay);
                        valid = latestNow < expiry;

                        Logger.LogCh("Audio", "Music expiry check", track.Name, expiry, "valid=", valid);
                    }
                    return valid;
                });
            }
            // Runs after track filtering, so callers only see stations that have at least one
            // track left.
            Stations = Array.FindAll(Stations, station => station.Tracks.Length > 0);
        }
    }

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
        /// Year, month and day of the expiry date. An ExpiryYear of 0 turns the check off.
        /// </summary>
        public int ExpiryYear;
        public int ExpiryMonth;
        public int ExpiryDay;
    }
}
