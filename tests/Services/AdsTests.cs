using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using Xunit;

namespace Pangolin.Tests.Services
{
    // Video ads on the Unity Ads stand-in, where no ad is ever ready.
    public class AdsTests
    {
        [Fact]
        public void WithNoAdReadyNoVideoOfferIsMadeAndNoInterstitialPlays()
        {
            var app = GameSetup.App("ads");
            var data = GameConfigHandler.Instance.Data;
            data.FeatureFlagDatabase = new[] { new FeatureFlag { id = "feature-videoads", enabled = true } };
            data.GlobalConfig.VideoAdConstants = new VideoAdConstants { UnityAdsRewardedVideoZoneName = "rewardedVideo", UnityAdsInterstitialZoneName = "video" };
            data.VideoEventDatabase = new[]
            {
                new VideoEventTemplate { id = "race-video", Event = VideoEventType.OnRaceResults, EventDuration = 600 },
                new VideoEventTemplate { id = "race-interstitial", Event = VideoEventType.Interstitial, IsInterstitial = true },
            };
            app.Ads = new AddImplementation_UnityAds();
            app.Ads.Init(app.CoroutineRunner);
            var offers = new List<string>();
            app.Bus.AddListener<AdEventEvent>(e => offers.Add(e.VideoEvent.id));
            var videos = app.Profile.Videos;
            Assert.True(FeatureFlags.VideoAds);

            Assert.Equal(PlayerAds.TriggerVideoEventResult.NotTriggered, videos.TriggerVideoEvent(VideoEventType.OnRaceResults));
            Assert.Equal(PlayerAds.TriggerVideoEventResult.NotTriggered, videos.TriggerVideoEvent(VideoEventType.Interstitial));
            Assert.False(videos.WatchInterstitial(out _));
            Assert.Empty(offers);
            Assert.Null(videos.ActiveVideoEntry);
            Assert.Equal(PlayerAds.VideoStates.Idle, videos.VideoState);
            Assert.Equal(0, app.Profile.Stats.Get(StatType.VideoPromptsSeen));
        }
    }
}
