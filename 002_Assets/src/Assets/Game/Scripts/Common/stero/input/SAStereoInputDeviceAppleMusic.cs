/*
 * Connects the stereo to the SAAppleMusic plugin, using either the application player or the
 * system player chosen at construction. Activate queues an initialising message, subscribes to
 * four plugin events and starts initialisation. From then on the plugin callbacks turn permission,
 * initialisation, playback-state and track-info changes into queued display events and a cached
 * playing flag. Buttons forward to plugin calls. When permission is missing, the display button
 * requests authorisation and opens the music picker after a one-shot callback. Deactivate removes
 * the handlers and pauses or stops playback, depending on the player.
 */
using SAAppleMusic_Unity;

namespace SAStereoNS
{
    public class SAStereoInputDeviceAppleMusic : SAStereoInputBase
    {
        /// <summary>
        /// Written only by PlaybackStateChanged, so it stays false until the plugin reports a
        /// playback state.
        /// </summary>
        private bool isPlaying;
        private readonly eDevicePlayer devicePlayer;
        
        public SAStereoInputDeviceAppleMusic(eDevicePlayer devicePlayer)
        {
            this.devicePlayer = devicePlayer;
        }
        
        /// <summary>
        /// With no argument, the input uses the system player.
        /// </summary>
        public SAStereoInputDeviceAppleMusic()
        {
            this.devicePlayer = eDevicePlayer.SYSTEM_PLAYER;
        }
        
        public eDevicePlayer DevicePlayer => devicePlayer;

        public override bool IsAvailable()
        {
            // Only available on iOS
            return UnityEngine.Application.platform == UnityEngine.RuntimePlatform.IPhonePlayer;
        }

        public override string InputNameId()
        {
            // The application player maps to the music-library id, and any other player value maps
            // to the ipod id.
            return devicePlayer == eDevicePlayer.APPLICATION_PLAYER ? "sastereo-music-library" : "sastereo-ipod";
        }

        public override void Activate()
        {
            base.Activate();
            
            UpdateUIDisplays(new SAStereoDisplayUpdateEventTextMessage()
            {
                textId = "sastereo-initialising"
            });
            
            Logger.LogCh("SAStereo", "SAStereoInputDeviceAppleMusic.Activate");
            
            // Removing each handler before adding it keeps one subscription even if Activate runs
            // twice without Deactivate.
            SAAppleMusic.OnAppleMusicPlaybackInfoChanged -= this.PlaybackInfoChanged;
            SAAppleMusic.OnAppleMusicPlaybackInfoChanged += this.PlaybackInfoChanged;
            
            // Listen for playback state changed so we can update our play/pause icons, etc
            SAAppleMusic.OnAppleMusicPlaybackStateChanged -= this.PlaybackStateChanged;
            SAAppleMusic.OnAppleMusicPlaybackStateChanged += this.PlaybackStateChanged;
            
            // Listen for initialisation Changed so we can update our UI
            SAAppleMusic.OnAppleMusicInitialisationChanged -= this.AppleMusicInitialisationChanged;
            SAAppleMusic.OnAppleMusicInitialisationChanged += this.AppleMusicInitialisationChanged;
            
            // Listen for state so we can update for player errors, etc
            SAAppleMusic.OnAppleMusicStateChanged -= this.AppleMusicStateChanged;
            SAAppleMusic.OnAppleMusicStateChanged += this.AppleMusicStateChanged;
            
            SAAppleMusic.InitialiseAppleMusic(0, devicePlayer);
        }
        
        private void AppleMusicStateChanged( 
                                            eIOSMusicLibraryStatus iosMusicStatus,
                                            eAppleMusicStatus appleMusicStatus,
                                            eStoreCountryCodeState storeCountryCodeState,
                                            string musicStoreCountry)
        {
            // Only the library status is used; the other three arguments are ignored, and statuses
            // not listed leave the display unchanged.
            switch (iosMusicStatus)
            {
                case eIOSMusicLibraryStatus.IOS_MUSIC_LIBRARY_AUTHORISATION_NOT_YET_DETERMINED:
                case eIOSMusicLibraryStatus.IOS_MUSIC_LIBRARY_AUTHORISATION_DENIED:
                    // Only textId is set, so buttonTextId keeps its empty default.
                    this.UpdateUIDisplays(new SAStereoDisplayUpdateEventTextAndButton()
                    {
                        textId = "sastereo-requestpermission"
                    });
                    break;
                // When access is granted, the selection prompt comes from
                // AppleMusicInitialisationChanged instead of from here.
                case eIOSMusicLibraryStatus.IOS_MUSIC_LIBRARY_AUTHORISATION_GRANTED:
                    // do nothing
                    break;
                case eIOSMusicLibraryStatus.IOS_MUSIC_LIBRARY_NOT_AVAILABLE:
                    this.UpdateUIDisplays(new SAStereoDisplayUpdateEventTextAndButton()
                    {
                        textId = "sastereo-music-library-permission-error"
                    });
                    break;
            }
        }

