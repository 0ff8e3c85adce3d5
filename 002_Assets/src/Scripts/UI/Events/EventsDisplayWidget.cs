/*
 * Shows the player's current event in one of five EventStateElement panels: inactive, starting,
 * active, finished or level-locked. Awake subscribes to the profile's event bus (shown, started,
 * finished, hidden), level-up messages and activation-status changes. Each of these re-runs
 * RefreshActiveElement to pick the panel and then Set to fill it; that order matters because Set
 * writes into ActiveElement. Update pushes the countdown every frame. The call-to-action button
 * queues CompleteMissionSequence, which resolves the mission, pays rewards, plays animations and
 * refills the panel.
 */
using pangolin.Utility;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EventsDisplayWidget : MonoBehaviour
{
    [SerializeField] private EventStateElement EventInactiveRoot;
    [SerializeField] private EventStateElement EventStartingRoot;
    [SerializeField] private EventStateElement EventActiveRoot;
    [SerializeField] private EventStateElement EventFinishedRoot;
    [SerializeField] private EventStateElement EventLevelLockedRoot;
    [SerializeField] private Text             EventLevelLockedText;

    [SerializeField] private RewardEffects RewardEffects;
    [SerializeField] private UIAnimSequence CompleteSequence;
    [SerializeField] private UIAnimSequence IntroSequence;
    [SerializeField] private Text EventActivationText;

    private PlayerProfile Profile;
    /// <summary>
    /// Backing field; assign through ActiveEvent so ActiveTemplate stays in step.
    /// </summary>
    private EventEntryTO  _activeEvent;

    /// <summary>
    /// Setting the entry also looks up its template by the ActiveEvent id, or clears it for null.
    /// Update needs that template before it shows a countdown.
    /// </summary>
    private EventEntryTO ActiveEvent
    {
        get { return _activeEvent; }
        set
        {
            _activeEvent   = value;
            ActiveTemplate = (value != null ? GameConfigHandler.Instance.Data.GetEventDatabaseById(value.ActiveEvent) : null);
        }
    }

    /// <summary>
    /// Read from the profile on each access rather than from the entry.
    /// </summary>
    private PlayerMissions.MissionEntry ActiveMission
    {
        get { return Profile.Missions.GetActiveEventMission(); }
    }

    private EventTemplate ActiveTemplate
    {
        get;
        set;
    }

    private EventStateElement ActiveElement
    {
        get;
        set;
    }

    private void Awake()
    {
        // Without a profile or its Events nothing is subscribed, and the panels stay as laid out
        // in the scene.
        this.Profile = App.Instance.Profile;
        if (this.Profile != null && this.Profile.Events != null)
        {
            // Events are checked before ShowingEvent is read, so the first panel reflects the
            // current state.
            this.Profile.Events.CheckEvents();

            this.Profile.EventBus.AddListener<EventShownEvent>(onEventShown, this.gameObject);
            this.Profile.EventBus.AddListener<EventStartedEvent>(onEventStarted, this.gameObject);
            this.Profile.EventBus.AddListener<EventFinishedEvent>(onEventFinished, this.gameObject);
            this.Profile.EventBus.AddListener<EventHiddenEvent>(onEventHidden, this.gameObject);
            this.Profile.Events.OnActivationStatusChanged += OnActivationStatusChanged;

            App.Instance.Bus.AddListener<LevelUpEvent>(onLevelUp); // this is the instance bus

            // Same refresh-then-fill sequence as the bus handlers.
            ActiveEvent = Profile.Events.ShowingEvent;
            RefreshActiveElement();
            Set(ActiveEvent);

            // Applies the current status once so the starting panel's text is right from the first
            // frame.
            OnActivationStatusChanged(Profile.Events.CurrentActivationStatus);
        }
    }


    /// <summary>
    /// The activation text is visible only while the starting panel is the active one.
    /// </summary>
    private void OnActivationStatusChanged(PlayerEvents.ActivationStatus newStatus)
    {
        if (this.ActiveElement == EventStartingRoot)
        {
            GameObjectUtils.SetActiveIfExists(this.EventActivationText, true);
            if (this.EventActivationText != null)
            {
                this.EventActivationText.text = this.GetTextForStatus(newStatus);
            }
        }
        else
        {
            GameObjectUtils.SetActiveIfExists(this.EventActivationText, false);
        }
    }

    /// <summary>
    /// Maps the status to a translated message. NotTrying and unknown values give an empty string.
    /// </summary>
    private string GetTextForStatus(PlayerEvents.ActivationStatus status)
    {
        switch (status)
        {
            case PlayerEvents.ActivationStatus.NotTrying:
                return string.Empty;
            case PlayerEvents.ActivationStatus.InProgress:
                return Lang.Tran("event-activating", "Event starting, please wait...");
            case PlayerEvents.ActivationStatus.Failed:
                return Lang.Tran("event-activating-failed", "There was a problem starting the event.\nPlease try again later.");
            case PlayerEvents.ActivationStatus.Offline:
                return Lang.Tran("event-activating-offline", "Go online to start the event!");
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// A level up can lift the level lock, so the panel is chosen and filled again.
    /// </summary>
    private void onLevelUp(LevelUpEvent e)
    {
        RefreshActiveElement();
        Set(ActiveEvent);
    }

    /// <summary>
    /// Maps the entry's state to a panel; a null entry or unknown state gives the inactive one. A
    /// level lock overrides any state: for example, MinPlayerLevel 10 at level 7 selects the locked
    /// panel with text asking for level 10. Afterwards exactly one of the five roots is active. All
    /// five roots and EventLevelLockedText are used without null checks.
    /// </summary>
    private void RefreshActiveElement()
    {
        if (ActiveEvent == null)
        {
            ActiveElement = this.EventInactiveRoot;
        }
        else
        {
            switch (ActiveEvent.EventState)
            {
                case EventStateType.Starting:
                    ActiveElement = this.EventStartingRoot;
                    break;
                case EventStateType.Active:
                    ActiveElement = this.EventActiveRoot;
                    break;
                case EventStateType.Finished:
                    ActiveElement = this.EventFinishedRoot;
                    break;
                default:
                    ActiveElement = this.EventInactiveRoot;
                    break;
            }
        }

        // The lock check reads the profile's ShowingEvent, not ActiveEvent.
        if (Profile.Events.ShowingEvent != null)
        {
            EventTemplate showEvent = GameConfigHandler.Instance.Data.GetEventDatabaseById(Profile.Events.ShowingEvent.ActiveEvent);
            if ((showEvent != null) && (showEvent.MinPlayerLevel > Profile.Resources.Level))
            {
                ActiveElement = EventLevelLockedRoot;
                // "levelreq" is the placeholder in the translated text that is replaced with the
                // required level.
                EventLevelLockedText.text = Lang.Tran("event-playerlevellocked-desc", "levelreq", showEvent.MinPlayerLevel.ToString(), "Come back when you're level [levelreq] to join this event.");
            }
        }

        this.EventLevelLockedRoot.gameObject.SetActive(ActiveElement == EventLevelLockedRoot);
        this.EventStartingRoot.gameObject.SetActive(ActiveElement == EventStartingRoot);
        this.EventActiveRoot.gameObject.SetActive(ActiveElement == EventActiveRoot);
        this.EventFinishedRoot.gameObject.SetActive(ActiveElement == EventFinishedRoot);
        this.EventInactiveRoot.gameObject.SetActive(ActiveElement == EventInactiveRoot);
    }

    private void OnDestroy()
    {
        if (Profile != null && Profile.Events != null)
        {
            Profile.Events.OnActivationStatusChanged -= OnActivationStatusChanged;

            App.Instance.Bus.RemoveListener<LevelUpEvent>(onLevelUp); // this is the instance bus
        }
    }

    /// <summary>
    /// Shown, started and finished all adopt the message's entry, then refresh and refill.
    /// </summary>
    private void onEventShown(EventShownEvent ev)
    {
        if (ActiveEvent != ev.entry)
        {
            ActiveEvent = ev.entry;
        }
        RefreshActiveElement();
        Set(ev.entry);
    }

    private void onEventStarted(EventStartedEvent ev)
    {
        if (ActiveEvent != ev.entry)
        {
            ActiveEvent = ev.entry;
        }
        RefreshActiveElement();
        Set(ev.entry);
    }

    private void onEventFinished(EventFinishedEvent ev)
    {
        if (ActiveEvent != ev.entry)
        {
            ActiveEvent = ev.entry;
        }
        RefreshActiveElement();
        Set(ev.entry);
    }

    /// <summary>
    /// The event is forgotten only if it is the one being shown. The panel is always refilled with
    /// null, which EventStateElement.Set ignores, so it keeps its previous content.
    /// </summary>
    private void onEventHidden(EventHiddenEvent ev)
    {
        if (ActiveEvent == ev.entry)
        {
            ActiveEvent = null;
        }
        RefreshActiveElement();
        Set(null);
    }

    /// <summary>
    /// Fills the event part first and the mission part second, so mission overrides replace event
    /// images. A missing mission passes nulls and shows the inactive mission root.
    /// </summary>
    private void Set(EventEntryTO entry)
    {
        if (ActiveElement == null)
            RefreshActiveElement();

        if (ActiveElement != null)
        {
            if (entry == null)
            {
                ActiveElement.Set(null);
            }
            else
            {
                EventTemplate template = GameConfigHandler.Instance.Data.GetEventDatabaseById(entry.ActiveEvent);
                ActiveElement.Set(template);

                MissionEntryTO mission = entry.ActiveMission;
                MissionTemplate missionTemplate = null;

                if (mission != null)
                {
                    missionTemplate = GameConfigHandler.Instance.Data.GetMissionDatabaseById(mission.Mission);
                }
                ActiveElement.Set(mission, missionTemplate);
            }
        }
    }

    /// <summary>
    /// Only Starting and Active have a countdown. Any other state passes null, which hides the time
    /// label.
    /// </summary>
    private void Update()
    {
        if (ActiveElement != null && ActiveEvent != null && ActiveTemplate != null)
        {
            TimeSpan? timeSpan = null;
            switch (ActiveEvent.EventState)
            {
                case EventStateType.Starting:
                    timeSpan = Profile.Events.GetTimeUntilEventStarts();
                    break;
                case EventStateType.Active:
                    timeSpan = Profile.Events.GetTimeUntilEventEnds();
                    break;
            }
            ActiveElement.SetTime(timeSpan);
        }
    }

    /// <summary>
    /// ActiveMission comes from the profile; nothing is queued when there is none.
    /// </summary>
    public void OnCTAButtonClicked()
    {
        if (ActiveEvent != null)
        {
            var mission = ActiveMission;
            if (mission != null)
                App.Instance.SequenceRunner.QueueAppend(CompleteMissionSequence, mission);
        }
    }

    /// <summary>
    /// The level is captured before ResolveMission, so scaled rewards use the level the player had
    /// before resolving, even if resolving changes it.
    /// </summary>
    public IEnumerator CompleteMissionSequence(PlayerMissions.MissionEntry mission)
    {
        var playerLevelAtRewardTime = Profile.Resources.Level;
        var result = Profile.Missions.ResolveMission(mission);
        if (result == PlayerMissions.ResolveMissionResult.Success)
        {
            if (mission.Template != null && mission.Template.Rewards != null)
            {
                foreach (var reward in mission.Template.Rewards)
                {
                    // Null reward entries are skipped rather than stopping the payout.
                    if (reward == null)
                        continue;

                    var rewardAmount = mission.Template.RewardsScaleWithLevel ? RewardUtil.GetModifiedCurrencyAmount(reward, playerLevelAtRewardTime) : reward.amount;

                    Profile.ProcessReward(RewardEffects, new RewardEffects.RewardEffectParameters(reward.type, rewardAmount, 0, 0, 0.65f, this.transform as RectTransform));
                }
            }

            if (CompleteSequence != null)
            {
                CompleteSequence.OnTriggerSequence();
                // Polled each frame. The null check stops the wait if the sequence object is
                // destroyed.
                while (CompleteSequence != null && CompleteSequence.IsPlaying())
                {
                    yield return null;
                }
            }

            // Refills the panel between the completion and intro animations, so the next mission
            // appears before the intro plays.
            Set(ActiveEvent);

            if (IntroSequence != null)
            {
                IntroSequence.OnTriggerSequence();
                while (IntroSequence != null && IntroSequence.IsPlaying())
                {
                    yield return null;
                }
            }
        }
        // Any result other than Success ends without rewards, animation or refresh.
        yield break;
    }
}
