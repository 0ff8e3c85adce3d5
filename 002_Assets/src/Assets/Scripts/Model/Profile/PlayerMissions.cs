/*
 * Tracks a player's missions: stat updates from the profile event bus push entries forward, an
 * entry is marked complete once its progress reaches the template amount, and resolving it later
 * grants rewards and stars that advance the mission rank. Only the first ActiveMissionCount
 * entries, capped by global config, count as slots. Resolved entries are removed and the slots
 * refilled by weighted random picks, either right after resolving or when the job charger fills
 * over time at a buff-dependent rate. An event mission held by the profile's events joins progress
 * and completion, and all state is loaded from and written back to the user profile transfer
 * object.
 */
using System;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.Util;
using pelvotro.pangolin.model;
using UnityEngine;
using pelvotro.pangolin.events;

public class PlayerMissions : IProfileComponent
{
    public const string LogCH = "Missions";

    public readonly PlayerProfile Profile;

    private JobCharger JobCharger;

    /// <summary>
    /// Entries in slot order; only the first ActiveMissionCount are treated as slots, and an entry
    /// whose Active flag is false is skipped by progress until RefreshDailyMissions activates it.
    /// </summary>
    public readonly List<MissionEntry> ActiveMissions = new List<MissionEntry>();
    /// <summary>
    /// Shared buffer returned by AllActiveMissions; each call clears and refills it, so a list held
    /// by a caller changes on the next call.
    /// </summary>
    private readonly List<MissionEntry> allActiveMissionsCache = new List<MissionEntry>();
    /// <summary>
    /// Ids of CompleteOnce templates already resolved; restocking never offers these again.
    /// </summary>
    public readonly List<string> CompletedMissions = new List<string>();

    public MissionEntry GetActiveEventMission()
    {
        if (Profile == null
            || Profile.Events == null)
            return null;

        return Profile.Events.ActiveMission;
    }

    public List<MissionEntry> AllActiveMissions()
    {
        GetAllActiveMissions(allActiveMissionsCache);
        return allActiveMissionsCache;
    }

    /// <summary>
    /// The event mission is added last and never lives in ActiveMissions, so slot counts and the
    /// slot limit don't include it.
    /// </summary>
    private void GetAllActiveMissions(List<MissionEntry> activeMissionsCache)
    {
        activeMissionsCache.Clear();

        for (int i = 0; i < ActiveMissions.Count; i++)
        {
            var mission = ActiveMissions[i];
            if (mission.Entry.Active)
                activeMissionsCache.Add(mission);
        }

        var eventMission = GetActiveEventMission();
        if (eventMission != null)
            activeMissionsCache.Add(eventMission);
    }

    /// <summary>
    /// Case-insensitive id match among active entries only; null entries, transfer objects,
    /// templates or ids are skipped instead of throwing, and the event mission is not searched.
    /// </summary>
    public MissionEntry GetActiveMission(string activeMissionId)
    {
        for (int i = 0; i < ActiveMissions.Count; i++)
        {
            var mission = ActiveMissions[i];
            if (null != mission
                && null != mission.Entry
                && mission.Entry.Active
                && null != mission.Template
                && null != mission.Template.id
                && mission.Template.id.Equals(activeMissionId, StringComparison.OrdinalIgnoreCase)
                )
                return mission;
        }

        return null;
    }

    /// <summary>
    /// Slots in use, clipped to the configured limit; e.g. 5 entries with a limit of 3 gives 3.
    /// </summary>
    public int ActiveMissionCount { get { return Mathf.Min(ActiveMissions.Count, GameConfigHandler.Instance.Data.GlobalConfig.ActiveMissionCount); } }
    /// <summary>
    /// Subscribes to stat and scope events on the profile's bus; Dispose must remove them, or the
    /// bus keeps calling into this instance.
    /// </summary>
    public PlayerMissions(PlayerProfile profile)
    {
        Profile = profile;
        Profile.EventBus.AddListener<StatUpdate>(OnStatUpdated);
        Profile.EventBus.AddListener<StatScopeAdded>(OnScopeAdded);
        Profile.EventBus.AddListener<StatScopeRemoved>(OnScopeRemoved);
        JobCharger = new JobCharger();
    }

    public MissionRankTemplate MissionRank { get; private set; }
    public TimeSpan RemainingCooldown { get; private set; }

