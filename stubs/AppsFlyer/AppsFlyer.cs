// Stand-in for the AppsFlyer attribution plugin (the global AppsFlyer class; the AppsFlyerSDK namespace):
// takes the calls and sends nothing; the device has no attribution id.
using System.Collections.Generic;

public static class AppsFlyer
{
    public static string getAppsFlyerId() { return string.Empty; }

    public static void trackRichEvent(string eventName, Dictionary<string, string> eventValues) { }
}

namespace AppsFlyerSDK
{
    // The namespace is imported by the game's files; nothing in it is used.
    internal static class Marker { }
}
