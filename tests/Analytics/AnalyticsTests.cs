/*
 * Tests the analytics path from a logged event to the records handed to Firehose. An answering
 * fake client captures the sent batches, and the client's static RecordsSent list captures sends
 * in the other cases. The tests cover mapping a game event to its schema, batching by size and
 * sending the rest on a time interval, and keeping unsent events on disk until a later send
 * succeeds. A last test covers which install deep link is kept. Each test starts with a temporary
 * data path, a reset engine loop and no persisted events, and Dispose ends the session and clears
 * them again, so no test inherits another's queue.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Amazon;
using Amazon.KinesisFirehose;
using Amazon.KinesisFirehose.Model;
using Amazon.Runtime;
using Newtonsoft.Json.Linq;
using Pangolin.Tests.Support;
using UnityEngine;
using Xunit;

namespace Pangolin.Tests.AnalyticsPipeline
{
    public class AnalyticsTests : IDisposable
    {
        // Firehose as it is when the service answers: it takes every record.
        class AnsweringFirehose : IAmazonKinesisFirehose
        {
            public readonly List<string[]> Received = new List<string[]>();

            /// <summary>
            /// Splits each record's body into its event lines, dropping empty ones. The null
            /// exception in the callback result reports success.
            /// </summary>
            public void PutRecordAsync(PutRecordRequest request, AmazonServiceCallback<PutRecordRequest, PutRecordResponse> callback)
            {
                Received.Add(Encoding.UTF8.GetString(request.Record.Data.ToArray()).Split('\n', StringSplitOptions.RemoveEmptyEntries));
                callback(new AmazonServiceResult<PutRecordRequest, PutRecordResponse>(request, new PutRecordResponse(), null));
            }
        }

        readonly AnsweringFirehose firehose = new AnsweringFirehose();

        public AnalyticsTests()
        {
            // Persisted events go under a temporary folder rather than the usual data path.
            Environment.SetEnvironmentVariable(Application.DataPathVariable, Path.Combine(Path.GetTempPath(), "pangolin-analytics-tests"));
            EngineLoop.Reset();
            FileSystemEventPersistance.Clear();
        }

        public void Dispose()
        {
            global::Analytics.EndSession();
            EngineLoop.Reset();
            FileSystemEventPersistance.Clear();
        }

        /// <summary>
        /// Serialized, each event is about 40 characters, so two fit under a 100-byte limit and a
        /// third does not.
        /// </summary>
        static Dictionary<string, object> Event(int n) { return new Dictionary<string, object> { { "n", n }, { "pad", new string('x', 24) } }; }

        static string Json(int n) { return MiniJSON.Json.Serialize(Event(n)); }

        [Fact]
        public void AGameEventReachesFirehoseMappedToItsSchema()
        {
            using (var game = new BootedGame("analytics"))
            {
                // Records sent during boot are skipped by counting the ones already there.
                int before = AmazonKinesisFirehoseClient.RecordsSent.Count;
                PangolinAnalytics.TrackAppView("garage");

                // The logger App added sends what it was handed once its interval (a minute) is up.
                Func<string> sent = () => AmazonKinesisFirehoseClient.RecordsSent.Skip(before).SelectMany(r => r.Split('\n'))
                    .FirstOrDefault(line => line.Contains("\"app.view\""));
                // Steps one second at a time for up to 90 seconds, enough for the one-minute
                // interval to pass.
                for (int second = 0; second < 90 && sent() == null; second++)
                    EngineLoop.Step(1f);

                string line = sent();
                JObject view = JObject.Parse(line.Substring(line.IndexOf('{'))); // a record's first line starts with its stream's name
                Assert.Equal("garage", (string)view["attributes"]["app_funnel_page"]);
                Assert.Equal(global::Analytics.GetInstance().SessionId.ToString(), (string)view["session"]["session_id"]);
                Assert.Equal(game.App.Profile.ServerClide, (string)view["client"]["player_id"]);
                Assert.Equal(new PangolinApplicationAnalytics().GetAppVersion(), (string)view["application"]["app_version"]);
            }
        }

        [Fact]
        public void EventsGoInBatchesOfTheirSizeAndTheRestOnTheInterval()
        {
            var implementation = new KinesisFirehoseAnalyticsImplementation(
                new KinesisFirehoseEventDispatcher(firehose),
                new IEventSendBehaviour[]
                {
                    new TotalBytesEventSendBehaviour { BytesToSendThreshold = 100 },
                    new TimeIntervalEventSendBehaviour { SendInterval = TimeSpan.FromSeconds(30) },
                },
                new TotalBytesEventBatcher { MaximumEventBatchSizeInBytes = 100 },
                new FileSystemEventPersistance());

            implementation.LogEvent("race.end", Event(1));
            implementation.LogEvent("race.end", Event(2));
            implementation.SendEvents();
            // Two events stay below the byte threshold, so nothing is sent yet.
            Assert.Empty(firehose.Received);

            implementation.LogEvent("race.end", Event(3));
            implementation.SendEvents();
            implementation.SendEvents();
            EngineLoop.Step(29f);
            implementation.SendEvents();
            // The third event crosses the threshold, and only the first batch goes. The repeated
            // sends and 29 seconds add nothing, because the interval is not yet up.
            Assert.Single(firehose.Received);

            EngineLoop.Step(1f);
            implementation.SendEvents();
            // At 30 seconds the interval sends the remaining event as its own batch.
            Assert.Equal(new[] { new[] { Json(1), Json(2) }, new[] { Json(3) } }, firehose.Received);
        }

        [Fact]
        public void EventsThatCannotBeSentAreKeptAndSentWhenTheServiceAnswers()
        {
            var offline = new KinesisFirehoseAnalyticsImplementation("test-pool", RegionEndpoint.USEast1, "pangolin-test", 10, TimeSpan.FromMinutes(1));
            offline.LogEvent("race.end", Event(1));
            offline.LogEvent("race.end", Event(2));
            int before = AmazonKinesisFirehoseClient.RecordsSent.Count;
            offline.SendEvents();
            EngineLoop.Step();
            offline.LogEvent("race.end", Event(3));
            offline.SendEvents();
            EngineLoop.Step();
            offline.Quit();

            // Each attempt carried only the first event, prefixed with the stream name and a tab.
            // It went twice because the first send was not taken.
            Assert.Equal(new[] { "pangolin-test\t" + Json(1) + "\n", "pangolin-test\t" + Json(1) + "\n" },
                AmazonKinesisFirehoseClient.RecordsSent.Skip(before));

            // With no send behaviours or batcher given, this instance reads the events kept on
            // disk and sends all three together.
            var online = new KinesisFirehoseAnalyticsImplementation(new KinesisFirehoseEventDispatcher(firehose), null, null, new FileSystemEventPersistance());
            online.SendEvents();

            Assert.Equal(new[] { new[] { Json(1), Json(2), Json(3) } }, firehose.Received);
            // The successful send leaves nothing persisted.
            Assert.Empty(new FileSystemEventPersistance().Load());
        }

        [Fact]
        public void OnlyTheFirstInstallsDeepLinkIsKeptUntilSomeoneListens()
        {
            AppsFlyerTesting.ClearAppsFlyerFirstInstallConversionData();
            AppsFlyerUtils.OnDeepLinkAttributionRecieved = null;
            // Clears kept data and the listener, so the conversion data below arrives with nobody
            // listening.
            AppsFlyerUtils.DeepLinkAttributionReferences.Clear();

            AppsFlyerTesting.TestBrokenJsonConversionData();
            AppsFlyerTesting.TestDeepLinkConversionData();
            AppsFlyerTesting.TestNonOrganicConversionDataIOS();
            // The broken JSON is ignored, and of the later conversions only the first deep link
            // stays in the list.
            AppsFlyerTesting.TestDeepLinkConversionData();

            Assert.Equal(new[] { "fastlane://Community" }, AppsFlyerUtils.DeepLinkAttributionReferences);
            // Cleared again so the stored first-install data does not reach other tests.
            AppsFlyerTesting.ClearAppsFlyerFirstInstallConversionData();
        }
    }
}
