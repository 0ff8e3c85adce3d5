/*
 * Tracks a player's live events through their lifecycle. An entry is created when an event's show
 * window opens, made active when its start date arrives (after server permission if the template
 * requires it), marked finished at the end date and removed at the hide date. The shared state is
 * EventLog, which is loaded from and saved to the user profile transfer object, and the profile is
 * marked dirty after each change. CheckEvents drives the lifecycle: it runs on reconnect and after
 * an event mission resolves, walks each enabled template in the config database, assigns the next
 * uncompleted event mission and applies pickup sprite overrides. Dispose removes the three bus
 * listeners the constructor registers.
 */
#define UNITY_ASSERTIONS
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CognitoJSON;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.Util;
using pangolin.Utility;
using UnityEngine;

// Events are things that modulate the missions over time. Can have multiple Events.
public class PlayerEvents : IProfileComponent, System.IDisposable
{
    /// <summary>
    /// Channel name passed to every Logger call in this class so event messages can be filtered
    /// together.
    /// </summary>
    public const string LogCH = "Events";
    /// <summary>
    /// StartCheckEvents adds an entry only when Find by template id returns none, and removes it
    /// once the hide date passes; PopulateFromTO replaces the whole list.
    /// </summary>
    public readonly List<EventEntryTO> EventLog = new List<EventEntryTO>();

    /// <summary>
    /// Progress of an attempt to activate an event, mainly the server-permission path in
    /// TryStartEvent.
    /// </summary>
    public enum ActivationStatus
    {
        NotTrying = 0,
        InProgress = 1,
        Offline = 2,
        Failed = 3
    }

    /// <summary>
    /// Starts at the default NotTrying (0).
    /// </summary>
    private ActivationStatus activationStatus;

    public ActivationStatus CurrentActivationStatus
    {
        get { return activationStatus; }
        // Logs and raises OnActivationStatusChanged only on a real change, so assigning the same
        // value again is silent.
        private set
        {
            if (activationStatus != value)
            {
                activationStatus = value;
                Logger.InfoCh(LogCH, "Activation status changed to: ", activationStatus.ToString());
                OnActivationStatusChanged(activationStatus);
            }
        }
    }
    /// <summary>
    /// Starts as a no-op so the setter can invoke it without a null check; assigning with =
    /// replaces any earlier subscriber rather than adding one.
    /// </summary>
    public Action<ActivationStatus> OnActivationStatusChanged = (a) => { };
    /// <summary>
    /// Cached wrapper returned by ActiveMission, reused while the active event's mission id stays
    /// the same.
    /// </summary>
    private PlayerMissions.MissionEntry _ActiveMission;
    public readonly PlayerProfile Profile;

    public PlayerEvents(PlayerProfile profile)
    {
        // Equals the field's default value, so the setter sees no change and neither logs nor
        // invokes the callback; that is why it can run before Profile is assigned.
        CurrentActivationStatus = ActivationStatus.NotTrying;
        Profile = profile;
        Profile.EventBus.AddListener<MissionComplete>(HandleMissionComplete, null);
        Profile.EventBus.AddListener<MissionResolved>(HandleMissionResolved, null);
        Profile.EventBus.AddListener<NetworkStateChange>(HandleNetworkStateChanged, null);
    }

