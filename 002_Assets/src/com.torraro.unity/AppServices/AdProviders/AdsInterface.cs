/// <summary>
/// Defines the ad outcome and ad kind enums, and the IAds contract, which reports each ad's type
/// and result through OnAdResult.
/// </summary>
public enum AdsResult
{
    Success,
    Skipped,
    Failed,
}

public enum AdsType
{
    RewardedVideo,
    Interstitial,
}

public interface IAds
{
    void Init(IPangolinCoroutineRunner coroutineRunner);
    void Cleanup();

    bool HasAdAvailable(AdsType type);

    bool PlayAd(AdsType type);
    bool IsPlayingAd(AdsType type);
    Command<AdsType, AdsResult> OnAdResult { get;}
}
