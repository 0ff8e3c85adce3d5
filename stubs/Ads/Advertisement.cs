// Stand-in for Unity Ads (UnityEngine.Advertisements): the SDK sets up, but no ad is ever ready; showing one
// reports Failed to the caller's callback.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
        public string gamerSid { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }
        public static bool isShowing { get { return false; } }

        public static void Initialize(string gameId) { isInitialized = true; }

        public static bool IsReady(string placementId) { return false; }

        public static void Show(string placementId, ShowOptions options)
        {
            if (options != null && options.resultCallback != null) options.resultCallback(ShowResult.Failed);
        }
    }
}
