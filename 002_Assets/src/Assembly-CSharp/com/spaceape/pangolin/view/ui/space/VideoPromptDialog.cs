using System.Collections;
using pelvotro.pangolin.config;
using pelvotro.pangolin.model;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Offers the player a rewarded video at the end of a race, as the video event describes it. Watch plays
/// the ad and closes when it has ended (or could not play); the close button closes.
/// </summary>
public class VideoPromptDialog : BaseDialog
{
    public Text Title;
    public Text Content;
    public Image Picture;
    public ButtonSymbol WatchButton;
    public ButtonSymbol CloseButton;

    public void Show(VideoEntryTO videoEntry, VideoEventTemplate eventTemplate, GameSessionModel gameSession)
    {
        Logger.LogCh("VideoAds", "Prompting for", eventTemplate.id, "active event", videoEntry != null ? videoEntry.ActiveEvent : "[null]");

        if (Title)
        {
            Title.text = Lang.Tran(eventTemplate.Title_id);
        }
        if (Content)
        {
            Content.text = Lang.Tran(eventTemplate.Content_id);
        }
        if (Picture && !string.IsNullOrEmpty(eventTemplate.Sprite))
        {
            ResourceCache.LoadSpriteIntoImage(eventTemplate.Sprite, Picture);
        }
        if (WatchButton)
        {
            WatchButton.SetOnClick(Watch);
        }
        if (CloseButton)
        {
            CloseButton.SetOnClick(Close);
        }
    }

    private void Watch()
    {
        if (!IsClosed)
        {
            StartCoroutine(WatchTask());
        }
    }

    private IEnumerator WatchTask()
    {
        IAds ads = App.Instance.Ads;
        if (ads != null && ads.PlayAd(AdsType.RewardedVideo))
        {
            while (ads.IsPlayingAd(AdsType.RewardedVideo))
            {
                yield return null;
            }
        }
        Close();
    }
}