    /// <summary>
    /// First log entry whose template exists, is enabled and is not Inactive, so Starting, Active
    /// and Finished entries all count. Unlike ActiveEvent, it applies no player level check.
    /// </summary>
    public EventEntryTO ShowingEvent
    {
        get
        {
            if (!FeatureFlags.LiveEvents)
                return null;
            foreach (EventEntryTO evt in EventLog)
            {
                EventTemplate eventTemplate = GameConfigHandler.Instance.Data.GetEventDatabaseById(evt.ActiveEvent);
                if (eventTemplate != null && eventTemplate.Enabled)
                {
                    if (evt.EventState != EventStateType.Inactive)
                        return evt;
                }
            }
            return null;
        }
    }
    /// <summary>
    /// First entry that is Active, has an enabled template and whose player meets MinPlayerLevel;
    /// e.g. a level 4 player and MinPlayerLevel 5 skips that entry and keeps scanning.
    /// </summary>
    public EventEntryTO ActiveEvent
    {
        get
        {
            if (!FeatureFlags.LiveEvents)
                return null;
            foreach (EventEntryTO evt in EventLog)
            {
                EventTemplate eventTemplate = GameConfigHandler.Instance.Data.GetEventDatabaseById(evt.ActiveEvent);
                if (evt.EventState == EventStateType.Active && eventTemplate != null && eventTemplate.Enabled && Profile.Resources.Level >= eventTemplate.MinPlayerLevel)
                    return evt;
            }
            return null;
        }
    }

    /// <summary>
    /// Builds a new MissionEntry only when there is no cached one or the event's mission id differs
    /// from the cached template id. Otherwise the cached instance is returned, or it is cleared
    /// when there is no active event or mission.
    /// </summary>
    public PlayerMissions.MissionEntry ActiveMission
    {
        get
        {
            if (!FeatureFlags.LiveEvents)
                return null;
            // get the active event
            EventEntryTO evt = ActiveEvent;
            if (evt != null && evt.ActiveMission != null)
            {
                if (_ActiveMission == null || _ActiveMission.Template.id != evt.ActiveMission.Mission)
                    _ActiveMission = new PlayerMissions.MissionEntry(evt.ActiveMission);
            }
            else if(evt == null || evt.ActiveMission == null)
            {
                _ActiveMission = null;
            }

            return _ActiveMission;
        }
    }

    /// <summary>
    /// Null when nothing is showing or its template is missing or disabled, zero once the start
    /// date is reached, otherwise the remaining time; e.g. start 10:00 and server time 09:30 gives
    /// 30 minutes.
    /// </summary>
    public TimeSpan? GetTimeUntilEventStarts()
    {
        EventEntryTO evt = ShowingEvent;
        if (evt == null)
            return null;
        EventTemplate eventTemplate = GameConfigHandler.Instance.Data.GetEventDatabaseById(evt.ActiveEvent);
        if (eventTemplate == null || !eventTemplate.Enabled)
            return null;
        var startDate = DateUtils.UnixMsToDateTime(eventTemplate.GetStartDate()).ToUniversalTime();
        var curDate = ServerTime.Instance.GetCurrentTime();

        if (curDate >= startDate)
            return TimeSpan.Zero;
        return startDate - curDate;
    }

    /// <summary>
    /// Measured from ActiveEvent rather than ShowingEvent. Unlike the start countdown, it returns
    /// null instead of zero once the end date has passed.
    /// </summary>
    public TimeSpan? GetTimeUntilEventEnds()
    {
        EventEntryTO evt = ActiveEvent;
        if (evt == null)
            return null;
        EventTemplate eventTemplate = GameConfigHandler.Instance.Data.GetEventDatabaseById(evt.ActiveEvent);
        if (eventTemplate == null || !eventTemplate.Enabled)
            return null;
        var endDate = DateUtils.UnixMsToDateTime(eventTemplate.EndDateMsecs).ToUniversalTime();
        var curDate = ServerTime.Instance.GetCurrentTime();

        if (curDate >= endDate)
            return null;
        return endDate - curDate;
    }

    /// <summary>
    /// Must be called to detach this instance from the profile's event bus; the handlers otherwise
    /// stay registered.
    /// </summary>
    public void Dispose()
    {
        Profile.EventBus.RemoveListener<MissionComplete>(HandleMissionComplete);
        Profile.EventBus.RemoveListener<MissionResolved>(HandleMissionResolved);
        Profile.EventBus.RemoveListener<NetworkStateChange>(HandleNetworkStateChanged);
    }

