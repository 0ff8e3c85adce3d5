/*
 * Wraps native iOS music functions behind static methods, cached status fields and events.
 * InitialiseAppleMusic or one of the Request methods passes a feature bitmask and
 * AppleMusicStatusCallback to the native side. When the native side calls back, the statuses are
 * cached, the playback-state and playback-info callbacks are registered at most once each, the
 * initialisation status becomes COMPLETE, and listeners are notified. Later native callbacks
 * update the cached playback state and track info and raise the matching events, which the static
 * properties then expose. Off iOS, most methods do nothing and the cached fields keep their
 * starting values.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;
using AOT;

namespace SAAppleMusic_Unity
{
    public class SAAppleMusic : MonoBehaviour
    {
        /// <summary>
        /// Bit flags OR-ed into the featuresRequired int sent to the native side. Each value is a
        /// separate bit, so any combination can be expressed without overlap.
        /// </summary>
        public enum eFeaturesRequired
        {
            IOS_MUSIC_LIBRARY_AUTHORISATION = 0x1,
            APPLE_MUSIC_SUBSCRIPTION_STATUS = 0x02,
            MUSIC_STORE_COUNTRY_CODE        = 0x4,
        };

        private static eAppleMusicInitialisationStatus initialisationStatus;
        private static eIOSMusicLibraryStatus iosMusicStatus;
        private static eAppleMusicStatus appleMusicStatus;
        /// <summary>
        /// Starts in the unknown-error state so readers get a defined value before any native
        /// callback arrives. The other enum fields start at their zero values.
        /// </summary>
        private static eStoreCountryCodeState storeCountryCodeStatus = eStoreCountryCodeState.STORE_COUNTRY_ERROR_UNKNOWN;
        private static string musicStoreCountry = string.Empty;
        private static ePlaybackState playbackState;
        private static string nowPlayingTrackName = string.Empty;
        private static string nowPlayingArtist = string.Empty;

        /// <summary>
        /// Each guard makes its native registration happen at most once, even though the status
        /// callback can fire again after every initialise or request call.
        /// </summary>
        private static bool playbackStateRegistered = false;
        private static bool playbackInfoRegistered = false;

        /// <summary>
        /// 0x1 | 0x2 | 0x4 = 7, which asks for every feature in one call.
        /// </summary>
        public const int ALL_FEATURES_REQUIRED = (int)(eFeaturesRequired.IOS_MUSIC_LIBRARY_AUTHORISATION | eFeaturesRequired.APPLE_MUSIC_SUBSCRIPTION_STATUS | eFeaturesRequired.MUSIC_STORE_COUNTRY_CODE);

        public delegate void AppleMusicStateChanged(eIOSMusicLibraryStatus iosMusicStatus, eAppleMusicStatus appleMusicStatus, eStoreCountryCodeState storeCountryCodeState, string musicStoreCountry);
        public delegate void AppleMusicPlaybackStateChanged(ePlaybackState playbackState);
        public delegate void AppleMusicPlaybackInfoChanged(string trackName, string trackArtist);
        public delegate void AppleMusicInitialisationChanged(eAppleMusicInitialisationStatus initialisationStatus);

        /// <summary>
        /// Raised only from the private callbacks and SetInitialisationStatus, after the static
        /// fields have been updated. Handlers can read either the event arguments or the
        /// properties.
        /// </summary>
        public static event AppleMusicStateChanged OnAppleMusicStateChanged;
        public static event AppleMusicPlaybackStateChanged OnAppleMusicPlaybackStateChanged;
        public static event AppleMusicPlaybackInfoChanged OnAppleMusicPlaybackInfoChanged;
        public static event AppleMusicInitialisationChanged OnAppleMusicInitialisationChanged;

        //Callbacks from iOS
        private delegate void SAAppleMusicStatusCallback(int iosMusicStatus, int appleMusicStatus, int storeCountryCodeState, string musicStoreCountry);
        /// <summary>
        /// The native-facing signatures carry plain ints, so the native side can pass raw enum
        /// values. The managed callbacks cast them back.
        /// </summary>
        private delegate void SAAppleMusicPlaybackStateCallback(int playbackState);
        private delegate void SAAppleMusicPlaybackInfoCallback(string trackName, string artistName);

        //iOS DLL Calls
        [DllImport("__Internal")]
        private static extern void SAStereo_checkAppleMusicAvailableWithCallback(int featuresRequired, SAAppleMusicStatusCallback callback);

        /// <summary>
        /// Takes the same bitmask as the check call, plus an eDevicePlayer. Every caller in this
        /// class passes AppleMusicStatusCallback, so the cached statuses are filled from its reply.
        /// </summary>
        [DllImport("__Internal")]
        private static extern void SAStereo_initialiseAppleMusicWithCallback(int featuresRequired, SAAppleMusicStatusCallback callback, eDevicePlayer devicePlayer);

        [DllImport("__Internal")]
        private static extern void SAStereo_playPlaylist(string playlistID, bool shuffle);

        [DllImport("__Internal")]
        private static extern void SAStereo_showPlaylistInMusicApp(string playlistID);

        [DllImport("__Internal")]
        private static extern void SAStereo_pause();

        [DllImport("__Internal")]
        private static extern void SAStereo_stop();

        [DllImport("__Internal")]
        private static extern void SAStereo_resume();

        [DllImport("__Internal")]
        private static extern void SAStereo_nextTrack();

        [DllImport("__Internal")]
        private static extern void SAStereo_previousTrack();

        [DllImport("__Internal")]
        private static extern void SAStereo_registerForPlaybackInfoChanges(SAAppleMusicPlaybackInfoCallback callback);

        [DllImport("__Internal")]
        private static extern void SAStereo_registerForPlaybackStateChanges(SAAppleMusicPlaybackStateCallback callback);

        [DllImport("__Internal")]
        private static extern void SAStereo_pickMusicFromLibrary(bool downloadedSongsOnly, bool shuffle, eDevicePlayer devicePlayer);

        [DllImport("__Internal")]
        private static extern eDeviceMusicState SAStereo_getDeviceMusicState();

        [DllImport("__Internal")]
        private static extern void SAStereo_stopThirdPartyAudio();

        [DllImport("__Internal")]
        private static extern void SAStereo_fetchPlayerInfo();

        [DllImport("__Internal")]
        private static extern void SAStereo_fetchPlayerState();

        [DllImport("__Internal")]
        private static extern bool SAStereo_isMediaPickerActive();

        /// <summary>
        /// MonoPInvokeCallback lets an AOT-compiled static method be handed to native code as a
        /// function pointer. Native callbacks on iOS need it.
        /// </summary>
        [MonoPInvokeCallback(typeof( SAAppleMusicStatusCallback))]
        private static void AppleMusicStatusCallback(int _iosMusicStatus, int _appleMusicStatus, int _storeCountryCodeStatus, string _musicStoreCountry) {
            iosMusicStatus = (eIOSMusicLibraryStatus)_iosMusicStatus;
            appleMusicStatus = (eAppleMusicStatus)_appleMusicStatus;
            storeCountryCodeStatus = (eStoreCountryCodeState)_storeCountryCodeStatus;
            musicStoreCountry = _musicStoreCountry;

            // Playback-state registration does not depend on authorisation, but playback-info
            // registration below requires library authorisation to be granted. If a first callback
            // arrives without permission and a later one with it, info is registered on that later
            // call.
            if (!playbackStateRegistered) {
                SAStereo_registerForPlaybackStateChanges(AppleMusicPlaybackStateCallback);
                playbackStateRegistered = true;
            }

            if (iosMusicStatus == eIOSMusicLibraryStatus.IOS_MUSIC_LIBRARY_AUTHORISATION_GRANTED && !playbackInfoRegistered) {
                SAStereo_registerForPlaybackInfoChanges(AppleMusicPlaybackInfoCallback);
                playbackInfoRegistered = true;
            }

            // Set before OnAppleMusicStateChanged is raised, so state listeners reading
            // InitialisationStatus already see COMPLETE. Repeated callbacks do not re-raise the
            // initialisation event, because SetInitialisationStatus only fires when the value
            // changes.
            SetInitialisationStatus(eAppleMusicInitialisationStatus.COMPLETE);

            // Comes after the state-callback registration above, so the registration is already in
            // place when the fetch is requested.
            SAStereo_fetchPlayerState();

            if (OnAppleMusicStateChanged != null) {
                OnAppleMusicStateChanged(iosMusicStatus, appleMusicStatus, storeCountryCodeStatus, musicStoreCountry);
            }

            // Uses the same condition as the info-callback registration, so info is fetched only
            // when a handler for it can exist.
            if (iosMusicStatus == eIOSMusicLibraryStatus.IOS_MUSIC_LIBRARY_AUTHORISATION_GRANTED) {
                SAStereo_fetchPlayerInfo();
            }
        }

        [MonoPInvokeCallback(typeof( SAAppleMusicPlaybackStateCallback))]
        private static void AppleMusicPlaybackStateCallback(int _playbackState) {
            playbackState = (ePlaybackState)_playbackState;

            if (OnAppleMusicPlaybackStateChanged != null) {
                OnAppleMusicPlaybackStateChanged(playbackState);
            }

            // Every playback state change also requests track info when authorised, so the name
            // and artist are refreshed along with the state.
            if (iosMusicStatus == eIOSMusicLibraryStatus.IOS_MUSIC_LIBRARY_AUTHORISATION_GRANTED) {
                SAStereo_fetchPlayerInfo();
            }
        }

        [MonoPInvokeCallback(typeof( SAAppleMusicPlaybackInfoCallback))]
        private static void AppleMusicPlaybackInfoCallback(string _trackName, string _artistName) {
            // Overwrites the previous track and artist with whatever the native side sent.
            nowPlayingTrackName = _trackName;
            nowPlayingArtist = _artistName;

            if (OnAppleMusicPlaybackInfoChanged != null) {
                OnAppleMusicPlaybackInfoChanged(nowPlayingTrackName, nowPlayingArtist);
            }
        }

        /// <summary>
        /// Raises the event only when the value changes. For example, two calls with COMPLETE raise
        /// it once.
        /// </summary>
        private static void SetInitialisationStatus(eAppleMusicInitialisationStatus _initialisationStatus) {
            if (_initialisationStatus != initialisationStatus) {
                initialisationStatus = _initialisationStatus;

                if (OnAppleMusicInitialisationChanged != null) {
                    OnAppleMusicInitialisationChanged(_initialisationStatus);
                }
            }
        }

        #region instance accessors

        /// <summary>
        /// Gets the current status of the Music initialisation system.
        /// </summary>
        public static eAppleMusicInitialisationStatus InitialisationStatus {
            get { return initialisationStatus; }
        }

        /// <summary>
        /// Gets the current status of the Apple Music initialisation
        /// </summary>
        public static eIOSMusicLibraryStatus IosMusicStatus {
            get { return iosMusicStatus; }
        }

        /// <summary>
        /// Gets the current status of the Apple Music initialisation
        /// </summary>
        public static eAppleMusicStatus AppleMusicStatus {
            get { return appleMusicStatus; }
        }

        /// <summary>
        /// Gets the current status of the Apple Music initialisation
        /// </summary>
        public static eStoreCountryCodeState StoreCountryCodeStatus {
            get { return storeCountryCodeStatus; }
        }

        /// <summary>
        /// Gets the current status of the Apple Music initialisation
        /// </summary>
        public static string MusicStoreCountry {
            get { return musicStoreCountry; }
        }

        /// <summary>
        /// Gets the current status of the playback state. i.e is the user playing music at the moment?
        /// </summary>
        public static ePlaybackState PlaybackState {
            get { return playbackState; }
        }

        /// <summary>
        /// Gets the current Track Name?
        /// </summary>
        public static string NowPlayingTrackName {
            get { return nowPlayingTrackName; }
        }

        /// <summary>
        /// Gets the current artist?
        /// </summary>
        public static string NowPlayingArtist {
            get { return nowPlayingArtist; }
        }

        /// <summary>
        /// On iOS the status stays INITIALISING until AppleMusicStatusCallback sets COMPLETE. On
        /// other platforms it goes from INITIALISING to COMPLETE at once, raising the event twice,
        /// and the music statuses keep their defaults.
        /// </summary>
        public static void InitialiseAppleMusic(int featuresRequired, eDevicePlayer devicePlayer) {
            SetInitialisationStatus(eAppleMusicInitialisationStatus.INITIALISING);

            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                SAStereo_initialiseAppleMusicWithCallback(featuresRequired, AppleMusicStatusCallback, devicePlayer);
            }
            else {
                SetInitialisationStatus(eAppleMusicInitialisationStatus.COMPLETE);
            }
        }

        /// <summary>
        /// Asks only for the library-authorisation bit (0x1). Unlike InitialiseAppleMusic, it does
        /// not set INITIALISING first; the status becomes COMPLETE when the callback arrives.
        /// </summary>
        public static void RequestMusicLibraryAuthorisation(eDevicePlayer devicePlayer)
        {
            SAStereo_initialiseAppleMusicWithCallback((int)eFeaturesRequired.IOS_MUSIC_LIBRARY_AUTHORISATION, AppleMusicStatusCallback, devicePlayer);
        }

        public static void RequestAppleMusicSubscriptionStatusAuthorisation(eDevicePlayer devicePlayer)
        {
            // Mask 0x1 | 0x2 = 3: library authorisation plus subscription status.
            SAStereo_initialiseAppleMusicWithCallback((int)(eFeaturesRequired.IOS_MUSIC_LIBRARY_AUTHORISATION | eFeaturesRequired.APPLE_MUSIC_SUBSCRIPTION_STATUS), AppleMusicStatusCallback, devicePlayer);
        }

        /// <summary>
        /// One-shot handler that unsubscribes itself first, so it reacts only to the next state
        /// change. It opens the configured upsell URL only when Apple Music is not available and
        /// the config has a non-empty URL. Otherwise it logs the status together with the URL, or
        /// "NULL CONFIG" when the config is missing.
        /// </summary>
        private static void UpsellCallback(eIOSMusicLibraryStatus iosMusicStatus, eAppleMusicStatus appleMusicStatus, eStoreCountryCodeState storeCountryCodeState, string musicStoreCountry)
        {
			OnAppleMusicStateChanged -= UpsellCallback;
			var musicConfig = GameConfigHandler.Instance.Data.MusicConfig;
			if (appleMusicStatus == eAppleMusicStatus.APPLE_MUSIC_NOT_AVAILABLE
				&& musicConfig != null
				&& !String.IsNullOrEmpty(musicConfig.AppleMusicUpsellUrl))
			{
				Logger.LogCh("SAStereo", "Opening upsell URL", musicConfig.AppleMusicUpsellUrl);
				Application.OpenURL(musicConfig.AppleMusicUpsellUrl);
			}
			else
			{
				Logger.LogCh("SAStereo", "Upsell callback. status:", appleMusicStatus.ToString("G"), musicConfig != null ? musicConfig.AppleMusicUpsellUrl : "NULL CONFIG");
			}
        }

        /// <summary>
        /// Subscribes before making the request, so the handler is attached by the time the status
        /// callback raises the event. The application player is always the one used here.
        /// </summary>
        public static void RequestAppleMusicAuthOrUpsell()
        {
            OnAppleMusicStateChanged += UpsellCallback;
            RequestAppleMusicSubscriptionStatusAuthorisation(eDevicePlayer.APPLICATION_PLAYER);
        }

        /// <summary>
        /// This and the playback controls below forward to the native side only on iOS and are
        /// no-ops elsewhere.
        /// </summary>
        public static void PlayPlaylist(string playlistID, bool shuffle)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                SAStereo_playPlaylist(playlistID, shuffle);
            }
        }

        public static void ShowPlaylistInMusicApp(string playlistID)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                SAStereo_showPlaylistInMusicApp(playlistID);
            }
        }

        public static void Pause()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                SAStereo_pause();
            }
        }

        public static void Stop()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                SAStereo_stop();
            }
        }

        public static void Resume()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                SAStereo_resume();
            }
        }

        public static void NextTrack()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                SAStereo_nextTrack();
            }
        }

        public static void PreviousTrack()
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                SAStereo_previousTrack();
            }
        }

        public static void PickMusicFromLibrary(eDevicePlayer devicePlayer)
        {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                // The native picker is always called with downloadedSongsOnly false and shuffle
                // true; only the player is chosen by the caller.
                SAStereo_pickMusicFromLibrary(false, true, devicePlayer);
            }
        }

        /// <summary>
        /// Off iOS, returns NOT_PLAYING so callers still get a defined state.
        /// </summary>
        public static eDeviceMusicState GetDeviceMusicState() {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                return SAStereo_getDeviceMusicState();
            } else {
                return eDeviceMusicState.NOT_PLAYING;
            }
        }

        public static void StopThirdPartyAudio() {
            if (Application.platform == RuntimePlatform.IPhonePlayer) {
                SAStereo_stopThirdPartyAudio();
            }
        }

        public static bool IsMediaPickerActive() {
            // Short-circuit evaluation means the native function is called only on iOS; elsewhere
            // the result is false.
            return Application.platform == RuntimePlatform.IPhonePlayer && SAStereo_isMediaPickerActive();
        }
        #endregion

    }
}
