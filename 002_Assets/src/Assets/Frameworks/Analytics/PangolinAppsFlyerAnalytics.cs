using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin;
using System;

namespace pelvotro.pangolin.Analytics
{
    /// <summary>
    /// AppsFlyer stuff
    /// </summary>
    public class PangolinAppsFlyerAnalytics
    {
        public static void TrackRaceEnd(PlayerProfile player)
        {
            if(IsWithinRegistrationWindow()) {
                int gamesPlayed = (int)player.Stats.Get(StatType.GamesPlayed, StatScopeType.Global);
                // Fires only when the count equals one of the configured milestones. For example,
                // with milestones {1, 5, 10} a count of 5 sends games_played_5, while 6 sends
                // nothing.
                if (ArrayUtils.Contains(GameConfigHandler.Instance.Data.AnalyticsConfig.appsflyerRacesPlayedReports, gamesPlayed))
                {
                    TrackAppsFlyerEvent("games_played_" + gamesPlayed);
                }
            }
        }

        public static void TrackAdWatched(PlayerProfile player)
        {
            if (IsWithinRegistrationWindow()) {
                int videoAdsWatched = (int)player.Stats.Get(StatType.VideoAdsWatched, StatScopeType.Global);
                // Uses the same exact-match rule as race end, against the video-ad milestone list.
                if (ArrayUtils.Contains(GameConfigHandler.Instance.Data.AnalyticsConfig.appsflyerVideoAdsWatchedReports, videoAdsWatched))
                {
                    TrackAppsFlyerEvent("videos_watched_" + videoAdsWatched);
                }
            }
        }

        /**
            Event eligibility is determined by time elapsed since the registration timestamp. 
            Events should fire only within the configured reporting window from the registration time (i.e. user installation time).
            For example, if the configured appsflyerReportingWindow is 172800s (i.e. 48hrs), Pangolin will send AppsFlyer events
            only for user activity occurring within 48hrs from the time when the user was registered for the first time.
          */
        private static Boolean IsWithinRegistrationWindow() {
            DateTime registrationTime = DateUtils.UnixMsToDateTime(DeviceSettings.RegistrationTimestamp);
            TimeSpan elapsedTime = DateTime.UtcNow.Subtract(registrationTime);
            TimeSpan reportingWindow = TimeSpan.FromSeconds(GameConfigHandler.Instance.Data.AnalyticsConfig.appsflyerReportingWindow);
            // The comparison is strict, so activity exactly at the end of the window is excluded
            // and a window of 0 excludes everything. A registration time later than now gives a
            // negative elapsed time, which counts as inside.
            bool response = elapsedTime < reportingWindow;
            return response;
        }

        private static void TrackAppsFlyerEvent(string eventName)
        {
            // This logs even when AppsFlyer is disabled, so the log lists every event that
            // qualified.
            Logger.InfoCh("Analytics", "TrackAppsFlyerEvent " + eventName);
            if (AppConfig.APPSFLYERENABLED)
            {
                AppsFlyer.trackRichEvent(eventName, new Dictionary<string, string>());
            }
        }
        
    }
}