    /// <summary>
    /// True if any incomplete active mission, the event mission included, counts this stat.
    /// </summary>
    internal bool IsStatTracked(StatType dodgedStat)
    {
        foreach (var mission in AllActiveMissions())
        {
            if (mission.Entry.Complete)
                continue;
            if (mission.Template.Stat != dodgedStat)
                continue;
            return true;
        }

        return false;
    }

    public void Dispose()
    {
        Profile.EventBus.RemoveListener<StatUpdate>(OnStatUpdated);
        Profile.EventBus.RemoveListener<StatScopeAdded>(OnScopeAdded);
        Profile.EventBus.RemoveListener<StatScopeRemoved>(OnScopeRemoved);
    }

    /// <summary>
    /// Pairs a stored entry with its config template; the one-argument constructor looks the
    /// template up by the entry's mission id, and that lookup can give null for an id missing from
    /// config.
    /// </summary>
    public class MissionEntry
    {
        public MissionEntryTO Entry;
        public MissionTemplate Template;

        public MissionEntry(MissionEntryTO entry)
        {
            Entry = entry;
            Template = GameConfigHandler.Instance.Data.GetMissionDatabaseById(entry.Mission);
        }

        public MissionEntry(MissionEntryTO entry, MissionTemplate template)
        {
            Entry = entry;
            Template = template;
        }

        /// <summary>
        /// Scope is copied from Template on first read and cached, so a null Template fails only
        /// when Scope is first read.
        /// </summary>
        private StatScopeType? _scope;

        public StatScopeType Scope
        {
            get
            {
                if (!_scope.HasValue)
                    _scope = Template.Scope;

                return _scope.Value;
            }
        }
    }

    public enum ResolveMissionResult
    {
        Success,
        Error_MissionNotComplete,
        Error_InvalidTO,
        Error_InvalidTemplate,
        Error_MissionAlreadyResolved
    }

    public enum CompleteMissionResult
    {
        Success,
        Error_ConditionsNotComplete,
        Error_InvalidTemplate,
        Error_MissionAlreadyComplete,
        Error_InvalidTO
    }

    public enum CompleteMissionRankResult
    {
        Success,
        Error_NoActiveRank,
        Error_CantAfford
    }

    /// <summary>
    /// Lazy iterator: nothing is resolved until the caller enumerates it, and the refill runs only
    /// once enumeration reaches the end. With a non-Real op every entry that passes the checks is
    /// still yielded, but nothing changes and no refill happens.
    /// </summary>
    public IEnumerable<MissionEntry> ResolveMissions(MissionCategoryType resolveCategory, bool refillResolved = false, OpTypes op = OpTypes.Real)
    {
        var count = 0;
        // Entries past the slot limit are not resolved here.
        for (int i = 0; i < ActiveMissionCount; i++)
        {
            var mission = (MissionCategoryType)ActiveMissions[i].Template.MissionCategory;
            if (mission == resolveCategory)
            {
                var result = ResolveMission(ActiveMissions[i], op);
                if (result == ResolveMissionResult.Success)
                {
                    count++;
                    yield return ActiveMissions[i];
                }
            }
        }

        // Draws as many new missions as were resolved, always from the Daily category; e.g. two
        // resolved entries are removed by the refresh and two templates are drawn to refill.
        if (count > 0 && refillResolved && op == OpTypes.Real)
            RefreshDailyMissions(true, true, count);
    }

    private void OnScopeRemoved(StatScopeRemoved obj)
    {
        OnScopeChanged(obj.scope);
    }

    private void OnScopeAdded(StatScopeAdded obj)
    {
        OnScopeChanged(obj.scope);
    }

    /// <summary>
    /// Adding or removing a non-global scope resets every tracked mission in that scope to zero
    /// progress, matching the zero Start such missions get when they are stocked; global missions
    /// keep their progress.
    /// </summary>
    private void OnScopeChanged(StatScopeType scope)
    {
        if (scope == StatScopeType.Global)
            return;

        foreach (var entry in AllActiveMissions())
        {
            if (entry.Scope == scope)
            {
                entry.Entry.Start = 0;
                entry.Entry.Current = 0;
                Profile.EventBus.Fire(new MissionUpdated() { mission = entry });
            }
        }
    }

    private void OnStatUpdated(StatUpdate statUpdate)
    {
        // A race whose settings say so (a holiday's) progresses no mission.
        var race = App.Instance ? App.Instance.GameRunner : null;
        if (race && race.GameSession != null && race.GameSession.Settings != null && !race.GameSession.Settings.ProgressMissions)
            return;

        // Regular entries are handled first, then the event mission, through the same filters.
        for (int i = 0; i < ActiveMissions.Count; i++)
        {
            var mission = ActiveMissions[i];
            if (!mission.Entry.Active)
                continue;

            HandleStatUpdateForMission(statUpdate, mission);
        }

        var eventMission = GetActiveEventMission();
        if (eventMission != null)
            HandleStatUpdateForMission(statUpdate, eventMission);
    }

