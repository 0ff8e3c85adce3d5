/*
 * Wraps AppsFlyer for the game. Start logs the AppsFlyer id, and the two Track methods send
 * purchase events. DeepLinkAttributionRecieved passes each attribution link to
 * OnDeepLinkAttributionRecieved. When no handler is set, the link is only added to
 * DeepLinkAttributionReferences, and nothing here passes stored links on later.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// The game's use of AppsFlyer: payments tracked, and the deep links of attribution handed to whoever listens
/// (kept until someone does).
/// </summary>
public static class AppsFlyerUtils
{
    /// <summary>
    /// Holds links that arrived while no handler was set; readers must take them from here
    /// themselves.
    /// </summary>
    public static readonly List<string> DeepLinkAttributionReferences = new List<string>();
    public static Action<string> OnDeepLinkAttributionRecieved;

    public static void Start()
    {
        Logger.InfoCh("AppsFlyer", "Tracking started, AppsFlyer id", AppsFlyer.getAppsFlyerId());
    }

    public static void TrackFirstPayment(string sku)
    {
        Logger.InfoCh("AppsFlyer", "TrackFirstPayment", sku);
        // The SKU goes under af_content_id in a first_purchase event.
        AppsFlyer.trackRichEvent("first_purchase", new Dictionary<string, string> { { "af_content_id", sku } });
    }

    public static void TrackPayment(Dictionary<string, string> eventValues)
    {
        Logger.InfoCh("AppsFlyer", "TrackPayment");
        // eventValues are passed through unchanged under af_purchase.
        AppsFlyer.trackRichEvent("af_purchase", eventValues);
    }

    public static void DeepLinkAttributionRecieved(string link)
    {
        // Only the handler set at the moment the link arrives is called; the link is then not
        // stored.
        if (OnDeepLinkAttributionRecieved != null)
        {
            OnDeepLinkAttributionRecieved(link);
        }
        else
        {
            DeepLinkAttributionReferences.Add(link);
        }
    }
}