        public void AppleMusicInitialisationChanged(eAppleMusicInitialisationStatus initialisationStatus)
        {
            Logger.LogCh("SAStereo", "SAStereoInputDeviceAppleMusic.AppleMusicInitialisationChanged - ", initialisationStatus);
            // Only the COMPLETE status changes the display; any other status is just logged.
            if (initialisationStatus == eAppleMusicInitialisationStatus.COMPLETE)
            {
                // Reads the plugin's current library status, not a value passed in with this
                // callback.
                if (SAAppleMusic.IosMusicStatus == eIOSMusicLibraryStatus.IOS_MUSIC_LIBRARY_AUTHORISATION_GRANTED)  
                {                
                    this.UpdateUIDisplays(new SAStereoDisplayUpdateEventTextAndButton()
                    {
                        textId = "sastereo-selectmusic",
                        buttonTextId = "sastereo-select"
                    });
                }
                else
                {
                    this.UpdateUIDisplays(new SAStereoDisplayUpdateEventTextAndButton()
                    {
                        textId = "sastereo-requestpermission"
                    });
                }
            }
        }
        
        public override bool IsPlaying()
        {
            return this.isPlaying;
        }

        private void PlaybackStateChanged(ePlaybackState playbackState)
        {
            Logger.InfoCh("SAStereo", "PlaybackStateChanged", playbackState);
            
            // Only PLAYBACK_PLAYING counts as playing; every other state sets the flag to false.
            this.isPlaying = playbackState == ePlaybackState.PLAYBACK_PLAYING;
            // Raises the base class event so listeners can update their play and pause icons.
            TriggerPlaybackStateChanged(this.isPlaying);
        }
        
        private void PlaybackInfoChanged(string trackName, string trackArtist)
        {
            // Each track change replaces the display with the track, the artist and an
            // edit-playlist button; no sprite is set.
            SAStereoDisplayUpdateEventNowPlayingWithButton playingEvent = new SAStereoDisplayUpdateEventNowPlayingWithButton()
            {
                trackName = trackName,
                artist = trackArtist,
                buttonTextId = "sastereo-editplaylist"
            };
            this.UpdateUIDisplays(playingEvent);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            
            // Removes the same four handlers that Activate added.
            SAAppleMusic.OnAppleMusicPlaybackInfoChanged -= this.PlaybackInfoChanged;
            SAAppleMusic.OnAppleMusicPlaybackStateChanged -= this.PlaybackStateChanged;
            SAAppleMusic.OnAppleMusicInitialisationChanged -= this.AppleMusicInitialisationChanged;
            SAAppleMusic.OnAppleMusicStateChanged -= this.AppleMusicStateChanged;
            
            // The application player is paused, the system player stops third-party audio, and any
            // other value does neither.
            if (devicePlayer == eDevicePlayer.APPLICATION_PLAYER)
                SAAppleMusic.Pause();
            else if (devicePlayer == eDevicePlayer.SYSTEM_PLAYER)
                SAAppleMusic.StopThirdPartyAudio();
        }

        public override void PlayPauseButtonPressed()
        {
            // Chooses the action from the cached flag; the new state arrives later through
            // PlaybackStateChanged.
            if (this.isPlaying)
            {
                SAAppleMusic.Pause();
            }
            else
            {
                SAAppleMusic.Resume();
            }
        }
        
        public override void SkipBackButtonPressed()
        {
            SAAppleMusic.PreviousTrack();
        }
        
        public override void SkipNextButtonPressed()
        {
            SAAppleMusic.NextTrack();
        }
        
        public override void Tick(float deltaTime)
        {
            base.Tick(deltaTime);
        }
        
        public override void DisplayButtonPressed()
        {
            // With access already granted, the picker opens directly.
            if (SAAppleMusic.IosMusicStatus == eIOSMusicLibraryStatus.IOS_MUSIC_LIBRARY_AUTHORISATION_GRANTED)
            {
                SAAppleMusic.PickMusicFromLibrary(this.devicePlayer);
            }
            else
            {
                // Declared before it is assigned, so the lambda can refer to itself when it
                // unsubscribes.
                SAAppleMusic.AppleMusicStateChanged listener = null;
                listener = (iosStatus, appleMusicStatus, countryCode, musicStoreCountry) =>
                {
                    // Opens the picker only if nothing is playing and access is now granted. The
                    // listener removes itself after the first state change, whatever the outcome.
                    if (this.isPlaying == false && iosStatus == eIOSMusicLibraryStatus.IOS_MUSIC_LIBRARY_AUTHORISATION_GRANTED)
                    {
                        SAAppleMusic.PickMusicFromLibrary(this.devicePlayer);
                    }
                    
                    SAAppleMusic.OnAppleMusicStateChanged -= listener;
                };
                
                // Subscribes before the request so a state change raised by the request is not
                // missed.
                SAAppleMusic.OnAppleMusicStateChanged += listener;
            
                SAAppleMusic.RequestMusicLibraryAuthorisation(this.devicePlayer);
            }
        }
        
        public override bool RemoveAfterChange()
        {
            return false;
        }

        public override void ApplicationPaused() { }
        
        public override void ApplicationResumed() { }
    }
}