    /// <summary>
    /// Progress counts only for an incomplete mission that tracks this stat in the same scope, and
    /// only if every non-NONE template tag is currently active on the profile.
    /// </summary>
    private void HandleStatUpdateForMission(StatUpdate statUpdate, MissionEntry mission)
    {
        if (mission == null)
            return;

        if (mission.Entry.Complete)
            return;
        if (mission.Template.Stat != statUpdate.StatType)
            return;

        if (mission.Scope != statUpdate.TrackingScope)
            return;

        if (mission.Template.Tags != null)
        {
            var tagsValid = true;
            for (int j = 0; j < mission.Template.Tags.Length; j++)
            {
                var tag = mission.Template.Tags[j];
                if (tag == MissionTagType.NONE)
                    continue;
                if (!Profile.MissionTags.IsTagActive(tag))
                {
                    tagsValid = false;
                    break;
                }
            }

            if (!tagsValid)
                return;
        }

        // Applies the stat's change, not its value, and never lets progress fall below Start; e.g.
        // Start 10, Current 12 and the stat going from 7 to 2 gives max(7, 10) = 10.
        var diff = statUpdate.NewAmount - statUpdate.OldAmount;
        mission.Entry.Current = Math.Max(mission.Entry.Current + diff, mission.Entry.Start);
        Profile.EventBus.Fire(new MissionUpdated() { mission = mission });

        // Tried after every counted update; until Current reaches Start plus Amount it returns an
        // error code and changes nothing.
        CompleteMission(mission);
    }

    /// <summary>
    /// Spends the rank's star cost, grants its rewards and moves to the next rank from config.
    /// ResolveMission calls this after each star it adds, so a rank completes as soon as enough
    /// stars are held.
    /// </summary>
    private CompleteMissionRankResult CompleteMissionRank(OpTypes op = OpTypes.Real)
    {
        if (MissionRank == null)
            return CompleteMissionRankResult.Error_NoActiveRank;
        if (!Profile.Resources.CanAfford(ResourceType.MissionStars, MissionRank.starCount))
            return CompleteMissionRankResult.Error_CantAfford;

        if (op == OpTypes.Real)
        {
            Profile.Resources.Spend(ResourceType.MissionStars, MissionRank.starCount, RewardTerminal.MissionRank);

            foreach (var reward in MissionRank.Rewards)
            {
                Profile.Resources.Add(reward, false, false, true, RewardTerminal.MissionRank);
            }

            Profile.EventBus.Fire(new MissionRankComplete() { missionRank = MissionRank });

            MissionRank = GameConfigHandler.Instance.GetNextMissionRank(MissionRank);
            Profile.EventBus.Fire(new MissionRankStarted() { missionRank = MissionRank });
        }

        return CompleteMissionRankResult.Success;
    }

    private string GetActiveLiveEventId()
    {
        if (Profile != null 
            && Profile.Events != null 
            && Profile.Events.ActiveEvent != null)
            return Profile.Events.ActiveEvent.ActiveEvent;

        return null;
    }

    /// <summary>
    /// Marks the entry complete but not resolved; with a non-Real op it only reports whether
    /// completion would succeed.
    /// </summary>
    public CompleteMissionResult CompleteMission(MissionEntry entry, OpTypes op = OpTypes.Real)
    {
        var entryTO = entry.Entry;
        if (entryTO == null)
            return CompleteMissionResult.Error_InvalidTO;
        if (entryTO.Complete)
            return CompleteMissionResult.Error_MissionAlreadyComplete;

        var template = entry.Template;
        if (template == null)
            return CompleteMissionResult.Error_InvalidTemplate;

        if (!CheckMissionComplete(entry))
            return CompleteMissionResult.Error_ConditionsNotComplete;

        if (op == OpTypes.Real)
        {
            entryTO.Complete = true;
            
            Profile.EventBus.Fire(new MissionComplete() { mission = entry });
            Profile.Stats.Add(StatType.MissionsCompleted, 1);

            // Runs after Complete is set, so this entry is counted as pending.
            RefreshPendingResolveMissionCount();
            Profile.MarkDirty();

            var liveEventId = GetActiveLiveEventId();
            PangolinAnalytics.TrackMissionComplete(entry.Template.id, liveEventId);
        }

        return CompleteMissionResult.Success;
    }

