/*
 * Shows the radio's current track, artist and station icon, and passes next, previous and
 * play/pause presses on to App.Instance.RadioManager. Start fills the labels from the current
 * track and station before subscribing to change events, and OnDestroy unsubscribes them. Each
 * button handler calls the manager, then refreshes the play/pause sprite and plays that button's
 * pop animation.
 */
using UnityEngine;
using UnityEngine.UI;
using static Radio;
using pelvotro.pangolin.events;
using pelvotro.unityui;

    public class RadioWidget : MonoBehaviour
    {
        public Text RadioTrack;
        public Text RadioArtist;
        public Image RadioStationIcon;

        public Sprite Play;
        public Sprite Pause;
        public Image PlayPauseButton;

		public Pop NextPop;
		public Pop PrevPop;
		public Pop PlayPop;

		protected void Start()
        {
            // Filled before subscribing, so the widget shows the current state even if no change
            // event fires.
            TrackChanged(App.Instance.RadioManager.CurrentTrack);
            StationChanged(App.Instance.RadioManager.CurrentStation);

            App.Instance.RadioManager.OnTrackChanged.AddListener(this.TrackChanged);
            App.Instance.RadioManager.OnStationChanged.AddListener(this.StationChanged);
        }

        protected void OnDestroy()
        {
            App.Instance.RadioManager.OnTrackChanged.RemoveListener(this.TrackChanged);
            App.Instance.RadioManager.OnStationChanged.RemoveListener(this.StationChanged);
        }

        public void Radio_Next()
        {
            App.Instance.RadioManager.NextTrack();

            // Read after the manager call so that the sprite matches the state the call leaves
            // behind.
            UpdatePlayPauseButtonState();

			NextPop.PopBegin(true);
        }
        public void Radio_Prev()
        {
            App.Instance.RadioManager.PrevTrack();

            UpdatePlayPauseButtonState();

			PrevPop.PopBegin(true);
        }
        public void Radio_Play()
        {
            App.Instance.RadioManager.PlayPause();

            UpdatePlayPauseButtonState();

			PlayPop.PopBegin(true);
        }

        private void UpdatePlayPauseButtonState()
        {
            // Shows the Play sprite while paused and the Pause sprite while playing.
            PlayPauseButton.sprite = App.Instance.RadioManager.IsPaused ? this.Play : this.Pause;
        }

        private void TrackChanged(Radio.Track track)
        {
            // A null track leaves the current labels unchanged, and each label is optional.
            if (track == null)
                return;

            if (RadioTrack != null)
            {
                RadioTrack.text = track.Name;
            }

            if (RadioArtist != null)
            {
                RadioArtist.text = track.Artist;
            }
        }

        private void StationChanged(Station station)
        {
            if (station == null)
                return;

            if (RadioStationIcon != null)
            {
                RadioStationIcon.sprite = station.Icon;
            }
        }
    }
