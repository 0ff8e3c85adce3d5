using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.Services
{
    // Local notifications on the Android plugin's stand-in; the ids scheduled are kept in PlayerPrefs.
    public class NotificationsTests
    {
        const string Ids = "torvinex.LocalNotificationIds";

        [Fact]
        public void NotificationsAreRescheduledAfterEachRaceNotAddedUp()
        {
            var app = GameSetup.App("notifications");
            PlayerPrefs.DeleteKey(Ids);
            GameConfigHandler.Instance.Data.LocalNotifications = new[]
            {
                new LocalNotificationConfig
                {
                    id = "come-back", eventType = LocalNotificationType.Constant, offset = 3600,
                    payloads = new[] { new LocalNotificationPayload { icon = "icon", backgroundColour = "#FF8800" } },
                },
            };
            app.Bus.AddListener(GameSetup.Handler<GameStateChange>(app, "HandleGameEnd"));

            app.Bus.Fire(new GameStateChange { newState = GameSessionModel.GameState.Terminated });
            EngineLoop.RunFrames(3);
            string first = PlayerPrefs.GetString(Ids, string.Empty);
            Assert.Single(first.Split(','));

            app.Bus.Fire(new GameStateChange { newState = GameSessionModel.GameState.Terminated });
            EngineLoop.RunFrames(3);
            string second = PlayerPrefs.GetString(Ids, string.Empty);
            Assert.Single(second.Split(','));
            Assert.NotEqual(first, second);
        }
    }
}
