/*
 * Runs the post-race results when the session reaches Finished. Init initialises and hides the
 * three result panels, lowers Blocker, and subscribes to ad-event and chest-award events on the
 * app bus. On activation a coroutine shows the event, experience and score panels in turn. It
 * waits out offline blocking before each panel and then waits until that panel reports IsComplete.
 * It then raises Blocker and triggers the race-results video event. Ad events lower Blocker and
 * start either an interstitial sequence, which ends the session, or a video prompt sequence, which
 * raises Blocker again when the prompt closes.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using System.Collections;
using System.Linq;
using UnityEngine;

public class FinishedHUD : BaseHUD
{
    public ScoreResults ScoreResults;
    public ExperienceResults ExperienceResults;
    public EventResults EventResults;
    public GameObject Blocker;

    PlayerAds.TriggerVideoEventResult VideoResult;
    PlayerAds.TriggerVideoEventResult InterstitialResult;

    public override bool IsRequiredState(GameSessionModel.GameState state)
    {
        return state == GameSessionModel.GameState.Finished;
    }

    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);

        ScoreResults.Init(gameSession);
        ScoreResults.gameObject.SetActive(false);

        ExperienceResults.Init(gameSession);
        ExperienceResults.gameObject.SetActive(false);

        EventResults.Init(gameSession);
        EventResults.gameObject.SetActive(false);

        App.Instance.Bus.AddListener<AdEventEvent>(OnVideoEvent, gameObject);
        App.Instance.Bus.AddListener<ChestAwardingEvent>(OnChestAwarding, gameObject);

        Blocker.SetActive(false);
    }

    public override void OnActivated()
    {
        // Runs on this component, so Unity stops it if the HUD is deactivated mid-sequence.
        StartCoroutine(ResultSequenceTask());
    }

    IEnumerator ResultSequenceTask()
    {
        while (App.Instance.IsOfflineBlocked())
        {
            yield return null;
        }

        // Event results are only shown when the player has an active mission.
        if (EventResults && GameSession.Player.Events.ActiveMission != null)
        {
            EventResults.Activate(true);

            while (!EventResults.IsComplete)
            {
                yield return null;
            }
        }

        while (App.Instance.IsOfflineBlocked())
        {
            yield return null;
        }

        if (ExperienceResults)
        {
            ExperienceResults.Activate(true);

            while (!ExperienceResults.IsComplete)
            {
                yield return null;
            }
        }

        while (App.Instance.IsOfflineBlocked())
        {
            yield return null;
        }

        if (ScoreResults)
        {
            ScoreResults.Activate(false);

            while (!ScoreResults.IsComplete)
            {
                yield return null;
            }
        }

        // Raised before the ad triggers; OnVideoEvent lowers it again when an ad event arrives.
        Blocker.SetActive(true);

        VideoResult = GameSession.Player.Videos.TriggerVideoEvent(VideoEventType.OnRaceResults);

        // The interstitial is only attempted when the race-results trigger did not return Error.
        if (VideoResult != PlayerAds.TriggerVideoEventResult.Error)
        {
            InterstitialResult = GameSession.Player.Videos.TriggerVideoEvent(VideoEventType.Interstitial);
        }
    }

    /// <summary>
    /// During Interstitial the interstitial sequence sets Terminated itself, so this call is
    /// ignored then.
    /// </summary>
    public void Finished()
    {
        if (GameSession.State != GameSessionModel.GameState.Interstitial)
        {
            GameSession.SetState(GameSessionModel.GameState.Terminated);
        }
    }

    private void OnChestAwarding(ChestAwardingEvent e)
    {
        var rewards = e.Rewards;
        // Chest events with no rewards open no dialog.
        if(rewards == null || rewards.Any() == false)
        {
            return;
        }

        rewards = GameSession.EnumerateAndExpandRewards(rewards).ToArray();
        // Runs on App.Instance, not on this HUD, so the dialog sequence survives this panel being
        // hidden.
        App.Instance.StartCoroutine(RewardHandler.OpenChestRewardDialog_Sequence(e.ChestTemplate, rewards, GameSession.Player.Resources.Level, !e.UserInitiated));
    }

    void OnVideoEvent(AdEventEvent e)
    {
        Blocker.SetActive(false);

        VideoEventTemplate eventTemplate = e.VideoEvent;
        pelvotro.pangolin.model.VideoEntryTO videoEvent = e.VideoEntry;

        if (eventTemplate.IsInterstitial)
        {
            // Leaving Finished makes BaseHUD deactivate this HUD, which is why the sequence is
            // started on App.Instance and not here.
            GameSession.SetState(GameSessionModel.GameState.Interstitial);
            App.Instance.StartCoroutine(OnInterstitialEventSequence(videoEvent, eventTemplate));
        }
        else
        {
            App.Instance.StartCoroutine(OnVideoEventSequence(videoEvent, eventTemplate));
        }
    }

    IEnumerator OnInterstitialEventSequence(pelvotro.pangolin.model.VideoEntryTO videoEvent, VideoEventTemplate eventTemplate)
    {
        UIAnimSequence sponsorAnim;
        var playing = App.Instance.Profile.Videos.WatchInterstitial(out sponsorAnim);

        PangolinAnalytics.TrackAdStart(AdsType.Interstitial, eventTemplate.EventDuration > 0 ? eventTemplate.EventDuration : 0, eventTemplate.Reward != null ? eventTemplate.Reward.id : null);

        // Without a playing sponsor animation the session terminates immediately. Otherwise it
        // waits until both the animation and the interstitial ad have stopped.
        if (playing && sponsorAnim != null)
        {
            while (sponsorAnim.IsPlaying() || App.Instance.Ads.IsPlayingAd(AdsType.Interstitial))
            {
                yield return null;
            }
        }

        Blocker.SetActive(true);
        GameSession.SetState(GameSessionModel.GameState.Terminated);
    }

    IEnumerator OnVideoEventSequence(pelvotro.pangolin.model.VideoEntryTO videoEvent, VideoEventTemplate eventTemplate)
    {
        // The prompt is loaded from Resources onto the transition layer; Blocker returns once it
        // reports closed.
        VideoPromptDialog videoAdDialog = App.Instance.RootUI.AddPrefabToLayer(
            Resources.Load<VideoPromptDialog>("UIPrefabs/VideoAdPrompt"),
            App.Instance.RootUI.TransitionLayer
            );

        videoAdDialog.Show(videoEvent, eventTemplate, GameSession);

        while (!videoAdDialog.IsClosed)
        {
            yield return null;
        }

        Blocker.SetActive(true);
    }
}
