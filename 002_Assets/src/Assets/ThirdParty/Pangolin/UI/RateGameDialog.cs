/*
 * Shows the follow-up dialog after the player says whether they enjoy the game. A positive answer
 * leads to a store rating link and a negative one to a prefilled feedback mail. Activate must be
 * called first to choose the mode and the bubble text. OnYes then gives the configured reward to
 * the profile straight away and starts a coroutine. That coroutine opens the link or mail, plays
 * the reward effect, waits kRewardDelay and closes the dialog.
 */
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using pelvotro.pangolin.config;
using pelvotro.unityui;
using UnityEngine;
using UnityEngine.UI;
using pelvotro.pangolin.ui;
using UnityEngine.Networking;

public class RateGameDialog : BaseDialog
{
    public Text BubbleText;
    public RewardEffects RewardEffects;
    /// <summary>
    /// Seconds between the reward effect finishing and the dialog closing.
    /// </summary>
    public const float kRewardDelay = 0.5f;

    private bool IsGoodCandidateToRate;

    protected override bool CanCloseFromEscKey { get { return true; } }


    [DllImport("__Internal")]
    public static extern int TorviNex_TryRateGameDialog();

    internal void Activate(bool isGoodCandidateToRate)
    {
        IsGoodCandidateToRate = isGoodCandidateToRate;
        if (IsGoodCandidateToRate)
        {
            BubbleText.text = Lang.Tran("rate-game-positive", "Great! You can tell others to join the party! I'll give you a few Gems for the effort!");
        }
        else
        {
            BubbleText.text = Lang.Tran("rate-game-negative", "Sad to hear that... Drop me a mail and we'll use your feedback to make it better!");
        }
    }

    public void OnYes()
    {
        // Blocks further clicks so that the reward below is given once per dialog.
        CanvasGroup.interactable = false;

        var oReward = GameConfigHandler.Instance.GlobalConfig.RewardForRating;



        PlayerProfile profile = App.Instance.Profile;
        // The reward is given and the profile marked dirty before the coroutine starts, so the
        // profile holds it even if the coroutine never finishes. The coroutines only play the
        // visual effect.
        profile.ApplyResource(oReward.type, oReward.amount, true, false, true, RewardTerminal.RateGame);
        profile.MarkDirty();

        if (IsGoodCandidateToRate)
        {
            StartCoroutine(RatingProcess(oReward));
        } else
        {
            StartCoroutine(FeedbackProcess(oReward));
        }
    }

    public void OnNo()
    {
		Close();
    }

     IEnumerator RatingProcess(Resource resource)
    {
        Application.OpenURL(GameConfigHandler.Instance.GlobalConfig.AndroidRatingURL);

        // we don't have an effective way of knowing if user rated, so we reward as we lose access to app
        yield return App.Instance.Profile.ProcessReward(this.RewardEffects,
                new RewardEffects.RewardEffectParameters(resource.type, resource.amount));

        yield return new WaitForSeconds(kRewardDelay);

        Close();
    }



    IEnumerator FeedbackProcess(Resource resource)
    {
        GiveFeedback();

        // This step differs from RatingProcess only in the reward animation: it uses
        // RewardEffects.AddResource instead of the profile's ProcessReward.
        yield return this.RewardEffects.AddResource(
                new RewardEffects.RewardEffectParameters(resource.type, resource.amount));
        yield return new WaitForSeconds(kRewardDelay);
        Close();
    }

    public void GiveFeedback()
    {
        PlayerProfile profile = App.Instance.Profile;

        SendMail(
            string.Format(Lang.Tran("feedback-report-subject","Feedback Report: {0}"), profile.GetServerOrLocalClide()),
            string.Format(Lang.Tran("feedback-report-body", "Hi! \n\nI have some feedback regarding Fastlane:\n\n<enter feedback here>\n\nSincerely, \n{0}. \n\nPlease do not write below this line \n________________________________________________________________________ \nClide: {1}\nDevice: {2}\nVersion: {3}\nLanguage: {4}\nLeague: {5}\n"),
                profile.Name,
                profile.GetServerOrLocalClide(),
                SystemInfo.deviceModel,
                "1.39.1.5667",
                DeviceSettings.Language,
                profile.LeagueTier)            
        );
    }

    public static void SendMail(string subject, string body)
    {
        // Builds a link of the form mailto:address?subject=...&body=..., and leaves out any part
        // whose text is null or empty.
        string link = ("mailto:" + To() + "?" + URLPart("subject=", subject) + URLPart("&body=", body));
        Debug.Log(link);
        Application.OpenURL(link);
    }

    private static string To()
    {
        return GameConfigHandler.Instance.Data.SystemConfig.CCSEmailAddress;
    }

    private static string URLPart(string prefix, string body)
    {
        if (string.IsNullOrEmpty(body))
            return string.Empty;

        return prefix + WWW.EscapeURL(body).Replace("+", "%20");
    }





}
