/*
 * Runs two race ends on one booted game with a single configured notification. After each end, the
 * ids stored in PlayerPrefs must hold exactly one id, and that id must differ between the two
 * races.
 */
using pelvotro.pangolin.config;
using Pangolin.Tests.Support;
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
            using (var game = new BootedGame("notifications"))
            {
                // Replaces the config's notifications, so each reschedule has exactly one to
                // schedule.
                GameConfigHandler.Instance.Data.LocalNotifications = new[]
                {
                    new LocalNotificationConfig
                    {
                        id = "come-back", eventType = LocalNotificationType.Constant, offset = 3600,
                        payloads = new[] { new LocalNotificationPayload { icon = "icon", backgroundColour = "#FF8800" } },
                    },
                };
                string[] scheduled = new string[2];
                for (int race = 0; race < 2; race++)
                {
                    // A race's session ends as the results screen ends it; App reschedules on that.
                    new GameSessionModel(game.App.Profile, null, null).SetState(GameSessionModel.GameState.Terminated);
                    // A few frames give App time to react to the state change and write the ids.
                    EngineLoop.RunFrames(3);
                    scheduled[race] = PlayerPrefs.GetString(Ids, string.Empty);
                    // The ids are stored comma-separated, so a single entry means the earlier
                    // race's id was replaced and not added to.
                    Assert.Single(scheduled[race].Split(','));
                }
                // Different values across the two races show that a new id was scheduled each
                // time.
                Assert.NotEqual(scheduled[0], scheduled[1]);
            }
        }
    }
}
