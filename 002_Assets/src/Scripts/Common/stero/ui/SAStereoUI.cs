/*
 * Drives the stereo panel. Start shows an initialising message and registers with
 * SAStereo.Instance; if no instance exists yet, a coroutine retries once a second until
 * registration succeeds. The stereo pushes display events into UpdateDisplay, which dispatches on
 * the event's runtime type. Each handler activates exactly one of four root objects, fills that
 * panel's labels and sets the play/pause icons from stereo.IsPlaying. Button handlers forward to
 * the stereo and then refresh the icons. OnDestroy stops the retry coroutine and deregisters, so
 * the stereo no longer holds this destroyed view.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SAStereoNS {
    public class SAStereoUI : MonoBehaviour, iStereoUI {
        /// <summary>
        /// Each value corresponds to one of the four root objects switched by SetDisplayType.
        /// </summary>
        private enum eDisplayState { SONG_DETAILS, SONG_DETAILS_WITH_BUTTON, TEXT_DETAILS, TEXT_AND_BUTTON }

        [SerializeField] private GameObject SongDetailsRoot;
        [SerializeField] private Text      SongDetails_RadioTrackLabel;
        [SerializeField] private Text      SongDetails_RadioArtist;
        [SerializeField] private Image     SongDetails_RadioStationIcon;

        [SerializeField] private GameObject TextDetailsRoot;
        [SerializeField] private Text       TextDetails_Label;

        [SerializeField] private GameObject TextAndButtonRoot;
        [SerializeField] private Text       TextAndButton_Label;
        [SerializeField] private Text       TextAndButton_ButtonLabel;

        [SerializeField] private GameObject SongDetailsWithButtonRoot;
        [SerializeField] private Text       SongDetailsWithButton_RadioTrackLabel;
        [SerializeField] private Text       SongDetailsWithButton_RadioArtist;
        [SerializeField] private Text       SongDetailsWithButton_ButtonText;

        [SerializeField] private Button SourceButton;

        [SerializeField] private Button TogglingPlayButton;
        [SerializeField] private Button TogglingPauseButton;

        [SerializeField] private GameObject ControlsDisabled;
        [SerializeField] private GameObject ControlsEnabled;

        [SerializeField] private GameObject AppleMusicInputButtonImage;
        [SerializeField] private GameObject InGameMusicInputButtonImage;

        /// <summary>
        /// Null until registration succeeds; every handler that uses it checks for null first.
        /// </summary>
        private SAStereo stereo;

        /// <summary>
        /// Kept so OnDestroy can stop the retry loop if the object is destroyed before a stereo
        /// appears.
        /// </summary>
        private Coroutine checkForStereoCoroutine;

        private eDisplayState displayState;
        
        private void Start()
        {
            // Runs before registration, so the panel shows text even if no stereo exists yet.
            ShowInitialising();
            
            stereo = RegisterStereo();

            if (stereo == null)
            {
                // The coroutine starts only when the first lookup fails.
                checkForStereoCoroutine = this.StartCoroutine(CheckForStereo());
            }
        }

        private void OnDestroy()
        {
            if (checkForStereoCoroutine != null)
            {
                this.StopCoroutine(checkForStereoCoroutine);
                checkForStereoCoroutine = null;
            }
            
            if (stereo != null)
            {
                stereo.DeregisterUI(this);
            }
        }
        
        private SAStereo RegisterStereo()
        {
            // RegisterUI is called only when an instance is found; otherwise the method returns
            // null with no side effects.
            SAStereo stereo = SAStereo.Instance;
            if (stereo != null)
            {
                stereo.RegisterUI(this);
                return stereo;
            }
            return null;
        }
        
        private System.Collections.IEnumerator CheckForStereo()
        {
            // Tries at once, then every second. If the instance appears 2.5 seconds after Start,
            // the attempts at 0 and 1 and 2 seconds fail and registration happens at about 3
            // seconds.
            while (stereo == null)
            {
                stereo = RegisterStereo();
                
                if (stereo == null)
                {
                    yield return new WaitForSeconds(1);
                }
            }

            // Clears the handle once registered, so OnDestroy has no finished coroutine to stop.
            checkForStereoCoroutine = null;
        }

        public void SetInputs(System.Collections.Generic.List<string> inputNames)
        {
            if (SourceButton != null)
            {
                // The source button is usable only with two or more inputs; a null list or a
                // single input disables it.
                SourceButton.interactable = inputNames != null && inputNames.Count > 1;
            }
        }

        public void SetCurrentInput(iSAStereoInput input)
        {
            // The first image shows exactly when the input is SAStereoInputAppMusic; any other
            // input, including null, shows the second.
            bool isAppleMusic = input is SAStereoInputAppMusic;
            GameObjectUtils.SetActiveIfExists(this.AppleMusicInputButtonImage, isAppleMusic);
            GameObjectUtils.SetActiveIfExists(this.InGameMusicInputButtonImage, !isAppleMusic);
        }

        /// <summary>
        /// Selects which Root object is visible based on the requested display type.
        /// </summary>
        private void SetDisplayType(eDisplayState displayState)
        {
            // Each case turns on one root and turns off the other three, so only one panel is
            // visible at a time.
            switch (displayState)
            {
                case eDisplayState.SONG_DETAILS:
                    GameObjectUtils.SetActiveIfExists(this.SongDetailsRoot, true);
                    GameObjectUtils.SetActiveIfExists(this.TextDetailsRoot, false);
                    GameObjectUtils.SetActiveIfExists(this.TextAndButtonRoot, false);
                    GameObjectUtils.SetActiveIfExists(this.SongDetailsWithButtonRoot, false);
                    break;
                case eDisplayState.SONG_DETAILS_WITH_BUTTON:
                    GameObjectUtils.SetActiveIfExists(this.SongDetailsRoot, false);
                    GameObjectUtils.SetActiveIfExists(this.TextDetailsRoot, false);
                    GameObjectUtils.SetActiveIfExists(this.TextAndButtonRoot, false);
                    GameObjectUtils.SetActiveIfExists(this.SongDetailsWithButtonRoot, true);
                    break;
                case eDisplayState.TEXT_DETAILS:
                    GameObjectUtils.SetActiveIfExists(this.SongDetailsRoot, false);
                    GameObjectUtils.SetActiveIfExists(this.TextDetailsRoot, true);
                    GameObjectUtils.SetActiveIfExists(this.TextAndButtonRoot, false);
                    GameObjectUtils.SetActiveIfExists(this.SongDetailsWithButtonRoot, false);
                    break;
                case eDisplayState.TEXT_AND_BUTTON:
                    GameObjectUtils.SetActiveIfExists(this.SongDetailsRoot, false);
                    GameObjectUtils.SetActiveIfExists(this.TextDetailsRoot, false);
                    GameObjectUtils.SetActiveIfExists(this.TextAndButtonRoot, true);
                    GameObjectUtils.SetActiveIfExists(this.SongDetailsWithButtonRoot, false);
                    break;
            }
        }

        private void SetTextDetailsLabel(string text)
        {
            if (TextDetails_Label != null)
            {
                TextDetails_Label.text = text;
            }
        }

        public void ShowInitialising()
        {
            this.SetDisplayType(eDisplayState.TEXT_DETAILS);
            // The text is passed as an id, which UpdateDisplayForEvent translates through
            // Lang.SetTran.
            UpdateDisplayForEvent(new SAStereoDisplayUpdateEventTextMessage
            {
                textId = "sastereo-initialising" 
            });
        }
        
        private void UpdateDisplayForEvent(SAStereoDisplayUpdateEventNowPlaying nowPlayingEvent)
        {
            if (nowPlayingEvent == null)
                return;
            
            // The icons show not playing while no stereo is registered.
            this.UpdatePlayingState(stereo != null ? stereo.IsPlaying() : false);
            this.SetDisplayType(eDisplayState.SONG_DETAILS);

            if (SongDetails_RadioTrackLabel != null)
            {
                SongDetails_RadioTrackLabel.text = nowPlayingEvent.trackName;
            }
            if (SongDetails_RadioArtist != null)
            {
                SongDetails_RadioArtist.text = nowPlayingEvent.artist;
            }
            if (SongDetails_RadioStationIcon != null)
            {
                // For SAStereoInputAppMusic events this is the station's icon.
                SongDetails_RadioStationIcon.sprite = nowPlayingEvent.sprite;
            }
        }

        private void UpdateDisplayForEvent(SAStereoDisplayUpdateEventNowPlayingWithButton nowPlayingEventWithButton)
        {
            if (nowPlayingEventWithButton == null)
                return;
            
            
            this.UpdatePlayingState(stereo != null ? stereo.IsPlaying() : false);
            this.SetDisplayType(eDisplayState.SONG_DETAILS_WITH_BUTTON);

            if (SongDetailsWithButton_RadioTrackLabel != null)
            {
                SongDetailsWithButton_RadioTrackLabel.text = nowPlayingEventWithButton.trackName;
            }
            if (SongDetailsWithButton_RadioArtist != null)
            {
                SongDetailsWithButton_RadioArtist.text = nowPlayingEventWithButton.artist;
            }
            if (SongDetailsWithButton_ButtonText != null)
            {
                // The button label is translated from its id, while the track and artist text are
                // shown as given.
                Lang.SetTran(SongDetailsWithButton_ButtonText, nowPlayingEventWithButton.buttonTextId);
            }
        }

        public void UpdatePlayingState(bool isPlaying)
        {
            GameObjectUtils.SetActiveIfExists(TogglingPlayButton, !isPlaying);
            GameObjectUtils.SetActiveIfExists(TogglingPauseButton, isPlaying);
        }

        private void UpdateDisplayForEvent(SAStereoDisplayUpdateEventTextMessage textEvent)
        {
            if (textEvent == null)
                return;
            
            this.UpdatePlayingState(stereo != null ? stereo.IsPlaying() : false);
            this.SetDisplayType(eDisplayState.TEXT_DETAILS);

            if (TextDetails_Label != null)
            {
                // The textId is translated through Lang.SetTran rather than shown as raw text.
                Lang.SetTran(TextDetails_Label, textEvent.textId);
            }
        }

        public void UpdateDisplayForEvent(SAStereoDisplayUpdateEventTextAndButton textAndButtonEvent)
        {
            if (textAndButtonEvent == null)
                return;
            
            this.UpdatePlayingState(stereo != null ? stereo.IsPlaying() : false);
            this.SetDisplayType(eDisplayState.TEXT_AND_BUTTON);

            if (TextAndButton_Label != null)
            {
                Lang.SetTran(TextAndButton_Label, textAndButtonEvent.textId);
            }
            
            if (TextAndButton_ButtonLabel != null)
            {
                // Inputs that leave buttonTextId empty still have this label set through
                // Lang.SetTran with an empty id.
                Lang.SetTran(TextAndButton_ButtonLabel, textAndButtonEvent.buttonTextId);
            }
        }

        /// <summary>
        /// The four event types are separate subclasses of the base, so each matches only its own
        /// branch. A null or unrecognised event changes nothing.
        /// </summary>
        public void UpdateDisplay(SAStereoDisplayUpdateEventBase updateEvent)
        {
            if (updateEvent is SAStereoDisplayUpdateEventNowPlaying)
            {
                UpdateDisplayForEvent((SAStereoDisplayUpdateEventNowPlaying)updateEvent);
            }
            else if (updateEvent is SAStereoDisplayUpdateEventTextMessage)
            {
                UpdateDisplayForEvent((SAStereoDisplayUpdateEventTextMessage)updateEvent);
            }
            else if (updateEvent is SAStereoDisplayUpdateEventTextAndButton)
            {
                UpdateDisplayForEvent((SAStereoDisplayUpdateEventTextAndButton)updateEvent);
            }
            else if (updateEvent is SAStereoDisplayUpdateEventNowPlayingWithButton)
            {
                UpdateDisplayForEvent((SAStereoDisplayUpdateEventNowPlayingWithButton)updateEvent);
            }
        }

        /// <summary>
        /// Sets untranslated text and leaves the play/pause icons unchanged, unlike the event
        /// handlers.
        /// </summary>
        public void ShowText(string text)
        {
            SetDisplayType(eDisplayState.TEXT_DETAILS);
            SetTextDetailsLabel(text);
        }

        public void PlayPauseButtonPressed()
        {
            if (stereo != null)
            {
                stereo.PlayPauseButtonPressed();
                // The icons reflect whatever IsPlaying reports right after the call; inputs that
                // learn their state through later callbacks update through other paths.
                this.UpdatePlayingState(stereo.IsPlaying());
            }
        }
        
        public void SkipBackButtonPressed()
        {
            if (stereo != null)
            {
                stereo.SkipBackButtonPressed();
                this.UpdatePlayingState(stereo.IsPlaying());
            }
        }
        
        public void SkipNextButtonPressed()
        {
            if (stereo != null)
            {
                stereo.SkipNextButtonPressed();
                this.UpdatePlayingState(stereo.IsPlaying());
            }
        }
        
        public void DisplayButtonPressed()
        {
            if (stereo != null)
            {
                stereo.DisplayButtonPressed();
                this.UpdatePlayingState(stereo.IsPlaying());
            }
        }

        public void InputButtonPressed()
        {
            if (stereo != null)
            {
                stereo.InputButtonPressed();
                // Refreshes the icons from whichever input is current after the press.
                this.UpdatePlayingState(stereo.IsPlaying());
            }
        }

        /// <summary>
        /// Shows the enabled controls or the disabled placeholder, never both.
        /// </summary>
        public void SetControls(bool enableControls) {
            GameObjectUtils.SetActiveIfExists(ControlsEnabled, enableControls);
            GameObjectUtils.SetActiveIfExists(ControlsDisabled, !enableControls);
        }
    }
}