    /// <summary>
    /// A reconnect reruns the checks, so an event that could not start while Offline gets another
    /// attempt.
    /// </summary>
    private void HandleNetworkStateChanged(NetworkStateChange change)
    {
        if (change.newState == NetworkManager.NetworkState.Connected)
        {
            CheckEvents();
        }
    }

    private void HandleMissionComplete(MissionComplete missionComplete)
    {
        PlayerMissions.MissionEntry mission = missionComplete.mission;
        if (!FeatureFlags.LiveEvents)
            return;
        if (mission != null && mission.Template != null && mission.Template.MissionCategory == MissionCategoryType.Event)
        {
        }
    }

    /// <summary>
    /// Records completion only when the resolved event mission is the active event's current
    /// mission. It notifies the network, appends the id to CompletedMissions, runs the mission
    /// outro and clears the slot.
    /// </summary>
    private void HandleMissionResolved(MissionResolved missionResolved)
    {
        if (!FeatureFlags.LiveEvents)
            return;
        PlayerMissions.MissionEntry mission = missionResolved.mission;
        if (mission != null && mission.Template != null && mission.Template.MissionCategory == MissionCategoryType.Event)
        {
            EventEntryTO evt = ActiveEvent;
            if (evt != null && evt.ActiveMission.Mission == mission.Template.id)
            {
                App.Instance.Network.NotifyEventMissionCompleted(evt.ActiveEvent, mission.Template.id);
                ArrayUtils.AddToArray(ref evt.CompletedMissions, mission.Template.id);
                ShowMissionOutro(mission.Template);
                // Clearing this before CheckEvents matters, because TryStartEventMission only
                // assigns a new mission when ActiveMission is null.
                evt.ActiveMission = null;
            }

            // check to see if there are other missions they can play in the event
            CheckEvents();
        }
    }

    /// <summary>
    /// Discards the in-memory log and takes the profile's entries as they are.
    /// </summary>
    public void PopulateFromTO(UserProfileTO userProfile)
    {
        EventLog.Clear();
        EventLog.AddRange(userProfile.Events);
    }
    /// <summary>
    /// Writes an array snapshot, so later log changes reach the profile only when this is called
    /// again.
    /// </summary>
    public void PopulateToTO(UserProfileTO userProfile)
    {
        userProfile.Events = EventLog.ToArray();
    }

    public void CheckEvents()
    {
        // Each call starts its own profiled coroutine.
        App.Instance.StartProfiledCoroutine("StartCheckEvents", StartCheckEvents());
    }