    /// <summary>
    /// Needs a completed, unresolved entry; Resolved is set before rewards are granted, so a second
    /// call returns Error_MissionAlreadyResolved and grants nothing.
    /// </summary>
    public ResolveMissionResult ResolveMission(MissionEntry entry, OpTypes op = OpTypes.Real)
    {
        var entryTO = entry.Entry;
        if (entryTO == null)
            return ResolveMissionResult.Error_InvalidTO;
        if (!entryTO.Complete)
            return ResolveMissionResult.Error_MissionNotComplete;
        if (entryTO.Resolved)
            return ResolveMissionResult.Error_MissionAlreadyResolved;

        var template = entry.Template;
        if (template == null)
            return ResolveMissionResult.Error_InvalidTemplate;

        if (op == OpTypes.Real)
        {
            entryTO.Resolved = true;

            // Event missions are never added to CompletedMissions, even when CompleteOnce is set.
            if (template.MissionCategory != MissionCategoryType.Event && template.CompleteOnce)
            {
                if (!CompletedMissions.Contains(template.id))
                    CompletedMissions.Add(template.id);
            }

            // Storyline and tutorial rewards are added with the latch flag set, and event missions
            // report their rewards to a separate terminal.
            var latch = template.MissionCategory == MissionCategoryType.Storyline || template.MissionCategory == MissionCategoryType.Tutorial;
            var terminal = template.MissionCategory == MissionCategoryType.Event ? RewardTerminal.EventMissionResolved : RewardTerminal.MissionResolved;

            foreach (var reward in template.Rewards)
            {
                Profile.Resources.Add(reward, template.RewardsScaleWithLevel, latch, true, terminal);
                PangolinAnalytics.TrackReward(null, "Mission", reward.type.ToString(), reward.amount);
            }
            if (template.ChestReward != null)
            {
                if (Profile.RewardCounter.CanConsumeChest(template.ChestReward))
                {
                    Profile.AwardChest(template.ChestReward, template.id, terminal, false, true);
                }
            }

            Profile.Stats.Add(StatType.MissionsRewarded, 1);
            Profile.EventBus.Fire(new MissionResolved() { mission = entry });

            // Stars are added one at a time with a rank check after each, so one mission can
            // finish several ranks; e.g. holding 1 star against a rank cost of 2, the first of 3
            // new stars completes that rank.
            for (int i = 0; i < template.NumStars; i++)
            {
                Profile.Resources.Add(ResourceType.MissionStars, 1, false, true, terminal);
                CompleteMissionRank();
            }

            RefreshPendingResolveMissionCount();
            Profile.MarkDirty();

            var liveEventId = GetActiveLiveEventId();
            PangolinAnalytics.TrackMissionClaimed(entry.Template.id, liveEventId);
        }

        return ResolveMissionResult.Success;
    }

    /// <summary>
    /// Counts every entry in ActiveMissions, not just slots, that is complete but unresolved; the
    /// event mission is not included.
    /// </summary>
    private void RefreshPendingResolveMissionCount()
    {
        var count = 0;
        for (int i = 0; i < ActiveMissions.Count; i++)
        {
            if (ActiveMissions[i] != null
                && ActiveMissions[i].Entry.Complete
                && !ActiveMissions[i].Entry.Resolved)
                count++;
        }

        Profile.Stats.Set(StatType.MissionsPendingResolution, count);
    }

    /// <summary>
    /// Progress is measured from Start, so a global mission counts only stat gained after it began;
    /// e.g. Start 40 and Amount 10 needs Current 50.
    /// </summary>
    public bool CheckMissionComplete(MissionEntry mission)
    {
        return mission.Entry.Current >= mission.Entry.Start + mission.Template.Amount;
    }

