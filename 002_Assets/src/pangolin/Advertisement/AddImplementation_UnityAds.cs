/*
 * Exposes the Unity Ads SDK through the IAds interface. Init starts the SDK. HasAdAvailable and
 * PlayAd map each AdsType to a zone name from game config and check that zone is ready. The SDK's
 * show callback is turned into an AdsResult and fired on OnAdResult. PlayAd stores the requested
 * type in _currentAdType before showing, and the callback reads it back. HasAdAvailable, PlayAd
 * and IsPlayingAd all return false while the VideoAds feature flag is off.
 */
using System;
using UnityEngine.Advertisements;

public class AddImplementation_UnityAds : IAds
{
    public AddImplementation_UnityAds()
    {
    }

    /// <summary>
    /// A single command instance is shared by every ad shown, so subscribers attach once and
    /// receive each result paired with its ad type.
    /// </summary>
    private readonly Command<AdsType, AdsResult> _OnAdResult = new Command<AdsType, AdsResult>();

    /// <summary>
    /// The SDK callback does not carry the ad type, so this field holds the type of the last ad
    /// PlayAd started; it is RewardedVideo until then.
    /// </summary>
    private AdsType _currentAdType = AdsType.RewardedVideo;

    public void Init(IPangolinCoroutineRunner coroutineRunner)
    {
        Advertisement.Initialize(GetGameId());
    }

    private static string GetGameId()
    {
        return "YOUR_UNITY_ADS_GAME_ID";
    }

    public void Cleanup()
    {
    }

    public bool HasAdAvailable(AdsType type)
    {
        if (!FeatureFlags.VideoAds)
        {
            return false;
        }
        if (!Advertisement.isInitialized)
        {
            return false;
        }
        var zone = GetZoneForAdType(type);
        return Advertisement.IsReady(zone);
    }

    /// <summary>
    /// Any type without a case here yields an empty string, and PlayAd then logs the type as
    /// unsupported.
    /// </summary>
    private static string GetZoneForAdType(AdsType type)
    {
        switch (type)
        {
            case AdsType.RewardedVideo: return GameConfigHandler.Instance.VideoAdConstants.UnityAdsRewardedVideoZoneName;
            case AdsType.Interstitial: return GameConfigHandler.Instance.VideoAdConstants.UnityAdsInterstitialZoneName;
        }

        return string.Empty;
    }

    public bool PlayAd(AdsType type)
    {
        if (!FeatureFlags.VideoAds)
        {
            return false;
        }
        if (Advertisement.isInitialized)
        {
            var zone = GetZoneForAdType(type);
            if (String.IsNullOrEmpty(zone) == false)
            {
                // This is set before Show so the result callback, which runs when the ad ends,
                // reports this type.
                _currentAdType = type;
                // Interstitial zones take this same path; only the zone name differs.
                return PlayRewardedVideo(zone);
            }
            else
            {
                Logger.ErrorCh("VideoAds", 14000, "Ad type '" + type + "' is not supported.");
            }
        }
        else
        {
            Logger.WarnCh("VideoAds", "VideoAds are not initialized.");
        }
        return false;
    }

    private bool PlayRewardedVideo(string zone)
    {
        var isPlaying = false;
        // A fresh ShowOptions per call means the result handler is attached once per shown ad and
        // never piles up.
        var options = new ShowOptions();
        options.resultCallback += OnShowAdResultCallback;

        if (App.Instance.Profile != null)
        {
            options.gamerSid = App.Instance.Profile.GetServerOrLocalClide();
        }

        // If the zone is not ready, the options are never passed to Show, so no result is fired
        // and PlayAd returns false.
        if (Advertisement.IsReady(zone))
        {
            Advertisement.Show(zone, options);
            isPlaying = true;
        }
        return isPlaying;
    }

    private void OnShowAdResultCallback(ShowResult result)
    {
        var type = _currentAdType;
        switch (result)
        {
            case ShowResult.Failed:
                {
                    OnAdResult.Fire(type, AdsResult.Failed);
                }
                break;
            case ShowResult.Finished:
                {
                    OnAdResult.Fire(type, AdsResult.Success);
                }
                break;
            case ShowResult.Skipped:
                {
                    OnAdResult.Fire(type, AdsResult.Skipped);
                }
                break;
            // Any other ShowResult is only logged, and subscribers get no result for that ad.
            default:
                {
                    Logger.WarnCh("VideoAds", "Unknown ad result type '" + result + "'.");
                }
                break;
        }
    }

    public bool IsPlayingAd(AdsType type)
    {
        if (!FeatureFlags.VideoAds)
        {
            return false;
        }
        return Advertisement.isShowing;
    }

    public Command<AdsType, AdsResult> OnAdResult { get { return _OnAdResult; } }
}