    private IEnumerator StartCheckEvents()
    {
        if (!FeatureFlags.LiveEvents)
            yield break;

        // Time is read once, so every template in this pass is judged against the same instant
        // even if the loop yields while a start request is pending.
        DateTime now = ServerTime.Instance.GetCurrentTime();
        var db = GameConfigHandler.Instance.Data.EventDatabase;
        foreach (EventTemplate eventTemplate in db)
        {
            if (!eventTemplate.Enabled)
                continue;

            // always fetch the current event state and "fix" it (in the case of bad data)
            EventEntryTO existingEventTO = EventLog.Find(s => s.ActiveEvent == eventTemplate.id);

            // Four template timestamps in Unix milliseconds are converted to UTC. An entry created
            // between show and start stays Starting until a later pass finds now at or past the
            // start date.
            DateTime showDate = DateUtils.UnixMsToDateTime(eventTemplate.ShowDateMsecs).ToUniversalTime();
            DateTime startDate = DateUtils.UnixMsToDateTime(eventTemplate.GetStartDate()).ToUniversalTime();
            DateTime endDate = DateUtils.UnixMsToDateTime(eventTemplate.EndDateMsecs).ToUniversalTime();
            DateTime hideDate = DateUtils.UnixMsToDateTime(eventTemplate.HideDateMsecs).ToUniversalTime();

            // has the event started?
            if (now >= showDate && now < hideDate && existingEventTO == null)  // we've started
            {
                // Created only inside the show window and only if no entry exists; an entry first
                // seen after the hide date is never created.
                existingEventTO = new EventEntryTO()
                {
                    ActiveEvent = eventTemplate.id,
                    ActiveMission = null,
                    CompletedMissions = new string[]{},
                    EventState = EventStateType.Starting,
                };
                EventLog.Add(existingEventTO);
                // Each newly shown event resets the player's PickupCurrency1 balance to zero.
                Profile.Resources.Set(ResourceType.PickupCurrency1, 0, RewardTerminal.EventMission);
                Profile.EventBus.Fire(new EventShownEvent()
                {
                    entry = existingEventTO
                });
                Profile.MarkDirty();
            }

            // start check, if we've hit start date and we are either not on the server or are not the proper state
            if (now >= startDate && now < endDate)
            { 
                // Repeated on every pass within the start window until the entry becomes Active,
                // as long as the player meets the level minimum.
                if (existingEventTO != null && existingEventTO.EventState != EventStateType.Active && Profile.Resources.Level >= eventTemplate.MinPlayerLevel)
                {
                    // The loop waits here for the whole start attempt, including any server round
                    // trip, before judging the remaining templates.
                    yield return App.Instance.StartCoroutine(TryStartEvent(existingEventTO));
                }
            }

            // end check
            bool eventJustFinished = false;
            // Fires EventFinishedEvent once, since entries already Finished or Inactive are
            // skipped.
            if (now >= endDate && existingEventTO != null && existingEventTO.EventState != EventStateType.Finished && existingEventTO.EventState != EventStateType.Inactive)
            {
                existingEventTO.EventState = EventStateType.Finished;
                eventJustFinished = true;
                Profile.EventBus.Fire(new EventFinishedEvent()
                {
                    entry = existingEventTO
                });
                Profile.MarkDirty();
            }

            // hide check
            if (now >= hideDate && existingEventTO != null)
            {
                // When a single pass crosses both end and hide dates, the entry goes Finished then
                // Inactive, so the outro check below fails and no outro runs.
                existingEventTO.EventState = EventStateType.Inactive;
                Profile.EventBus.Fire(new EventHiddenEvent()
                {
                    entry = existingEventTO
                });
                // Removal leaves existingEventTO pointing at the Inactive entry, so the calls
                // below return without acting.
                EventLog.Remove(existingEventTO);
                Profile.MarkDirty();
            }
            
            // check for an outro flow
            if (existingEventTO != null && existingEventTO.EventState == EventStateType.Finished && eventJustFinished)
            {
                ShowOutroFlow(existingEventTO.ActiveEvent);
            }

            // handle starting event missions
            TryStartEventMission(existingEventTO);

            // set overrides for items;
            SetPickupSprite(eventTemplate, existingEventTO);
        }
    }