    /// <summary>
    /// Works in a fixed order: complete what is finished, drop resolved entries, activate dormant
    /// entries now inside the slot limit, draw up to restockMissions new templates, then reset the
    /// job charger if every slot is full.
    /// </summary>
    public void RefreshDailyMissions(bool autoComplete = true, bool removeResolved = true, int restockMissions = 0, MissionCategoryType missionCategoryTypes = MissionCategoryType.Daily)
    {
        if (autoComplete)
        {
            for (int i = 0; i < ActiveMissionCount; i++)
                CompleteMission(ActiveMissions[i]);
        }

        if (removeResolved)
        {
            var numRemoved = ActiveMissions.RemoveAll(s => s.Entry.Resolved);
            if (numRemoved > 0)
                Profile.MarkDirty();
        }

        for (int i = 0; i < ActiveMissionCount; i++)
        {
            var isActive = ActiveMissions[i].Entry.Active;
            if (!isActive)
            {
                var resource = ActiveMissions[i].Entry;
                var missionTemplate = ActiveMissions[i].Template;
                // A global mission starts from the stat's current total, so earlier progress
                // doesn't count; scoped missions start at 0.
                resource.Start = (missionTemplate.Scope == StatScopeType.Global) ? Profile.Stats.Get(missionTemplate.Stat) : 0;
                resource.Current = resource.Start;
                resource.Active = true;

                Profile.MarkDirty();
            }
        }

        if (restockMissions > 0)
        {
            var level = Profile.Resources.Level;
            // Candidates are templates of the requested category inside the player's level range,
            // minus CompleteOnce templates already resolved.
            var missions =
                ArrayUtils.FindAll(GameConfigHandler.Instance.Data.MissionDatabase,
                    s => s.MissionCategory == missionCategoryTypes
                         && level >= s.MinLevel
                         && level <= s.MaxLevel
                         && (!s.CompleteOnce || !CompletedMissions.Contains(s.id))
                );

            // Stops once slots are full, the restock count runs out, or no candidate is left.
            for (;
                ActiveMissionCount < GameConfigHandler.Instance.Data.GlobalConfig.ActiveMissionCount && restockMissions > 0;
                restockMissions--)
            {
                // The weighted pick skips templates already present in ActiveMissions, so no
                // template appears twice.
                var missionTemplate = ArrayRandom.SelectWeighted(
                    missions.Length,
                    i => missions[i].Weighting,
                    i => missions[i],
                    t => ActiveMissions.Find(s => s.Template.id == t.id) == null
                    );

                if (missionTemplate == null)
                    break;

                var entry = new MissionEntryTO();
                entry.Mission = missionTemplate.id;

                entry.Start = (missionTemplate.Scope == StatScopeType.Global) ? Profile.Stats.Get(missionTemplate.Stat) : 0;
                entry.Current = entry.Start;
                // The loop only runs while Count is below the limit, so the new entry is active.
                entry.Active = (ActiveMissions.Count < GameConfigHandler.Instance.Data.GlobalConfig.ActiveMissionCount);
                entry.IsNew = true;

                ActiveMissions.Add(new MissionEntry(entry));

                Profile.MarkDirty();
                var currentEventId = GetActiveLiveEventId();
                PangolinAnalytics.TrackMissionStart(missionTemplate.id, currentEventId);
            }
        }

        if (ActiveMissionCount == GameConfigHandler.Instance.Data.GlobalConfig.ActiveMissionCount)
            JobCharger.Reset();
    }

    /// <summary>
    /// Entries whose template id is no longer in config are dropped while loading.
    /// </summary>
    public void PopulateFromTO(UserProfileTO profile)
    {
        MissionRank = GameConfigHandler.Instance.Data.GetMissionRankDatabaseById(profile.MissionRank);
        ActiveMissions.Clear();
        foreach (var entry in profile.Missions)
        {
            var template = GameConfigHandler.Instance.Data.GetMissionDatabaseById(entry.Mission);
            if (template != null)
                ActiveMissions.Add(new MissionEntry(entry, template));
        }

        CompletedMissions.Clear();
        CompletedMissions.AddRange(profile.CompletedMissions);

        JobCharger.Set(profile.JobChargeTsMs, profile.JobChargeProgress);

        // If the DB holds a bad value we need to snap back to valid requiring a full refresh
        var currentMissionProgress = GetCurrentJobChargeProgress();
        if (currentMissionProgress < 0.0f)
            JobCharger.Reset();
    }

    public void PopulateToTO(UserProfileTO profile)
    {
        profile.MissionRank = MissionRank.id;
        profile.Missions = ActiveMissions.ConvertAll(s => s.Entry).ToArray();
        profile.CompletedMissions = CompletedMissions.ToArray();
        profile.JobChargeTsMs = DateUtils.DateTimeToUnixMs(JobCharger.JobChargeTime);
        profile.JobChargeProgress = JobCharger.JobChargeProgress;
    }

    public bool AreThereJobsToRecharge()
    {
        return ActiveMissionCount < GameConfigHandler.Instance.GlobalConfig.ActiveMissionCount;
    }

