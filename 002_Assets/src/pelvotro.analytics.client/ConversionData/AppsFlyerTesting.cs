/*
 * Static test hooks that push canned conversion-data JSON into
 * FastLaneAppsFlyerTrackerCallbacks.RespondToFirstTimeInstallDeepLink, one method per sample. This
 * lets the organic, deep-link, iOS non-organic and malformed-input paths be triggered on demand.
 * Nothing is returned; the effect is whatever that callback does with the string.
 */
using AppsFlyerSDK;
using UnityEngine;

/// <summary>
/// Example conversion strings:
/// Organic: { "af_message":"organic install", "af_status": "Organic" }
/// Non-Organic, with deep link value: { "af_tranid":"i10kKpc2GyB2bH1d3NZTlA", "media_source":"Testing", "campaign":"QA2", "af_dp":"fastlane://Community", "install_time":"2017-04-18 12:25:08", "af_status":"Non-organic" }
/// Non-organoc iOS from minimob: { "media_source":"unityads_int", "af_siteid":"1202538", "click_time":"2017-04-01 06:13:52.477", "af_ip":"203.0.113.25", "af_ua":"Mozilla/5.0 (iPhone; CPU iPhone OS 10_3 like Mac OS X) AppleWebKit/603.1.30 (KHTML, like Gecko) Mobile/14E277", "af_click_lookback":"7d", "af_cost_currency":"USD", "orig_cost":"2.1", "install_time":"2017-04-01 06:14:56.328", "redirect":"false", "af_lang":"en-au", "af_status":"Non-organic", "af_ad":"EN_30Secs_4488_Fastlane_Horizontal_iOS.mp4", "gamer_id":"58ac01a37d4f3c03f6109c09", "af_cost_model":"cpi", "af_c_id":"58ac323c61a3440023229f26", "cost_cents_USD":"210", "af_cost_value":"2.10","campaign":"SAG_FL_iOS_AU_All_Video_BROAD30SLandscape1_CPI_Manual_All_9_All_21_Feb","idfa":"00000000-0000-0000-0000-000000000000"}
/// Broken Json: { "af_tranid":"i10kKpc2GyB2bH1d3NZTlA", "media_source":"Testing", "campaign":"QA2", 
/// </summary>
public static class AppsFlyerTesting
{
    /// <summary>
    /// Minimal organic sample: only a message and af_status set to Organic.
    /// </summary>
    private const string ExampleOrganicConversionData = @"{ ""af_message"":""organic install"", ""af_status"": ""Organic"" }";

    /// <summary>
    /// Non-organic sample whose af_dp field carries a deep-link URI alongside media source,
    /// campaign and install time.
    /// </summary>
    private const string ExampleDeepLinkConversionData =
        @"{ ""af_tranid"":""i10kKpc2GyB2bH1d3NZTlA"", ""media_source"":""Testing"", ""campaign"":""QA2"", ""af_dp"":""fastlane://Community"", ""install_time"":""2017-04-18 12:25:08"", ""af_status"":""Non-organic"" }";

    /// <summary>
    /// Larger iOS non-organic sample with click, cost, campaign and device fields beyond those in
    /// the deep-link sample.
    /// </summary>
    private const string ExampleNonOrganicConversionDataIOS =
        @"{ ""media_source"":""unityads_int"", ""af_siteid"":""1202538"", ""click_time"":""2017-04-01 06:13:52.477"", ""af_ip"":""203.0.113.25"", ""af_ua"":""Mozilla/5.0 (iPhone; CPU iPhone OS 10_3 like Mac OS X) AppleWebKit/603.1.30 (KHTML, like Gecko) Mobile/14E277"", ""af_click_lookback"":""7d"", ""af_cost_currency"":""USD"", ""orig_cost"":""2.1"", ""install_time"":""2017-04-01 06:14:56.328"", ""redirect"":""false"", ""af_lang"":""en-au"", ""af_status"":""Non-organic"", ""af_ad"":""EN_30Secs_4488_Fastlane_Horizontal_iOS.mp4"", ""gamer_id"":""58ac01a37d4f3c03f6109c09"", ""af_cost_model"":""cpi"", ""af_c_id"":""58ac323c61a3440023229f26"", ""cost_cents_USD"":""210"", ""af_cost_value"":""2.10"",""campaign"":""SAG_FL_iOS_AU_All_Video_BROAD30SLandscape1_CPI_Manual_All_9_All_21_Feb"",""idfa"":""00000000-0000-0000-0000-000000000000""}";

    /// <summary>
    /// Truncated sample: it stops after a trailing comma with no closing brace, so it isn't valid
    /// JSON.
    /// </summary>
    private const string ExampleBrokenJsonConversionData =
        @"{ ""af_tranid"":""i10kKpc2GyB2bH1d3NZTlA"", ""media_source"":""Testing"", ""campaign"":""QA2"", " ;

    public static void ClearAppsFlyerFirstInstallConversionData()
    {
        // Removes the stored first-install conversion entry; PlayerPrefs.DeleteKey does nothing
        // when the key is absent.
        PlayerPrefs.DeleteKey("APPS_FLYER_FIRST_INSTALL_CONVERSION_DATA");
    }

    public static void TestOrganicConversionData()
    {
        // Each test method passes its constant unchanged in a single synchronous call.
        FastLaneAppsFlyerTrackerCallbacks.RespondToFirstTimeInstallDeepLink(ExampleOrganicConversionData);
    }

    public static void TestDeepLinkConversionData()
    {
        FastLaneAppsFlyerTrackerCallbacks.RespondToFirstTimeInstallDeepLink(ExampleDeepLinkConversionData);
    }

    public static void TestBrokenJsonConversionData()
    {
        // Feeds the malformed string, which exercises the callback's handling of unparsable input.
        FastLaneAppsFlyerTrackerCallbacks.RespondToFirstTimeInstallDeepLink(ExampleBrokenJsonConversionData);
    }

    public static void TestNonOrganicConversionDataIOS()
    {
        FastLaneAppsFlyerTrackerCallbacks.RespondToFirstTimeInstallDeepLink(ExampleNonOrganicConversionDataIOS);
    }
}
