using System.Collections.Generic;
using System.Linq;
using Fabric;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Services
{
    // The radio and the sound layer on the Fabric stand-in, which keeps the events it was sent.
    public class RadioTests
    {
        static Radio.Station Station(string name, string trackEvent)
        {
            return new Radio.Station { Name = name, Tracks = new[] { new Radio.Track { Name = name + " song", Artist = "band", Event = trackEvent } } };
        }

        [Fact]
        public void ChangingStationStopsTheTrackAndPlaysTheNewStationsTrackAfterTheStatic()
        {
            var app = GameSetup.App("radio");
            // The audio prefab carries the Fabric engine and the game's Sound, as the start scene's Audio prefab does.
            Resources.Register("Audio", Resources.CreatePrefab("Audio", go => { go.AddComponent<FabricManager>(); go.AddComponent<Sound>(); }));
            GameSetup.Set(app, "Sound", Sound.EnsureInitialized());
            var radio = new GameObject("Radio").AddComponent<Radio>();
            radio.Stations = new[] { Station("Rock", "Music_Rock"), Station("Synth", "Music_Synth") };
            GameSetup.Set(app, "RadioManager", radio);
            EngineLoop.Step();
            var heard = new List<string>();
            radio.OnStationChanged.AddListener(s => heard.Add(s.Name));
            string before = radio.CurrentTrack.Event;

            radio.NextStation();

            string after = radio.CurrentTrack.Event;
            Assert.NotEqual(before, after);
            Assert.Equal(new[] { radio.CurrentStation.Name }, heard);
            Assert.Equal(new[] { "PlaySound Radio_Static", "StopSound " + before, "PlaySound " + after }, EventManager.Instance.Posted.Skip(EventManager.Instance.Posted.Count - 3));
            Assert.Equal(Sound.MusicStates.Play, app.Sound.MusicState);
        }
    }
}