    /// <summary>
    /// Fraction of the next job charged, where 1.0 or more means a job is ready; the buff rate is
    /// taken at the current time.
    /// </summary>
    public float GetCurrentJobChargeProgress()
    {
        var currentTime = ServerTime.Instance.GetCurrentTime();
        var jobRate = Profile.Buffs.GetJobRechargeRateMultiplier(currentTime);
        return JobCharger.GetJobChargeProgress(currentTime, jobRate);
    }

    /// <summary>
    /// Steps the charger through each buff change between its last time and now, so every interval
    /// charges at the rate in force then, before checking whether a job is ready. The step loop is
    /// capped at 5000 iterations.
    /// </summary>
    public void CheckForJobRefresh()
    {
        if (AreThereJobsToRecharge())
        {
            var currentTime = ServerTime.Instance.GetCurrentTime();

            for (int i = 0; i < 5000; ++i)
            {
                var nextBuffEventTime = Profile.Buffs.GetNextBuffEvent(JobCharger.JobChargeTime);
                if (currentTime > nextBuffEventTime)
                    AdvanceJobChargeTime(nextBuffEventTime);
                else
                    break;
            }

            var jobChargeProgress = GetCurrentJobChargeProgress();
            if (jobChargeProgress >= 1.0f)
            {
                // Only one new mission is drawn per call, whatever the progress value.
                AdvanceJobChargeTime(currentTime);
                JobCharger.ConsumeOneCharge();

                RefreshDailyMissions(true, true, 1);
                Profile.EventBus.Fire(new MissionRefreshFinished());
                Profile.MarkDirty();
            }
        }
    }

    private void AdvanceJobChargeTime(DateTime targetTime)
    {
        // The rate is read at the charger's own time, the start of the interval being advanced.
        float jobRate = Profile.Buffs.GetJobRechargeRateMultiplier(JobCharger.JobChargeTime);
        JobCharger.AdvanceJobChargeTime(targetTime, jobRate);
    }

    internal TimeSpan GetTimeUntilNextJob()
    {
        // Uses the base recharge time; e.g. progress 0.25 with 600 recharge seconds gives 450
        // seconds.
        return TimeSpan.FromSeconds((1.0f - GetCurrentJobChargeProgress()) * GameConfigHandler.Instance.Data.GlobalConfig.JobRechargeSeconds);
    }

    /// <summary>
    /// Simulates charging on a copy of the charger in steps that end at either the next buff change
    /// or the moment a job finishes, until enough jobs exist to fill every slot. Returns the
    /// simulated time, or the current time when no jobs are needed.
    /// </summary>
    public DateTime CalculateTimeJobsRecharged()
    {
        int numJobsNeeded = GameConfigHandler.Instance.Data.GlobalConfig.ActiveMissionCount - ActiveMissionCount;
        DateTime simulatedTimeUTCSource = ServerTime.Instance.GetCurrentTime();

        var simJobs = new JobCharger(JobCharger);
        int jobRechargeSeconds          = GameConfigHandler.Instance.Data.GlobalConfig.JobRechargeSeconds;

        int maxIterations = 5000;
        while (numJobsNeeded > 0 && maxIterations-- > 0)
        {
            DateTime nextBuffEventUTCTime   = Profile.Buffs.GetNextBuffEvent(simulatedTimeUTCSource);
            float buffRateMultiplier        = Profile.Buffs.GetJobRechargeRateMultiplier(nextBuffEventUTCTime);

            // Time to finish the current charge at this rate; e.g. progress 0.5, 600 recharge
            // seconds and rate 2 give 150 seconds.
            DateTime completeProgressUTCTime    = simulatedTimeUTCSource.AddSeconds((1.0f - simJobs.JobChargeProgress) * jobRechargeSeconds / buffRateMultiplier);

            simulatedTimeUTCSource = (completeProgressUTCTime < nextBuffEventUTCTime) ? completeProgressUTCTime : nextBuffEventUTCTime;
            simJobs.AdvanceJobChargeTime(simulatedTimeUTCSource, buffRateMultiplier);

            // One step can finish more than one job; each is consumed and counted.
            while (simJobs.JobChargeProgress >= 1.0f)
            {
                numJobsNeeded--;
                simJobs.ConsumeOneCharge();
            }
        }

        if (maxIterations <= 0)
            Logger.Error(14, "Jobs: Infinite loop", simulatedTimeUTCSource, simJobs.JobChargeProgress, simJobs.JobChargeTime);

        return simulatedTimeUTCSource;
    }
}
