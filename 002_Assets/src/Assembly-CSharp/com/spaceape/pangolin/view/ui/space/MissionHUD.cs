/*
 * Shown in the Missions state, this HUD plays mission-resolution animations through a
 * SequenceRunner and then moves the session to Finished. Init subscribes four profile-bus
 * handlers; each one queues its step on the runner so steps play in order. OnActivated starts the
 * runner on the app's coroutine runner and queues the start sequence. That sequence initialises
 * both symbols and resolves Legacy and Tutorial missions. If any mission resolved, it waits and
 * appends the finish sequence; otherwise Continue ends the HUD immediately.
 */
using System.Collections;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using UnityEngine;

public class MissionHUD : BaseHUD
{
    public MissionStarSymbol MissionStar;
    public MissionDisplaySymbol MissionDisplay;
    /// <summary>
    /// Kept from Init so OnDestroy unsubscribes from the same bus; it stays null if Init never ran.
    /// </summary>
    public PlayerProfile Profile { get; private set; }

    public readonly SequenceRunner Sequencer = new SequenceRunner();

    public override bool IsRequiredState(GameSessionModel.GameState state)
    {
        return state == GameSessionModel.GameState.Missions;
    }

    #region Setup

    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);
        Profile = GameSession.Player;
        Profile.EventBus.AddListener<ResourceAddedEvent>(OnResourceAdded);
        Profile.EventBus.AddListener<MissionResolved>(OnMissionResolved);
        Profile.EventBus.AddListener<MissionRankComplete>(OnMissionRankComplete);
        Profile.EventBus.AddListener<MissionRankStarted>(OnMissionRankStarted);
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (Profile == null)
            return;
        Profile.EventBus.RemoveListener<ResourceAddedEvent>(OnResourceAdded);
        Profile.EventBus.RemoveListener<MissionResolved>(OnMissionResolved);
        Profile.EventBus.RemoveListener<MissionRankComplete>(OnMissionRankComplete);
        Profile.EventBus.RemoveListener<MissionRankStarted>(OnMissionRankStarted);
    }

    public override void OnActivated()
    {
        Sequencer.Activate(App.Instance.CoroutineRunner);
        Sequencer.QueueAppend(StartMissionHUDSequence);
    }
    #endregion Setup


    #region Event Listeners

    private void OnMissionResolved(MissionResolved missionResolved)
    {
        // Missions with no displayed element queue no animation.
        var missionElement = MissionDisplay.MissionObject.GetElement(missionResolved.mission);
        if(missionElement != null)
        {
            Sequencer.QueueAnimSequence(missionElement.gameObject, "Complete", 0.15f);
        }
    }

    private void OnMissionRankComplete(MissionRankComplete missionRankComplete)
    {
        Sequencer.QueueAnimSequence(MissionStar.MissionObject.gameObject, "Complete", 1);
    }

    private void OnMissionRankStarted(MissionRankStarted missionRankStarted)
    {
        var missionRankComplete = missionRankStarted.missionRank;
        // Read when the event fires, so the queued refresh uses that count, not the count at run
        // time.
        var rankCount = Profile.Resources.Get(ResourceType.MissionStars);
        Sequencer.QueueAppend(StartRankSequence, missionRankComplete, rankCount);
        Sequencer.QueueAnimSequence(MissionStar.MissionObject.gameObject, "Refresh");
    }

    private void OnResourceAdded(ResourceAddedEvent resourceAddedEvent)
    {
        if (resourceAddedEvent.type == ResourceType.MissionStars)
        {
            Sequencer.QueueAnimSequence(MissionStar.MissionObject.gameObject, "AddStar", 0.35f);
        }
    }
    #endregion Event Listeners


    #region Sequences

    void Continue()
    {
        // Dropping queued steps first keeps pending animations from playing after the HUD
        // finishes.
        Sequencer.Clear();
        GameSession.SetState(GameSessionModel.GameState.Finished);
        gameObject.SetActive(false);
    }


    IEnumerator StartMissionHUDSequence()
    {
        MissionStar.Init();
        MissionDisplay.Init();

        bool anyResolved = false;

        // Each resolution result is walked to its end. The loop only records that at least one
        // mission came back.
        foreach (var missionEntry in Profile.Missions.ResolveMissions(MissionCategoryType.Legacy))
        {
            anyResolved = true;
        }

        foreach (var missionEntry in Profile.Missions.ResolveMissions(MissionCategoryType.Tutorial, true))
        {
            anyResolved = true;
        }

        if (anyResolved)
        {
            // The finish step is appended after the pause, behind any steps queued while the start
            // sequence ran.
            yield return new WaitForSeconds(1.2f);
            Sequencer.QueueAppend(FinishMissionHUDSequence);
        }
        else
        {
            Continue();
        }
    }

    IEnumerator StartRankSequence(MissionRankTemplate rank, int count)
    {
        MissionStar.MissionObject.Refresh(rank, count);
        yield return null;
    }

    IEnumerator FinishMissionHUDSequence()
    {
        // Unlike Continue, this does not clear the queue before switching the state to Finished.
        MissionDisplay.MissionObject.Refresh();
        yield return new WaitForSeconds(2.5f);
        GameSession.SetState(GameSessionModel.GameState.Finished);
    }

    #endregion Sequences
}