    /// <summary>
    /// Skipped until the event is past Starting. The event's own sprites are used, then any mission
    /// override wins where it loads.
    /// </summary>
    private void SetPickupSprite(EventTemplate eventTemplate, EventEntryTO existingEventTo)
    {
        if (existingEventTo == null || existingEventTo.EventState == EventStateType.Inactive || existingEventTo.EventState == EventStateType.Starting)
            return;

        if (eventTemplate != null)
        {
            // load all the sprites up
            var generalPickup = TryGetSprite(eventTemplate.PickupCurrency_General);
            var pickup1 = TryGetSprite(eventTemplate.PickupCurrency1);
            var pickup2 = TryGetSprite(eventTemplate.PickupCurrency2);
            var pickup3 = TryGetSprite(eventTemplate.PickupCurrency3);

            // if we are in an active mission, see if we have any mission overrides
            MissionEntryTO activeMission = existingEventTo.ActiveMission;
            if (activeMission != null && !String.IsNullOrEmpty(activeMission.Mission))
            {
                MissionTemplate missionTemplate = GameConfigHandler.Instance.Data.GetMissionDatabaseById(activeMission.Mission);
                if (missionTemplate != null && missionTemplate.EventOverrides != null)
                {
                    // The null-coalescing keeps the event sprite when the override path is empty
                    // or the load returns null.
                    generalPickup = TryGetSprite(missionTemplate.EventOverrides.PickupCurrency_General) ?? generalPickup;
                    pickup1 = TryGetSprite(missionTemplate.EventOverrides.PickupCurrency1) ?? pickup1;
                    pickup2 = TryGetSprite(missionTemplate.EventOverrides.PickupCurrency2) ?? pickup2;
                    pickup3 = TryGetSprite(missionTemplate.EventOverrides.PickupCurrency3) ?? pickup3;
                }
            }
            
            // now set the sprites
            SetPickupSprites(generalPickup, pickup1, pickup2, pickup3);
        }
    }

    /// <summary>
    /// Returns null for an empty path without touching the cache; callers treat null as "no
    /// sprite".
    /// </summary>
    private Sprite TryGetSprite(string path)
    {
        if (string.IsNullOrEmpty(path))
            return null;
        return ResourceCache.Load<Sprite>(path);
    }

    /// <summary>
    /// Null sprites are skipped, so a missing path leaves whatever sprite is currently set for that
    /// slot.
    /// </summary>
    private void SetPickupSprites(Sprite generalPickup, Sprite pickup1, Sprite pickup2, Sprite pickup3)
    {
        // The general pickup replaces the resource sprite for PickupCurrency1, while the numbered
        // pickups go to the event sprite slots.
        if (generalPickup != null)
            GameConfigHandler.Instance.SetResourceSprite(ResourceType.PickupCurrency1, generalPickup);
        if (pickup1 != null)
            GameConfigHandler.Instance.SetEventSprite(GameConfigHandler.EventSprite.PickupCurrency1, pickup1);
        if (pickup2 != null)
            GameConfigHandler.Instance.SetEventSprite(GameConfigHandler.EventSprite.PickupCurrency2, pickup2);
        if (pickup3 != null)
            GameConfigHandler.Instance.SetEventSprite(GameConfigHandler.EventSprite.PickupCurrency3, pickup3);
    }

    /// <summary>
    /// Templates not needing to go online start immediately. A missing template falls through to
    /// the server path, because the first check requires a non-null template.
    /// </summary>
    private IEnumerator TryStartEvent(EventEntryTO existingEventTO)
    {
        EventTemplate template = GameConfigHandler.Instance.Data.GetEventDatabaseById(existingEventTO.ActiveEvent);
        if (template != null && !template.MustGoOnlineToStart)
        {
            StartEvent(existingEventTO);
            yield break;
        }

        // Offline does not retry by itself; CheckEvents must run again, for example from the
        // reconnect handler.
        if (App.Instance.Network == null || App.Instance.Network.State != NetworkManager.NetworkState.Connected)
        {
            CurrentActivationStatus = ActivationStatus.Offline;
            yield break;
        }

        Logger.InfoCh(LogCH, "TryStartEvent - asking game service for permission to start event: ", existingEventTO.ActiveEvent);
        CurrentActivationStatus = ActivationStatus.InProgress;
        yield return App.Instance.StartCoroutine(App.Instance.Network.RequestEventStart(existingEventTO.ActiveEvent, response =>
        {
            if (response != null && response.result == StartEventResult.Ok)
            {
                Logger.InfoCh(LogCH, "TryStartEvent success - game service gave permission to start event: ", existingEventTO.ActiveEvent);
                StartEvent(existingEventTO);
            }
            else
            {
                // Failed is left in place afterwards, so listeners can show the failure until the
                // next attempt changes the status.
                CurrentActivationStatus = ActivationStatus.Failed;
                string result = response != null ? response.result.ToString() : "null";
                Logger.ErrorCh(LogCH, 28, "TryStartEvent failed for event: ", existingEventTO.ActiveEvent, " game service response: ", result);
            }
        }));
        // Resets only if the callback left the status at InProgress; Failed from the callback and
        // NotTrying from StartEvent are kept.
        if (CurrentActivationStatus == ActivationStatus.InProgress)
            CurrentActivationStatus = ActivationStatus.NotTrying;
    }

