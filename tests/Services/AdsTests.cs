using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using Pangolin.Tests.Support;
using Xunit;

namespace Pangolin.Tests.Services
{
    // Video ads on the Unity Ads stand-in, where no ad is ever ready; the baked config turns the feature on, so
    // App.Start set the ads SDK up.
    public class AdsTests
    {
        [Fact]
        public void WithNoAdReadyTheRaceResultsOfferNoVideoAndNoInterstitial()
        {
            using (var game = new BootedGame("ads"))
            {
                // Replaces the config's events with one rewarded video and one interstitial, so
                // both triggers have an event to match.
                GameConfigHandler.Instance.Data.VideoEventDatabase = new[]
                {
                    new VideoEventTemplate { id = "race-video", Event = VideoEventType.OnRaceResults, EventDuration = 600 },
                    new VideoEventTemplate { id = "race-interstitial", Event = VideoEventType.Interstitial, IsInterstitial = true },
                };
                var offers = new List<string>();
                // Any ad offered would be published here.
                game.App.Bus.AddListener<AdEventEvent>(e => offers.Add(e.VideoEvent.id));
                var videos = game.App.Profile.Videos;

                // FinishedHUD's order at the race results: the rewarded video, then (unless that erred) the interstitial.
                Assert.Equal(PlayerAds.TriggerVideoEventResult.NotTriggered, videos.TriggerVideoEvent(VideoEventType.OnRaceResults));
                // Both triggers report NotTriggered, because no ad is ever ready.
                Assert.Equal(PlayerAds.TriggerVideoEventResult.NotTriggered, videos.TriggerVideoEvent(VideoEventType.Interstitial));
                // The out value is not needed.
                Assert.False(videos.WatchInterstitial(out _));

                Assert.Empty(offers);
                // With nothing shown, no video entry stays active and the state remains Idle.
                Assert.Null(videos.ActiveVideoEntry);
                Assert.Equal(PlayerAds.VideoStates.Idle, videos.VideoState);
                // No prompt is counted when none was shown.
                Assert.Equal(0, game.App.Profile.Stats.Get(StatType.VideoPromptsSeen));
            }
        }
    }
}
