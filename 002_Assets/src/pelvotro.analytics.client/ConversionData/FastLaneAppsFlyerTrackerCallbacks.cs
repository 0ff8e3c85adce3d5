/*
 * Handles AppsFlyer conversion data once per install. The first conversion data that parses as a
 * JSON object is saved in PlayerPrefs. Its af_dp value, if any, is passed to
 * AppsFlyerUtils.DeepLinkAttributionRecieved. Every later call only logs, because the stored key
 * ends the method early.
 */
using System;
using System.Collections.Generic;
using JsonFx.Json;
using UnityEngine;

/// <summary>
/// Answers AppsFlyer's conversion data: the first install's data is kept, and the deep link it carries (af_dp)
/// goes to AppsFlyerUtils.
/// </summary>
public static class FastLaneAppsFlyerTrackerCallbacks
{
    private const string FirstInstallConversionDataKey = "APPS_FLYER_FIRST_INSTALL_CONVERSION_DATA";
    private const string DeepLinkKey = "af_dp";

    public static void RespondToFirstTimeInstallDeepLink(string conversionData)
    {
        Logger.InfoCh("DeepLinking", "Conversion data", conversionData);
        // Once the key exists, every later conversion callback is ignored, even if it carries a
        // different deep link.
        if (PlayerPrefs.HasKey(FirstInstallConversionDataKey))
        {
            return;
        }

        Dictionary<string, object> data;
        try
        {
            data = JsonReader.Deserialize<Dictionary<string, object>>(conversionData);
        }
        catch (Exception ex)
        {
            // Nothing is saved on a parse failure, so the next conversion data received is still
            // handled as a first install.
            Logger.ErrorCh("DeepLinking", 31, "Could not read the conversion data", conversionData, ex.Message);
            return;
        }

        // Saved before the deep link check, so data without af_dp still counts as the first
        // install.
        PlayerPrefs.SetString(FirstInstallConversionDataKey, conversionData);
        PlayerPrefs.Save();

        object deepLink;
        // A null result from deserializing, a missing af_dp or a null value forwards nothing; any
        // other value is sent as its ToString text.
        if (data != null && data.TryGetValue(DeepLinkKey, out deepLink) && deepLink != null)
        {
            AppsFlyerUtils.DeepLinkAttributionRecieved(deepLink.ToString());
        }
    }
}