    /// <summary>
    /// Order matters: the state becomes Active first because TryStartEventMission requires it. The
    /// mission is assigned before SetPickupSprite so its overrides apply, and the mission intro
    /// runs before the event's intro flow.
    /// </summary>
    private void StartEvent(EventEntryTO existingEventTO)
    {
        existingEventTO.EventState = EventStateType.Active;
        TryStartEventMission(existingEventTO);

        var eventTemplate = GameConfigHandler.Instance.Data.GetEventDatabaseById(existingEventTO.ActiveEvent);
        SetPickupSprite(eventTemplate, existingEventTO);
        Profile.EventBus.Fire(new EventStartedEvent()
        {
            entry = existingEventTO
        });
        Profile.MarkDirty();
        CurrentActivationStatus = ActivationStatus.NotTrying;
        ShowIntroFlow(existingEventTO.ActiveEvent);
    }

    /// <summary>
    /// Runs only when the mission has event overrides with an intro flow.
    /// </summary>
    private void ShowMissionIntro(MissionTemplate missionTemplate)
    {
        if (missionTemplate != null && 
            missionTemplate.EventOverrides != null &&
            missionTemplate.EventOverrides.IntroFlow != null)
        {
            TryStartFlow(missionTemplate.EventOverrides.IntroFlow);
        }
    }

    /// <summary>
    /// Runs when an event mission resolves, if its overrides define an outro flow.
    /// </summary>
    private void ShowMissionOutro(MissionTemplate missionTemplate)
    {
        if (missionTemplate != null &&
            missionTemplate.EventOverrides != null &&
            missionTemplate.EventOverrides.OutroFlow != null)
        {
            TryStartFlow(missionTemplate.EventOverrides.OutroFlow);
        }
    }

    /// <summary>
    /// Shown after a successful StartEvent, if the event template defines an intro flow.
    /// </summary>
    private void ShowIntroFlow(string templateId)
    {
        var template = GameConfigHandler.Instance.Data.GetEventDatabaseById(templateId);
        if (template != null && template.IntroFlow != null)
        {
            TryStartFlow(template.IntroFlow);
        }
    }

    /// <summary>
    /// Shown only from StartCheckEvents on the pass where the event turns Finished.
    /// </summary>
    private void ShowOutroFlow(string templateId)
    {
        
        var template = GameConfigHandler.Instance.Data.GetEventDatabaseById(templateId);
        if (template != null && template.OutroFlow != null)
        {
            TryStartFlow(template.OutroFlow);
        }
    }

    /// <summary>
    /// Expects a non-null template; each caller checks the flow before calling. The flow starts
    /// only if the profile meets its requirements.
    /// </summary>
    private void TryStartFlow(OnboardingFlowTemplate template)
    {
        // start the intro flow if we can
        if (template.CheckRequirements(Profile))
        {
            App.Instance.StartOnboardingFlow(template);
        }
    }

