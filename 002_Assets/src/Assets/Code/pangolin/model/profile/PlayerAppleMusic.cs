/*
 * Mirrors the device's Apple Music status into player stats and grants a one-time sync reward
 * chest. InitMusicStats records the platform and setup flags and then tries the gift. After that,
 * each status-change event from SAAppleMusic refreshes the setup flag and tries the gift again.
 * The constructor subscribes to that static event and Dispose unsubscribes, so a component that is
 * never disposed keeps receiving events.
 */
using pelvotro.pangolin.config;
using SAAppleMusic_Unity;
using UnityEngine;

namespace pelvotro.pangolin.model.profile
{
    /// <summary>
    /// Keeps track of user's Apple Music stats
    /// </summary>
    public class PlayerAppleMusic : IProfileComponent
    {
        private PlayerProfile profile;
        
        public PlayerAppleMusic(PlayerProfile playerProfile)
        {
            this.profile = playerProfile;
            SAAppleMusic.OnAppleMusicStateChanged += HandleAppleMusicStateChanged;
        }

        private IPlayerStats Stats
        {
            get { return profile.Stats; }
        }

        public void Dispose()
        {
            SAAppleMusic.OnAppleMusicStateChanged -= HandleAppleMusicStateChanged;
        }

        /// <summary>
        /// Both transfer methods are empty because these values live in profile.Stats rather than
        /// in this component.
        /// </summary>
        public void PopulateFromTO(UserProfileTO userProfile)
        {
        }

        public void PopulateToTO(UserProfileTO userProfile)
        {
        }

        internal void InitMusicStats()
        {
            // We can only set mobile platform
            Stats.Set(StatType.MusicPlatform, Application.platform == RuntimePlatform.IPhonePlayer ? 1 : 0, track: false);
            // Stats are stored as 1 or 0.
            Stats.Set(StatType.MusicSetup, IsMusicSetup() ? 1 : 0, track: false);
            CheckMusicGift();
        }

        private bool IsMusicSetup()
        {
            // Setup counts as true only for the two statuses that allow catalog playback or adding
            // to the cloud library, and false for every other status.
            return SAAppleMusic.AppleMusicStatus == eAppleMusicStatus.APPLE_MUSIC_CAN_PLAY_FROM_CATALOG ||
                   SAAppleMusic.AppleMusicStatus == eAppleMusicStatus.APPLE_MUSIC_CAN_ADD_TO_CLOUD_MUSIC_LIBRARY;
        }

        private void CheckMusicGift()
        {
            Logger.LogCh("music status", "checking music gift status. claimed stat: ", Stats.Get(StatType.MusicSyncClaimed, StatScopeType.Global),
                SAAppleMusic.AppleMusicStatus.ToString("g"));
            
            // The gift is tried only when the global claimed stat is 0, music is set up and a sync
            // reward is configured. A missing music config skips it without logging a failure.
            if (Stats.Get(StatType.MusicSyncClaimed, StatScopeType.Global) == 0 && IsMusicSetup() && GameConfigHandler.Instance.Data.MusicConfig != null && GameConfigHandler.Instance.Data.MusicConfig.AppleMusicSyncReward != null)
            {
                var result = profile.Rewards.AwardChest(GameConfigHandler.Instance.Data.MusicConfig.AppleMusicSyncReward, "AppleMusic", RewardTerminal.AppleMusicSync, true, false);
                if (result == PlayerRewards.AwardChestResult.Success)
                {
                    PangolinAnalytics.TrackAppleMusicSync();
                    // The claimed flag is set only after AwardChest returns Success, so a failed
                    // award leaves it at 0 and the next init or status change tries again.
                    Stats.Set(StatType.MusicSyncClaimed, 1, track: false);
                }
            }
        }

        private void HandleAppleMusicStateChanged(eIOSMusicLibraryStatus iosMusicStatus, eAppleMusicStatus appleMusicStatus,
            eStoreCountryCodeState storeCountryCodeState, string musicStoreCountry)
        {
            Stats.Set(StatType.MusicSetup, IsMusicSetup() ? 1 : 0, track: false);
            CheckMusicGift();
        }
    }
}
