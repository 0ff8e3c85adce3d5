/*
 * Drives the radio through its UI handlers and checks the sound events posted to EventManager,
 * which keeps them in order in Posted. A track change is expected to post static, stop the old
 * track's event and play the new one, and a station change posts the same sequence and fires
 * OnStationChanged. The second test sets the reported platform to iPhone before booting so that
 * the stereo drives playback, and restores the platform afterwards.
 */
using System.Collections.Generic;
using System.Linq;
using Fabric;
using Pangolin.Tests.Support;
using SAStereoNS;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace Pangolin.Tests.Services
{
    // The radio App.Start set up from the start program's Radio prefab (two stations of two tracks), on the Fabric
    // stand-in, which keeps the events it was sent; on iOS the stereo plays the same stations. Taps are the radio widget's
    // and the stereo's handlers.
    public class RadioTests
    {
        /// <summary>
        /// Returns the last count posted events, in order, so that a change's whole sequence can be
        /// compared.
        /// </summary>
        static IEnumerable<string> LastPosted(int count) { return EventManager.Instance.Posted.Skip(EventManager.Instance.Posted.Count - count); }

        /// <summary>
        /// Any logged exception fails the test even when every assertion has passed.
        /// </summary>
        static void NoExceptions(BootedGame game) { Assert.DoesNotContain(game.Log, line => line.Contains("Exception: ")); }

        [Fact]
        public void TheRadioWidgetsNextAndPreviousChangeTheTrackAndAStationChangePlaysTheOtherStation()
        {
            using (var game = new BootedGame("radio"))
            {
                var radio = game.App.RadioManager;
                var widget = game.App.RadioView.GetComponent<RadioWidget>();
                var station = radio.CurrentStation;
                var first = radio.CurrentTrack;

                // Next keeps the station, moves to another track and updates the widget's labels.
                widget.Radio_Next();
                Assert.Same(station, radio.CurrentStation);
                Assert.NotSame(first, radio.CurrentTrack);
                Assert.Equal((radio.CurrentTrack.Name, radio.CurrentTrack.Artist), (widget.RadioTrack.text, widget.RadioArtist.text));
                Assert.Equal(new[] { "PlaySound Radio_Static", "StopSound " + first.Event, "PlaySound " + radio.CurrentTrack.Event }, LastPosted(3));
                // Prev from the second track returns to the first, which makes first the track
                // that the station change below stops.
                widget.Radio_Prev();
                Assert.Same(first, radio.CurrentTrack);

                // A station change (Radio.NextStation: no button of this build calls it).
                var heard = new List<string>();
                radio.OnStationChanged.AddListener(s => heard.Add(s.Name));
                // Expected to fire OnStationChanged once with the new station's name. The sequence
                // checked next stops first.Event because Prev made that track current again.
                radio.NextStation();

                Assert.NotSame(station, radio.CurrentStation);
                Assert.Equal(new[] { radio.CurrentStation.Name }, heard);
                Assert.Equal(new[] { "PlaySound Radio_Static", "StopSound " + first.Event, "PlaySound " + radio.CurrentTrack.Event }, LastPosted(3));
                // Music must still be in the Play state after the switch.
                Assert.Equal(Sound.MusicStates.Play, game.App.Sound.MusicState);
                NoExceptions(game);
            }
        }

        [Fact]
        public void OnIPhoneTheStereoPlaysTheStationsAndItsSkipButtonChangesStation()
        {
            var platform = Application.platform;
            // The platform is set before the game boots, so the booted game sets up the stereo.
            // The finally block restores the platform even if an assertion fails.
            Application.platform = RuntimePlatform.IPhonePlayer;
            try
            {
                using (var game = new BootedGame("stereo"))
                {
                    var stereo = game.App.RadioView.GetComponent<SAStereoUI>();
                    // Waits up to 150 steps for music to start before the last posted event is
                    // read.
                    Assert.True(game.Step(() => game.App.Sound.MusicState == Sound.MusicStates.Play, 150));
                    string before = EventManager.Instance.Posted.Last();

                    stereo.SkipNextButtonPressed();
                    game.Step(() => false, 30);

                    string after = EventManager.Instance.Posted.Last();
                    Assert.All(new[] { before, after }, played => Assert.StartsWith("PlaySound Music_", played));
                    // Compares the part of each event name after the first underscore.
                    Assert.NotEqual(before.Split('_')[1], after.Split('_')[1]); // the other station's

                    // Paused on the stereo, then music switched off and on in the options: it plays again and skips.
                    stereo.PlayPauseButtonPressed();
                    ((MainMenu)game.App.RootUI.Dialogs.CurrentDialog).OnOptionsButtonPressed();
                    game.Step(() => false, 30);
                    var music = ((OptionsDialog)game.App.RootUI.Dialogs.CurrentDialog).MusicToggle;
                    // Two clicks switch music off and then back on.
                    music.OnPointerClick(new PointerEventData(EventSystem.current));
                    music.OnPointerClick(new PointerEventData(EventSystem.current));
                    Assert.True(game.Step(() => game.App.Sound.MusicState == Sound.MusicStates.Play, 150));
                    Assert.True(SAStereo.Instance.IsPlaying());
                    string resumed = EventManager.Instance.Posted.Last();
                    stereo.SkipNextButtonPressed();
                    // After resuming, a skip must still post a new event.
                    Assert.NotEqual(resumed, EventManager.Instance.Posted.Last());
                    NoExceptions(game);
                }
            }
            finally
            {
                Application.platform = platform;
            }
        }
    }
}