    /// <summary>
    /// Assigns a mission only to an Active entry whose slot is empty. It takes the first non-null
    /// template mission, in template order, that is not in CompletedMissions; a null list counts as
    /// nothing completed.
    /// </summary>
    private void TryStartEventMission(EventEntryTO existingEventTO)
    {
        if (existingEventTO != null && 
            existingEventTO.EventState == EventStateType.Active && 
            existingEventTO.ActiveMission == null)
        {
            EventTemplate template = GameConfigHandler.Instance.Data.GetEventDatabaseById(existingEventTO.ActiveEvent);
            if (template != null && template.Enabled)
            {
                // pick the first mission not yet completed
                List<MissionTemplate> missions = new List<MissionTemplate>(template.EventMissions);
                // Example: missions [A, B, C] with A completed picks B; when all are completed
                // nothing is assigned and the slot stays null.
                MissionTemplate chosenMission = missions.Where(s => s != null && (existingEventTO.CompletedMissions == null || !existingEventTO.CompletedMissions.Contains(s.id))).FirstOrDefault();
                if (chosenMission != null)
                {
                    // setup mission start
                    var instanceMission = new MissionEntryTO();
                    instanceMission.Mission = chosenMission.id;
                    // Global-scope missions take the current stat value as their baseline, so
                    // progress counts from now. For example, a stat at 120 gives Start and Current
                    // 120; other scopes start at 0.
                    instanceMission.Start = (chosenMission.Scope == StatScopeType.Global ? Profile.Stats.Get(chosenMission.Stat) : 0);
                    instanceMission.Current = instanceMission.Start;
                    instanceMission.Active = true;
                    instanceMission.IsNew = true;

                    // start the missions
                    existingEventTO.ActiveMission = instanceMission;
                    Profile.MarkDirty();
                    // The server is told about the start and analytics records it, with the event
                    // id passed as the event name.
                    App.Instance.Network.NotifyEventMissionStart(template.id, chosenMission.id);
                    var eventName = template.id;
                    PangolinAnalytics.TrackMissionStart(chosenMission.id, eventName);
                    ShowMissionIntro(chosenMission);
                }
            }
        }
    }

    /// <summary>
    /// Returns null for None or when no event is active. Otherwise it takes the event template's
    /// prefab for the requested kind, and a non-empty mission override replaces it.
    /// </summary>
    public string GetEventPrefabPath(EventPrefabOverrideType templateEventPrefabOverride)
    {
        string eventPrefabPath = null;
        if (templateEventPrefabOverride != EventPrefabOverrideType.None && ActiveEvent != null)
        {
           EventTemplate template = GameConfigHandler.Instance.Data.GetEventDatabaseById(ActiveEvent.ActiveEvent);
           if (template != null)
           {
               switch (templateEventPrefabOverride)
               {
                   case EventPrefabOverrideType.BigVehicle:
                       // Override kinds other than the two handled here leave the path null.
                       eventPrefabPath = template.EventBigVehiclePrefab;
                       break;
                   case EventPrefabOverrideType.NormalVehicle:
                       eventPrefabPath = template.EventVehiclePrefab;
                       break;
               }
           }
           
            // handle mission overrides
            if (ActiveEvent.ActiveMission != null && !String.IsNullOrEmpty(ActiveEvent.ActiveMission.Mission))
            {
                var template2 = GameConfigHandler.Instance.Data.GetMissionDatabaseById(ActiveEvent.ActiveMission.Mission);
                if (template2 != null && template2.EventOverrides != null)
                {
                    switch (templateEventPrefabOverride)
                    {
                        case EventPrefabOverrideType.BigVehicle:
                            // Example: BigVehicle with event prefab set and mission override empty
                            // keeps the event prefab; a non-empty override wins.
                            eventPrefabPath = String.IsNullOrEmpty(template2.EventOverrides.EventBigVehiclePrefab) ? eventPrefabPath : template2.EventOverrides.EventBigVehiclePrefab;
                            break;
                        case EventPrefabOverrideType.NormalVehicle:
                            eventPrefabPath = String.IsNullOrEmpty(template2.EventOverrides.EventVehiclePrefab) ? eventPrefabPath : template2.EventOverrides.EventVehiclePrefab;
                            break;
                    }
                }
            }
        }
        return eventPrefabPath;
    }
}
