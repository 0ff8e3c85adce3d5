// Stand-in for Amazon Mobile Analytics in the AWS Mobile SDK for Unity (Amazon.MobileAnalytics.MobileAnalyticsManager):
// nothing is delivered, since the service is not reachable; the events recorded are kept (the latest 1000) so a
// run can show them.
using System.Collections.Generic;
using Amazon.Runtime;

namespace Amazon.MobileAnalytics.MobileAnalyticsManager
{
    public class CustomEvent
    {
        readonly Dictionary<string, string> attributes = new Dictionary<string, string>();

        public CustomEvent(string eventType) { EventType = eventType; }

        public string EventType { get; private set; }
        public IDictionary<string, string> Attributes { get { return attributes; } }

        public void AddAttribute(string attributeName, string attributeValue) { attributes[attributeName] = attributeValue; }
    }

    public class MobileAnalyticsManager
    {
        static readonly Dictionary<string, MobileAnalyticsManager> instances = new Dictionary<string, MobileAnalyticsManager>();
        readonly List<CustomEvent> recorded = new List<CustomEvent>();

        MobileAnalyticsManager(string appId) { AppId = appId; }

        public string AppId { get; private set; }
        public bool SessionActive { get; private set; }
        /// <summary>The events recorded, oldest first.</summary>
        public IList<CustomEvent> RecordedEvents { get { return recorded.AsReadOnly(); } }

        public static MobileAnalyticsManager GetOrCreateInstance(string appId, AWSCredentials credentials, RegionEndpoint regionEndpoint)
        {
            MobileAnalyticsManager m;
            if (!instances.TryGetValue(appId ?? string.Empty, out m)) instances[appId ?? string.Empty] = m = new MobileAnalyticsManager(appId);
            m.SessionActive = true;
            return m;
        }

        public void RecordEvent(CustomEvent customEvent)
        {
            if (customEvent == null) return;
            recorded.Add(customEvent);
            if (recorded.Count > 1000) recorded.RemoveAt(0);
        }

        public void ResumeSession() { SessionActive = true; }

        public void PauseSession() { SessionActive = false; }
    }
}
