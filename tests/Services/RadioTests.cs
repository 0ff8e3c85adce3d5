using System.Collections.Generic;
using System.Linq;
using Fabric;
using Pangolin.Tests.Support;
using Xunit;

namespace Pangolin.Tests.Services
{
    // The radio App.Start set up, on the Fabric stand-in, which keeps the events it was sent.
    public class RadioTests
    {
        static Radio.Station Station(string name, string trackEvent)
        {
            return new Radio.Station { Name = name, Tracks = new[] { new Radio.Track { Name = name + " song", Artist = "band", Event = trackEvent } } };
        }

        [Fact]
        public void ChangingStationStopsTheTrackAndPlaysTheNewStationsTrackAfterTheStatic()
        {
            using (var game = new BootedGame("radio"))
            {
                // The stations the Radio prefab carries (music, which the start program's blank station lacks).
                var radio = game.App.RadioManager;
                radio.Stations = new[] { Station("Rock", "Music_Rock"), Station("Synth", "Music_Synth") };
                radio.Play();
                var heard = new List<string>();
                radio.OnStationChanged.AddListener(s => heard.Add(s.Name));
                string before = radio.CurrentTrack.Event;

                radio.NextStation();

                string after = radio.CurrentTrack.Event;
                Assert.NotEqual(before, after);
                Assert.Equal(new[] { radio.CurrentStation.Name }, heard);
                Assert.Equal(new[] { "PlaySound Radio_Static", "StopSound " + before, "PlaySound " + after }, EventManager.Instance.Posted.Skip(EventManager.Instance.Posted.Count - 3));
                Assert.Equal(Sound.MusicStates.Play, game.App.Sound.MusicState);
            }
        }
    }
}
