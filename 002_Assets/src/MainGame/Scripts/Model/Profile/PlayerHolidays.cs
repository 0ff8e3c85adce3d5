/*
 * Tracks the player's registration in the current holiday event and works out which phase that
 * event is in. The phases depend on config dates and the saved leaderboard group times. Two
 * coroutines run on this state: EventFirerTask sleeps until the next phase boundary and fires
 * HolidayStateChange, and LeaderboardUpdaterTask polls the server for leaderboard pages and
 * missing player info while the player stays registered. ReceivedHolidayStart records a new
 * registration and raises dirty flags that wake both loops. Reward claiming, onboarding tutorial
 * flows and saving to and loading from UserProfileTO all read and write the same registration
 * fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.network;
using pelvotro.pangolin.Util;
using pelvotro.rpc;
using JetBrains.Annotations;
using pangolin.Utility;
using TorviNex.Linq;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace pelvotro.pangolin.model
{
    public class PlayerHolidays : IProfileComponent, IPlayerHolidays, IDisposable
    {
        private readonly IPlayerProfile profile;
        private readonly GameConfigHandler gameConfigHandler;
        private readonly LeaderboardModel leaderboardModel;

        /// <summary>
        /// Registration data. A non-empty leaderboardGroupId together with a matching holidayId
        /// means the player is registered for that holiday; PopulateToTO saves a holiday model only
        /// when the group id is set.
        /// </summary>
        private string leaderboardGroupId;
        private string holidayId;
        private DateTime leaderboardGroupStartTime;
        private DateTime leaderboardGroupEndTime;
        private bool claimedReward;
        /// <summary>
        /// Holds only the most recent tutorial type shown, so each type is suppressed only while it
        /// stays the latest one.
        /// </summary>
        private HolidayModelTutorial lastTutorialShown;

        // runtime
        private bool eventStatusDirty;
        /// <summary>
        /// Set by ReceivedHolidayStart or MarkLeaderboardDirty to cut short
        /// LeaderboardUpdaterTask's refresh wait; cleared after each successful fetch.
        /// </summary>
        private bool leaderboardDirty;

        /// <summary>
        /// Keeps this value until the LeaderboardPosition setter assigns one; nothing else in this
        /// class writes it.
        /// </summary>
        private int leaderboardPosition = Int32.MaxValue-1;

        /// <summary>
        /// The holiday EventFirerTask is watching. HandleStatUpdate uses it to decide whether a
        /// stat change could alter entry requirements and so the state.
        /// </summary>
        private HolidayConfig awaitingHoliday;

        
        public PlayerHolidays(IPlayerProfile profile, GameConfigHandler gameConfigHandler)
        {
            this.gameConfigHandler = gameConfigHandler;
            this.profile = profile;
            leaderboardModel = new LeaderboardModel(new HolidayLeaderboardSettings(this));
            profile.EventBus.AddListener<StatUpdate>(HandleStatUpdate);
        }

        public IPlayerProfile Profile
        {
            get { return profile; }
        }

        public LeaderboardModel LeaderboardModel
        {
            get { return leaderboardModel; }
        }

        public string LeaderboardGroupId
        {
            get { return leaderboardGroupId; }
        }

        public DateTime LeaderboardGroupEndTime
        {
            get { return leaderboardGroupEndTime; }
        }

        public int LeaderboardPosition
        {
            get { return leaderboardPosition; }
            set { leaderboardPosition = value; }
        }

        public void Dispose()
        {
            profile.EventBus.RemoveListener<StatUpdate>(HandleStatUpdate);
        }

        private void HandleStatUpdate(StatUpdate statUpdate)
        {
            // Only stats that the watched holiday declares as relevant wake the event loop; with
            // no holiday watched, stat updates are ignored.
            if (awaitingHoliday != null)
            {
                if (awaitingHoliday.IsAffectedBy(statUpdate.StatType))
                {
                    eventStatusDirty = true;
                }
            }
        }
        

        public HolidayState GetCurrentHolidayState()
        {
            return GetHolidayState(GetCurrentHoliday(), Profile.Time.GetUtcNow());
        }

        public HolidayState GetHolidayState(HolidayConfig config, DateTime atTime)
        {
            if (config == null)
            {
                return HolidayState.Unknown;
            }

            // Failing the entry requirements hides the holiday entirely, before any date is
            // considered.
            if (!global::Logic.Requirements.Requirements.AreValid(config.mechanics.entryRequirements, Profile, null))
            {
                return HolidayState.Inactive;
            }

            if (atTime < config.GetShowDate())
            {
                return HolidayState.Inactive;
            }

            // The start date depends on the player's server id, so players can see different start
            // times for the same holiday.
            if (atTime < config.GetHolidayStartFor(profile.ServerClide))
            {
                return HolidayState.Visible;
            }

            // Registered players follow their own leaderboard window. For example, group start
            // 10:00, end 20:00, stabilization 2h: before 10:00 RegisteredAwaitingStart, 10:00 to
            // 20:00 Running, 20:00 to 22:00 CompleteProcessing, then CompleteResults until the
            // hide date.
            if (string.Equals(config.id, holidayId, StringComparison.Ordinal) && !string.IsNullOrEmpty(leaderboardGroupId))
            {
                if (atTime < leaderboardGroupStartTime)
                {
                    return HolidayState.RegisteredAwaitingStart;
                }
                if (atTime < leaderboardGroupEndTime)
                {
                    return HolidayState.Running;
                }
                if (atTime < leaderboardGroupEndTime + config.timings.leaderboardStabilization)
                {
                    return HolidayState.CompleteProcessing;
                }
                if (atTime < config.GetHolidayHide())
                {
                    return HolidayState.CompleteResults;
                }
            }
            else
            {
                // Unregistered players only ever see Registration or RegistrationClosed after the
                // start date, never Running.
                if (atTime < config.GetHolidayRegistrationEnd())
                {
                    return HolidayState.Registration;
                }
                if (atTime < config.GetHolidayHide())
                {
                    return HolidayState.RegistrationClosed;
                }
            }

            // Past the hide date, or a registered player with no matching window, counts as
            // Inactive.
            return HolidayState.Inactive;
        }

        /// <summary>
        /// Follows the same boundaries as GetHolidayState and returns the first one after fromTime,
        /// or DateTime.MaxValue when none is left. The entry requirements are not checked here;
        /// EventFirerTask picks up changes to them through eventStatusDirty. The config must not be
        /// null.
        /// </summary>
        public DateTime GetNextStateChangeTime(HolidayConfig config, DateTime fromTime)
        {
            if (fromTime < config.GetShowDate())
            {
                return config.GetShowDate();
            }

            DateTime start = config.GetHolidayStartFor(profile.ServerClide);
            if (fromTime < start)
            {
                return start;
            }

            if (IsRegisteredFor(config))
            {
                if (fromTime < leaderboardGroupStartTime)
                {
                    return leaderboardGroupStartTime;
                }
                if (fromTime < leaderboardGroupEndTime)
                {
                    return leaderboardGroupEndTime;
                }
                DateTime processEnd = leaderboardGroupEndTime + config.timings.leaderboardStabilization;
                if (fromTime < processEnd)
                {
                    return processEnd;
                }
            }
            else
            {
                DateTime registrationEnd = config.GetHolidayRegistrationEnd();
                if (fromTime < registrationEnd)
                {
                    return registrationEnd;
                }
            }

            DateTime showFinalResultsUntil = config.GetHolidayHide();
            if (fromTime < showFinalResultsUntil)
            {
                return showFinalResultsUntil;
            }

            return DateTime.MaxValue;
        }

        public bool IsRegisteredFor(HolidayConfig config)
        {
            return string.Equals(config.id, holidayId, StringComparison.Ordinal) && !string.IsNullOrEmpty(leaderboardGroupId);
        }

        /// <summary>
        /// Runs forever as a coroutine. Each pass picks the running holiday, or otherwise the next
        /// upcoming one, and records its state. It then yields frame by frame until the next
        /// boundary or a dirty flag, and fires HolidayStateChange only if the recomputed state
        /// differs. With no holiday at all it polls every 10 real seconds.
        /// </summary>
        public IEnumerator EventFirerTask(IDateTimeProvider dateProvider)
        {
            while (true)
            {
                DateTime now = dateProvider.GetUtcNow();
                HolidayConfig holiday = gameConfigHandler.GetHolidayAt(now);
                if (holiday == null)
                {
                    holiday = gameConfigHandler.GetNextHolidayFrom(now);
                }

                if (holiday == null)
                {
                    yield return new WaitForSecondsRealtime(10f);
                    awaitingHoliday = null;
                    continue;
                }

                awaitingHoliday = holiday;
                HolidayState currentState = GetHolidayState(holiday, now);
                DateTime nextTime = GetNextStateChangeTime(holiday, now);

                // Waking on eventStatusDirty covers changes that are not time-based, such as a
                // registration or a stat affecting requirements.
                while (now < nextTime && !eventStatusDirty)
                {
                    yield return null;
                    now = dateProvider.GetUtcNow();
                }

                eventStatusDirty = false;

                now = dateProvider.GetUtcNow();
                // The state is recomputed against a fresh time, and only the transition from
                // currentState to this state is reported, so states skipped over are never fired.
                HolidayState newState = GetHolidayState(holiday, now);

                if (newState != currentState)
                {
                    profile.EventBus.Fire(new HolidayStateChange
                    {
                        holiday = holiday,
                        oldState = currentState,
                        newState = newState
                    });
                }
            }
        }


        public void PopulateFromTO(UserProfileTO userProfile)
        {
            if (userProfile.holidayModel != null)
            {
                // Copies the saved registration. Without a saved model, the ids, tutorial and
                // claim flag are cleared but the leaderboard times keep their previous values,
                // which IsRegisteredFor then ignores because the group id is null.
                leaderboardGroupId = userProfile.holidayModel.leaderboardGroupId;
                holidayId = userProfile.holidayModel.holidayId;
                leaderboardGroupStartTime = userProfile.holidayModel.leaderboardStartTime;
                leaderboardGroupEndTime = userProfile.holidayModel.leaderboardEndTime;
                claimedReward = userProfile.holidayModel.rewardClaimed;
                lastTutorialShown = userProfile.holidayModel.lastTutorialShown;
            }
            else
            {
                leaderboardGroupId = null;
                holidayId = null;
                lastTutorialShown = HolidayModelTutorial.None;
                claimedReward = false;
            }
        }

        public void PopulateToTO(UserProfileTO userProfile)
        {
            // No group id means no registration, so any previous holiday model is removed from the
            // save.
            if (!string.IsNullOrEmpty(leaderboardGroupId))
            {
                userProfile.holidayModel = new UserHolidayModel
                {
                    holidayId = holidayId,
                    leaderboardGroupId = leaderboardGroupId,
                    leaderboardEndTime = leaderboardGroupEndTime,
                    leaderboardStartTime = leaderboardGroupStartTime,
                    rewardClaimed = claimedReward,
                    lastTutorialShown = lastTutorialShown
                };
            }
            else
            {
                userProfile.holidayModel = null;
            }
        }

        public HolidayConfig GetCurrentHoliday()
        {
            HolidayConfig holiday = gameConfigHandler.GetHolidayAt(Profile.Time.GetUtcNow());
            if (holiday != null)
            {
                // A holiday whose entry requirements fail counts as no current holiday.
                if (!global::Logic.Requirements.Requirements.AreValid(holiday.mechanics.entryRequirements, Profile, null))
                {
                    holiday = null;
                }
            }

            return holiday;
        }

        public bool HaveHolidayToClaim(DateTime now)
        {
            // Only a registered player can have a reward to claim.
            if (string.IsNullOrEmpty(leaderboardGroupId))
            {
                return false;
            }

            HolidayConfig holiday = GetLatestHoliday();

            TimeSpan leaderboardLifetime = gameConfigHandler.Data.SystemConfig.holidayLeaderboardTimeToLive.GetCurrentEnvironmentValue();
            // The claim window opens after stabilization and closes when the leaderboard's
            // lifetime ends. For example, end 20:00, stabilization 2h, lifetime 7 days: claimable
            // from 22:00 until 20:00 seven days later, unless already claimed.
            return holiday != null &&
                   now >= leaderboardGroupEndTime.Add(holiday.timings.leaderboardStabilization) &&
                   now < leaderboardGroupEndTime.Add(leaderboardLifetime) &&
                   !claimedReward;
        }

        public void ReceivedHolidayStart(HolidayConfig currentHoliday, string leaderboardGroupId, DateTime leaderboardEndTime)
        {
            // The cached leaderboard belongs to the previous group, so it is cleared before the
            // new ids are stored.
            leaderboardModel.ClearCache();

            this.holidayId = currentHoliday.id;
            this.leaderboardGroupId = leaderboardGroupId;
            // The server sends only the end time; the start is derived from it. For example, end
            // Sunday 20:00 with a 48h duration gives a start of Friday 20:00.
            this.leaderboardGroupStartTime = leaderboardEndTime - currentHoliday.timings.leaderboardDuration;
            this.leaderboardGroupEndTime = leaderboardEndTime;
            this.claimedReward = false;
            this.lastTutorialShown = HolidayModelTutorial.None;

            // These flags wake EventFirerTask and LeaderboardUpdaterTask so that both react at
            // once to the new registration.
            eventStatusDirty = true;
            leaderboardDirty = true;

            profile.MarkDirty(true, false);
        }

        /// <summary>
        /// Coroutine that refreshes the leaderboard for one holiday. Each cycle fetches every page,
        /// then player info for entries missing it, and only then replaces the model's data. It
        /// exits as soon as the registered holiday id changes, or after a cycle once the state is
        /// no longer RegisteredAwaitingStart, Running or CompleteProcessing.
        /// </summary>
        public IEnumerator LeaderboardUpdaterTask(NetworkManager net, IDateTimeProvider dateProvider, HolidayConfig holidayConfig)
        {
            string runLog = "PlayerHolidays.LeaderboardUpdaterTask_" + DateTime.UtcNow.ToString("hhmmss.fff");
            List<string> clidesToFetch = new List<string>(holidayConfig.mechanics.groupSize);
            
            // The retry delay is converted from milliseconds to seconds and multiplied after each
            // failure. For example, 2000 ms and increment 1.5 give waits of 2s, 3s and 4.5s. It is
            // set once outside the cycle loop, so a later cycle's failures continue from the grown
            // delay.
            float errorInterval = gameConfigHandler.Data.NetworkConfig.holidayLeaderboardErrorRetry / 1000f;
            float errorBackoffIncrement = gameConfigHandler.Data.NetworkConfig.holidayLeaderboardErrorRetryBackoffIncrement;

            while (IsCurrentHoliday(holidayConfig))
            {
                Logger.InfoCh("Holiday", runLog, "Starting fetch", holidayId);
                IAuditCommand command = new GetHolidayLeaderboardCommand(leaderboardGroupId);
                GetHolidayLeaderboardCommand getCommand = (GetHolidayLeaderboardCommand)command;
                GetPlayerInfoCommand getPlayerInfoCommand = null;

                clidesToFetch.Clear();

                List<LeagueRoomEntryTO> entries = new List<LeagueRoomEntryTO>();
                while (true)
                {
                    // Waits frame by frame for connectivity rather than spending a failed attempt
                    // and a backoff step.
                    while (!net.Comms.IsOnline)
                    {
                        yield return null;

                        if (!IsCurrentHoliday(holidayConfig))
                        {
                            yield break;
                        }
                    }
                    
                    yield return net.RunCommand(command, 10000, "Holiday");

                    if (!IsCurrentHoliday(holidayConfig))
                    {
                        yield break;
                    }

                    // A received command advances the chain: leaderboard page, follow-up page,
                    // then one player-info request for the ids GetMissingInfo collected. The loop
                    // ends when nothing is left to fetch.
                    if (((IRpcCommand)command).HasReceived)
                    {
                        if (getCommand != null)
                        {
                            LeagueRoomEntryTO[] results = getCommand.Entries;
                            if (results != null)
                            {
                                entries.AddRange(results);
                                leaderboardModel.GetMissingInfo(results, clidesToFetch);
                            }

                            if (getCommand.HasFollowUp)
                            {
                                getCommand = getCommand.MakeFollowUp();
                                command = getCommand;
                            }
                            else if (clidesToFetch.Count > 0)
                            {
                                getCommand = null;
                                getPlayerInfoCommand = new GetPlayerInfoCommand(clidesToFetch.ToArray());
                                command = getPlayerInfoCommand;
                            }
                            else
                            {
                                break;
                            }
                        }
                        else if (getPlayerInfoCommand != null)
                        {
                            // Player info is stored before ReceiveNewData, so the new entries can
                            // be shown with their info already present.
                            leaderboardModel.ReceiveNewPlayerInfo(getPlayerInfoCommand.Results);
                            break;
                        }
                    }
                    else
                    {
                        // Any failure discards the partial pages and restarts from the first page,
                        // so a cycle never mixes data from separate attempts.
                        Logger.WarnCh("Holiday", runLog, "Failed, starting again", holidayId);
                        entries.Clear();
                        clidesToFetch.Clear();
                        command = getCommand = new GetHolidayLeaderboardCommand(leaderboardGroupId);

                        yield return new WaitForSeconds(errorInterval);
                        errorInterval *= errorBackoffIncrement;
                    }
                }

                if (!IsCurrentHoliday(holidayConfig))
                {
                    yield break;
                }

                leaderboardModel.ReceiveNewData(entries);
                leaderboardDirty = false;

                DateTime realNow = DateTime.UtcNow;
                DateTime nextUpdate = realNow.AddMilliseconds(gameConfigHandler.Data.NetworkConfig.holidayLeaderboardRefreshInterval);
                Logger.InfoCh("Holiday", runLog, "Waiting until", nextUpdate);
                // Besides the refresh interval and the dirty flag, the loop keeps waiting while a
                // race is running, so a refresh never starts mid-race.
                while ((realNow < nextUpdate && !leaderboardDirty) || App.Instance.Race.GameStatus != GameStatus.NON_RACE)
                {
                    yield return null;
                    realNow = dateProvider.GetUtcNow();
                    if (!IsCurrentHoliday(holidayConfig))
                    {
                        yield break;
                    }
                }

                // Leaderboard polling continues only while the player is registered and results
                // are not yet final.
                HolidayState currentState = GetHolidayState(holidayConfig, dateProvider.GetUtcNow());
                if (currentState != HolidayState.RegisteredAwaitingStart &&
                    currentState != HolidayState.Running &&
                    currentState != HolidayState.CompleteProcessing)
                {
                    break;
                }
            }
            Logger.InfoCh("Holiday", runLog, "Stopped. currentHolidayId=", holidayId, "runHolidayId=", holidayConfig.id);
        }

        private bool IsCurrentHoliday(HolidayConfig holidayConfig)
        {
            return string.Equals(holidayConfig.id, holidayId, StringComparison.Ordinal);
        }

        public void MarkLeaderboardDirty()
        {
            Logger.InfoCh("Holiday", "Marking leaderboard as dirty");
            leaderboardDirty = true;
        }


        public void ClearLeaderboardCache()
        {
            leaderboardModel.ClearCache();
        }
        
        
        public HolidayConfig GetLatestHoliday()
        {
            return gameConfigHandler.Data.GetHolidayById(holidayId);
        }

        public LeagueRoomEntryTO GenerateLeaderboardEntry(long finalScore)
        {
            return new LeagueRoomEntryTO
            {
                Score = finalScore,
                Clide = profile.ServerClide,
                PlayerInfo = profile.MakeLeagueRoomPlayerInfoTo()
            };
        }

        public void ApplyTierRewards(HolidayConfig holidayConfig, int tierIndex)
        {
            // Throws if tierIndex is outside rewardTiers. The order is: item rewards,
            // HolidayRewardsClaimed, optional chest, the saved claim flag, then
            // HolidayRewardsClaimDone last, after everything has been applied.
            HolidayRewardTier rewardTier = holidayConfig.mechanics.rewardTiers[tierIndex];
            foreach (RewardTemplate rewardTemplate in rewardTier.rewards)
            {
                profile.Rewards.ApplyReward(rewardTemplate, holidayConfig.id, RewardTerminal.HolidayRewardClaimed, true);
            }

            profile.EventBus.Fire(new HolidayRewardsClaimed
            {
                holiday = holidayConfig,
                tierIndex = tierIndex,
                rewardTier = rewardTier
            });

            if (rewardTier.chest != null)
            {
                profile.Rewards.AwardChest(rewardTier.chest, holidayId, RewardTerminal.HolidayRewardClaimed, true, true);
            }

            MarkRewardsClaimed();

            profile.EventBus.Fire(new HolidayRewardsClaimDone());
        }

        public void MarkRewardsClaimed()
        {
            // Once set, HaveHolidayToClaim turns false until a new registration resets the flag.
            claimedReward = true;
            profile.MarkDirty(true, false);
        }

        public bool IsValidHoliday([NotNull]HolidayConfig hol)
        {
            return true;
        }
        
        public void CheckOnboardingFlows(AppTutorial appTutorial)
        {
            // A pending reward takes priority: its results flow is tried instead of any flow for
            // the current holiday's phase.
            if (HaveHolidayToClaim(profile.Time.GetUtcNow()))
            {
                HolidayConfig holiday = GetLatestHoliday();
                if (holiday != null)
                {
                    MaybeShowTutorialFlow(appTutorial, holiday.flavour.resultsFlow, HolidayModelTutorial.Results);
                }
            }
            else
            {
                HolidayConfig holiday = GetCurrentHoliday();
                if (holiday == null)
                {
                    return;
                }

                switch (GetHolidayState(holiday, profile.Time.GetUtcNow()))
                {
                    case HolidayState.Unknown:
                    case HolidayState.Inactive:
                        break;
                    case HolidayState.Visible:
                        MaybeShowTutorialFlow(appTutorial, holiday.flavour.preFlow, HolidayModelTutorial.Pre);
                        break;
                    case HolidayState.Registration:
                        MaybeShowTutorialFlow(appTutorial, holiday.flavour.registrationFlow, HolidayModelTutorial.Registration);
                        break;
                    case HolidayState.RegisteredAwaitingStart:
                        break;
                    case HolidayState.RegistrationClosed:
                        break;
                    case HolidayState.Running:
                        // Both running flows share the Running type. The reminder is tried only
                        // when the main flow was not started, and it too is skipped once Running
                        // is the last tutorial shown.
                        if (!MaybeShowTutorialFlow(appTutorial, holiday.flavour.runningFlow, HolidayModelTutorial.Running))
                        {
                            MaybeShowTutorialFlow(appTutorial, holiday.flavour.runningReminderFlow, HolidayModelTutorial.Running);
                        }
                        break;
                    case HolidayState.CompleteProcessing:
                        break;
                    case HolidayState.CompleteResults:
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Starts the flow only if it exists, is not the last type shown and passes its
        /// requirements. It then records the type and marks the profile dirty so that it is saved,
        /// and returns whether a flow was started.
        /// </summary>
        internal bool MaybeShowTutorialFlow(AppTutorial appTutorial, OnboardingFlowTemplate flow, HolidayModelTutorial flowType)
        {
            // If it's already shown, or it's not been defined (or does not meet requirements), exit
            if (flow != null && lastTutorialShown != flowType && flow.CheckRequirements(profile))
            {
                appTutorial.StartOnboardingFlow(flow);
                lastTutorialShown = flowType;
                Profile.MarkDirty();
                return true;
            }
            return false;
        }

        public void PostLoadInit()
        {
            // Seeds the holiday state in stats from the loaded registration; it must run after
            // PopulateFromTO.
            profile.Stats.SetupHolidayState(GetCurrentHolidayState());
            profile.Stats.Set(StatType.PAINTED_SUITS, App.Instance.Holidays.InHolidayMode ? 1 : 0);
        }

        /// <summary>
        /// Compiled only in DEBUG builds. It builds a finished registration for the nearest past
        /// holiday, with the window running from that holiday's registration end for one
        /// leaderboard duration, so the claim flow can be tested.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        public void SetRewardToClaim()
        {
            HolidayConfig config = gameConfigHandler.GetNearestHolidayBefore(DateTime.UtcNow);

            if (config != null)
            {
                this.holidayId = config.id;
                this.leaderboardGroupId = this.holidayId + "-fake-1";
                this.leaderboardGroupStartTime = config.GetHolidayRegistrationOpenEnd();
                this.leaderboardGroupEndTime = this.leaderboardGroupStartTime + config.timings.leaderboardDuration;
                this.claimedReward = false;
                this.lastTutorialShown = HolidayModelTutorial.Running;
            }
        }
    }
}
