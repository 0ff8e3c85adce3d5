/*
 * Drives the holiday flow: entering and leaving holiday mode, joining a holiday, racing in it and
 * claiming its final rewards. Holiday mode is reference counted by an SALocker. The first retain
 * fires SetHolidayMode true and may start the leaderboard updater; a full release fires it false
 * and stops the updater. Init has to run before this, because it supplies the bus and the
 * coroutine runner and subscribes to player loads and holiday state changes. Joining and claiming
 * both copy the profile, apply the change to that copy, send the copy with the server command, and
 * change the live profile only after the server reply passes the checks.
 */
using System;
using System.Collections;
using System.Linq;
using pelvotro.eventbus;
using pelvotro.pangolin.commands;
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.model;
using pelvotro.pangolin.network;
using pelvotro.pangolin.ui.holiday;
using pelvotro.pangolin.Util;
using pelvotro.unityui;
using UnityEngine;

namespace pelvotro.pangolin
{
    public class AppHolidays : MonoBehaviour
    {
        public const bool MockHolidayComms = false;

        private ICoroutineRunner coroutineRunner;
        private EventBus bus;
        /// <summary>
        /// The profile's holiday event firer, restarted on every player load.
        /// </summary>
        private Coroutine eventFirerCoroutine;
        /// <summary>
        /// Held while the holiday wipe transition is showing. It is released on failure paths, at
        /// the end of joining and when this component is disabled.
        /// </summary>
        private SAUITransitionLock transitionLock;

        private AppRace race;
        /// <summary>
        /// Reference-counted lock behind holiday mode; its events are wired in Awake.
        /// </summary>
        private readonly SALocker holidayLocker = new SALocker();
        private Coroutine leaderboardUpdaterCoroutine;
        /// <summary>
        /// Set while ClaimRewardTask runs and cleared on each of its exits, so at most one claim is
        /// in flight.
        /// </summary>
        private bool claimingReward = false;
        private App app = null;

        /// <summary>
        /// True while at least one token from LockInHolidayMode is still held.
        /// </summary>
        public bool InHolidayMode => !holidayLocker.Unlocked;

        private void Awake()
        {
            race = GetComponent<AppRace>();
            app = GetComponent<App>();

            holidayLocker.StartedLock += FireInHolidayMode;
            holidayLocker.FullyReleased += FireOutOfHolidayMode;
        }

        internal void Init(EventBus bus, ICoroutineRunner coroutineRunner)
        {
            this.bus = bus;
            this.coroutineRunner = coroutineRunner;
            
            bus.AddListener<LoadEvent>(HandlePlayerLoad);
            bus.AddListener<HolidayStateChange>(HandleHolidayStateChange);
        }

        private void FireInHolidayMode()
        {
            Logger.InfoCh("Holiday", "In holiday mode");
            bus.Fire(new SetHolidayMode { inHolidayMode = true });
            MaybeStartLeaderboardUpdater(app.Profile);
        }

        private void FireOutOfHolidayMode()
        {
            Logger.InfoCh("Holiday", "Out of holiday mode");
            bus.Fire(new SetHolidayMode { inHolidayMode = false });
            StopLeaderboardUpdater();
        }

        /// <summary>
        /// The old firer and updater are stopped first so that a newly loaded profile never runs
        /// alongside the previous one. A null profile leaves both stopped.
        /// </summary>
        private void HandlePlayerLoad(LoadEvent load)
        {
            if (eventFirerCoroutine != null)
                coroutineRunner.StopCoroutine(eventFirerCoroutine);

            StopLeaderboardUpdater();

            var profile = load.profile;
            if (profile != null)
            {
                eventFirerCoroutine = coroutineRunner.StartCoroutine(profile.Holidays.EventFirerTask(profile.Time));
                MaybeStartLeaderboardUpdater(profile);
            }
        }

        /// <summary>
        /// The updater starts only in holiday mode, and only while the latest holiday is awaiting
        /// its start, running or processing its completion.
        /// </summary>
        private void MaybeStartLeaderboardUpdater(PlayerProfile playerProfile)
        {
            var latestHoliday = playerProfile.Holidays.GetLatestHoliday();
            var state = playerProfile.Holidays.GetHolidayState(latestHoliday, playerProfile.Time.GetUtcNow());
            
            // start the leaderboard updater?
            if(InHolidayMode && (state == HolidayState.RegisteredAwaitingStart || state == HolidayState.Running || state == HolidayState.CompleteProcessing))
                StartLeaderboardUpdater();
        }

        /// <summary>
        /// Reads app.Profile rather than a passed profile, and stops any existing updater first so
        /// that at most one runs.
        /// </summary>
        private void StartLeaderboardUpdater()
        {
            var profile = app.Profile;
            var holiday = profile.Holidays.GetLatestHoliday();
            StopLeaderboardUpdater();
            leaderboardUpdaterCoroutine =
                coroutineRunner.StartCoroutine(
                    profile.Holidays.LeaderboardUpdaterTask(app.Network, UtcDateTimeProvider.Instance, holiday));
        }

        private void StopLeaderboardUpdater()
        {
            if (leaderboardUpdaterCoroutine != null)
            {
                // Stopping is skipped when the runner is not a Unity object, or when that object
                // has been destroyed, because Unity's overloaded bool is then false.
                if (coroutineRunner is UnityEngine.Object unityObject && unityObject)
                {
                    coroutineRunner.StopCoroutine(leaderboardUpdaterCoroutine);
                }
            }
        }

        /// <summary>
        /// Holiday mode stays on for as long as the returned token is held.
        /// </summary>
        public SALocker.LockToken LockInHolidayMode()
        {
            return holidayLocker.Retain();
        }

        /// <summary>
        /// Releases the transition lock so the wipe is not left on screen when this component is
        /// disabled.
        /// </summary>
        private void OnDisable()
        {
            ReleaseTransition();
        }

        private void ReleaseTransition()
        {
            if (transitionLock != null)
            {
                transitionLock.Release();
                transitionLock = null;
            }
        }

        public void StartHoliday()
        {
            coroutineRunner.StartCoroutine(StartHolidayTask());
        }
        
        /// <summary>
        /// The checks run in this order: an unclaimed previous holiday, the wipe transition, a
        /// reconnect attempt with a timeout of 3, the connection state, the current holiday and the
        /// entry cost. Each failure after the transition is shown releases it before showing a
        /// dialog.
        /// </summary>
        public IEnumerator StartHolidayTask()
        {
            Logger.InfoCh("Holiday", "StartHolidayTask");

            if (app.Profile.Holidays.HaveHolidayToClaim(app.Profile.Time.GetUtcNow()))
            {
                Logger.ErrorCh("Holiday", 56, "Error starting holiday - previous holiday not claimed", app.Profile.Holidays.GetLatestHoliday());
                BasicDialog.Show(app.CoroutineRunner, Lang.Tran("holiday-start-previousnotclaimed", "Previous rewards not claimed, not starting new leaderboard"));   
                yield break;
            }
            
            app.Transitions.EnsureHolidayTransitionLoaded();
            transitionLock = app.RootUI.Transitions.Show("Transitions/WipeTransition_holiday");

            if (app.Network.State == NetworkManager.NetworkState.Disconnected)
            {
                yield return app.Network.TryConnectNow(3f);
            }

            if (app.Network.State != NetworkManager.NetworkState.Connected)
            {
                ReleaseTransition();
                BasicDialog.Show(app.CoroutineRunner, Lang.Tran("holiday-not-connected", "Sorry, cannot connect to start holiday"));
                yield break;
            }

            var currentHoliday = app.Profile.Holidays.GetCurrentHoliday();
            if (currentHoliday == null)
            {
                ReleaseTransition();
                BasicDialog.Show(app.CoroutineRunner, Lang.Tran("holiday-start-failed", "Sorry, failed to start holiday"));
                yield break;
            }

            if (currentHoliday.mechanics.entryCost != null)
            {
                if (!app.Profile.Resources.CanAfford(currentHoliday.mechanics.entryCost))
                {
                    ReleaseTransition();
                    BasicDialog.Show(app.CoroutineRunner, Lang.Tran("holiday-cannot-afford","You haven't got enough for the ticket!"));
                    yield break;
                }                
            }

            // Round-tripping through the TO gives a separate profile. The server receives the
            // expected result of joining, while the live profile stays unchanged until the reply
            // comes back.
            var expectedProfile = new PlayerProfile();
            var oldProfile = app.Profile;
            var oldProfileData = oldProfile.PopulateToTO();
            expectedProfile.PopulateFromTO(oldProfileData);

            ApplyHolidayStart(currentHoliday, expectedProfile);

            var req = new StartHolidayCommand(currentHoliday, expectedProfile.PopulateToTO());
            yield return app.Network.RunCommand(req, 10000, "comms");
            
            // Success needs a received reply with a non-empty leaderboard group id and an end
            // time. Anything else is treated as a failure to start.
            if (!req.HasReceived || string.IsNullOrEmpty(req.LeaderboardGroupId) || req.LeaderboardEndTime == null)
            {
                Logger.ErrorCh("Holiday", 52, "Error starting holiday. callStatus=", req.CallStatus != null ? req.CallStatus.Status.ToString() : "NULL", "leaderboardGroupId=", req.LeaderboardGroupId, "endTime=", req.LeaderboardEndTime.HasValue ? req.LeaderboardEndTime.Value.ToString("o") : "NULL");
                
                ReleaseTransition();
                BasicDialog.Show(app.CoroutineRunner, Lang.Tran("holiday-start-failed", "Sorry, failed to start holiday"));
            }
            else
            {
                var leaderboardGroupId = req.LeaderboardGroupId;
                var leaderboardEndTime = req.LeaderboardEndTime.Value;

                // The same changes are applied to the live profile, so it matches what was sent to
                // the server.
                ApplyHolidayStart(currentHoliday, app.Profile);

                app.Profile.Holidays.ReceivedHolidayStart(currentHoliday, leaderboardGroupId, leaderboardEndTime);
                PangolinAnalytics.TrackHolidayRegistration(currentHoliday);
                
                // Waits one frame before the transition is released below.
                yield return null;
            }

            ReleaseTransition();
        }

        /// <summary>
        /// Runs on both the predicted and the live profile, so it must give the same result from
        /// the same input. Spend runs before the Set calls; for example, a cost of 100 wyte
        /// followed by a joinSetResources entry of wyte=0 leaves wyte at whatever Set applies last.
        /// The participation stat always increases by 1, and the leaderboard cache is cleared.
        /// </summary>
        private static void ApplyHolidayStart(HolidayConfig currentHoliday, PlayerProfile profile)
        {
            if (currentHoliday.mechanics.entryCost != null)
            {
                profile.Resources.Spend(currentHoliday.mechanics.entryCost, RewardTerminal.holiday_start);
            }

            if (currentHoliday.mechanics.joinSetResources != null)
            {
                foreach (var resource in currentHoliday.mechanics.joinSetResources)
                {
                    profile.Resources.Set(resource.type, resource.amount, RewardTerminal.holiday_start);
                }
            }

            if (currentHoliday.mechanics.joinSetStats != null)
            {
                foreach (var stat in currentHoliday.mechanics.joinSetStats)
                {
                    profile.Stats.Set(stat.Stat, stat.Amount);
                }
            }

            // to signal that a holiday was started
            profile.Stats.Add(StatType.holidays_participated, 1);
            profile.Holidays.ClearLeaderboardCache();
        }

        /// <summary>
        /// Races against the latest holiday, not the current one. The retained lock token goes into
        /// the race settings, so holiday mode is entered if it was not already on. The rival counts
        /// above and below both come from groupSize.
        /// </summary>
        public void StartRace()
        {
            var currentHoliday = app.Profile.Holidays.GetLatestHoliday();
            if (currentHoliday == null)
            {
                Logger.ErrorCh("Holiday", 53, "No currently playing holiday to race with");
                return;
            }

            var holidayVehicle = app.Profile.HolidayUpgrades.CurrentVehicle;
            var upgradeLevels = holidayVehicle.Upgrades.ToList();

            race.StartNewGame(new RaceSettings
            {
                RaceCostCurrency = ResourceType.wyte,
                ZoneTemplate = currentHoliday.mechanics.raceZone,
                PlayerVehicle = holidayVehicle,
                RaceHolidayLock = LockInHolidayMode(),
                ScoreStat = currentHoliday.mechanics.raceScoreStat,
                SoftCurrencyResource = ResourceType.planks,
                TransformationsEnabled = false,
                BossesEnabled = false,
                UseLeagueRoom = false,
                EventEnabled = false,
                UseBoosts = currentHoliday.mechanics.useBoosts,
                UseBuffBoosts = false,
                NumRivalsAbove = currentHoliday.mechanics.groupSize,
                NumRivalsBelow = currentHoliday.mechanics.groupSize,
                LeaderboardModel = app.Profile.Holidays.LeaderboardModel,
                HolidayConfig = currentHoliday,
                MaxContinues = currentHoliday.mechanics.maxContinues,
                UpgradeLevels = upgradeLevels,
                GamesPlayedStat = StatType.holiday_games_played,
                ProgressMissions = false,
            });
        }

        /// <summary>
        /// Only Running, CompleteProcessing and CompleteResults take any action. A value outside
        /// the listed states throws.
        /// </summary>
        private void HandleHolidayStateChange(HolidayStateChange change)
        {
            switch (change.newState)
            {
                case HolidayState.Unknown:
                    break;
                case HolidayState.Inactive:
                    break;
                case HolidayState.Visible:
                    break;
                case HolidayState.Registration:
                    break;
                case HolidayState.RegisteredAwaitingStart:
                    break;
                case HolidayState.RegistrationClosed:
                    break;
                case HolidayState.Running:
                    StartLeaderboardUpdater();
                    break;
                case HolidayState.CompleteProcessing:
                    app.Profile.Holidays.MarkLeaderboardDirty();
                    break;
                // Restarts the updater, but queues the reward claim only while in holiday mode.
                case HolidayState.CompleteResults:
                    StartLeaderboardUpdater();

                    if (InHolidayMode)
                    {
                        EnqueueClaimRewardTask();
                    }

                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Lets callers outside the state-change path queue a claim, but only when the profile
        /// reports a holiday to claim at the current time.
        /// </summary>
        public void TryEnqueueClaimRewardTask()
        {
            if (app.Profile.Holidays.HaveHolidayToClaim(app.Profile.Time.GetUtcNow()))
            {
                EnqueueClaimRewardTask();
            }
        }

        private void EnqueueClaimRewardTask()
        {
            Logger.InfoCh("Holiday", claimingReward ? "Not enqueuing" : "Enqueue", " AppHolidays.ClaimRewardTask");
            
            // QueueAppendOnce adds the task to the sequence runner. The task checks the flag again
            // itself, because a queued copy may run after another claim has started.
            if(!claimingReward)
                app.SequenceRunner.QueueAppendOnce(ClaimRewardTask);
        }

        private IEnumerator ClaimRewardTask()
        {
            if (claimingReward)
            {
                Logger.WarnCh("Holiday", "AppHolidays.ClaimRewardTask Not starting because already claiming reward");
                yield break;
            }
            
            claimingReward = true;
            Logger.InfoCh("Holiday", "AppHolidays.ClaimRewardTask Start");
            
            if (app.Network.State == NetworkManager.NetworkState.Disconnected)
            {
                yield return app.Network.TryConnectNow(3f);
            }

            // Each failed exit clears claimingReward, so a later attempt can run again.
            if (app.Network.State != NetworkManager.NetworkState.Connected)
            {
                ReleaseTransition();
                BasicDialog.Show(app.CoroutineRunner, Lang.Tran("holiday-claim-not-connected", "Sorry, cannot connect to claim rewards"));
                claimingReward = false;
                yield break;
            }
            
            var holidayConfig = app.Profile.Holidays.GetLatestHoliday();
            var leaderboardGroupId = app.Profile.Holidays.LeaderboardGroupId;

            var getPositionCmd = new GetFinalHolidayLeaderboardPositionCommand(leaderboardGroupId);
            yield return app.Network.RunCommand(getPositionCmd, 10000, "comms");

            if (!getPositionCmd.HasReceived)
            {
                Logger.WarnCh("Holiday", "AppHolidays.ClaimRewardTask failed to get final position. HasReceived=",
                    getPositionCmd.HasReceived, "FetchResult=", getPositionCmd.FetchResult);
                claimingReward = false;
                yield break;
            }

            long finalScore;
            int finalPosition;
            // Success supplies the score and position. AlreadyApplied marks the rewards claimed
            // locally without showing a dialog. Any other result leaves the rewards unclaimed, so
            // a later attempt can run.
            switch (getPositionCmd.FetchResult)
            {
                case FinalHolidayLeaderboardPositionResult.Success:
                    finalScore = getPositionCmd.FinalScore;
                    finalPosition = getPositionCmd.FinalPosition;
                    break;
                case FinalHolidayLeaderboardPositionResult.AlreadyApplied:
                    Logger.WarnCh("Holiday", "AppHolidays.ClaimRewardTask failed to apply final rewards. Result=", getPositionCmd.FetchResult);

                    app.Profile.Holidays.MarkRewardsClaimed();
                    
                    claimingReward = false;
                    yield break;
                default:
                    Logger.WarnCh("Holiday", "AppHolidays.ClaimRewardTask failed to get final position. HasReceived=", getPositionCmd.HasReceived, "FetchResult=", getPositionCmd.FetchResult);
                    claimingReward = false;
                    yield break;
            }

            var holidayRewardDialogPrefab = Resources.Load<HolidayRewardDialog>("UIPrefabs/HolidayRewardDialog");
            var dialog = app.RootUI.AddDialogPrefab(holidayRewardDialogPrefab);
            var leaderboardEntry = app.Profile.Holidays.GenerateLeaderboardEntry(finalScore);
            var tierIndex = FindTierIndex(holidayConfig, finalPosition);
            
            // With no matching tier the rewards are marked claimed without granting anything.
            if (tierIndex == -1)
            {
                Logger.ErrorCh("Holiday", 54, "No reward tier found for position=", finalPosition);
                claimingReward = false;
                app.Profile.Holidays.MarkRewardsClaimed();
                yield break;
            }

            dialog.Setup(holidayConfig, tierIndex, finalPosition, leaderboardEntry);

            // wait for the dialog to claim
            while (!dialog.ClaimRequested && !dialog.IsClosed)
            {
                yield return null;
            }

            if (dialog.IsClosed)
            {
                claimingReward = false;
                yield break;
            }

            if (!dialog.ClaimRequested)
            {
                claimingReward = false;
                yield break;
            }
            
            // The connection is checked again because the player may have waited at the dialog for
            // some time.
            if (app.Network.State == NetworkManager.NetworkState.Disconnected)
            {
                yield return app.Network.TryConnectNow(3f);
            }

            if (app.Network.State != NetworkManager.NetworkState.Connected)
            {
                BasicDialog.Show(app.CoroutineRunner, Lang.Tran("holiday-claim-not-connected", "Sorry, cannot connect to claim rewards"));
                claimingReward = false;
                yield break;
            }

            var rewardTier = holidayConfig.mechanics.rewardTiers[tierIndex];
            
            // Same prediction pattern as joining: the server receives the profile as it will look
            // once the tier rewards are applied.
            var expectedProfile = new PlayerProfile();
            var oldProfile = app.Profile;
            var oldProfileData = oldProfile.PopulateToTO();
            expectedProfile.PopulateFromTO(oldProfileData);

            expectedProfile.Holidays.ApplyTierRewards(holidayConfig, tierIndex);

            var claimCmd = new ClaimHolidayRewardCommand(leaderboardGroupId, expectedProfile.PopulateToTO(), rewardTier.rewards);
            yield return app.Network.RunCommand(claimCmd, 10000, "comms");
            var claimReceived = claimCmd.HasReceived;
            if (!claimReceived)
            {
                Logger.WarnCh("Holiday", "AppHolidays.ClaimRewardTask failed to apply final rewards. HasReceived=", claimReceived);
            }
            
            // Result is read even when no reply was received. Success grants the rewards to the
            // live profile. AlreadyClaimed and MismatchedProfile mark them claimed without
            // granting anything. Other results change nothing.
            var claimResult = claimCmd.Result;
            switch (claimResult)
            {
                case ClaimHolidayRewardResult.Success:
                    Logger.InfoCh("Holiday", "AppHolidays.ClaimRewardTask apply final rewards result. HasReceived=", claimReceived, "Result=", claimResult);
                    app.Profile.Holidays.ApplyTierRewards(holidayConfig, tierIndex);
                    break;
                case ClaimHolidayRewardResult.AlreadyClaimed:
                    Logger.WarnCh("Holiday", "AppHolidays.ClaimRewardTask failed to apply final rewards. HasReceived=", claimReceived, "Result=", claimResult);
                    app.Profile.Holidays.MarkRewardsClaimed();
                    break;
                case ClaimHolidayRewardResult.MismatchedProfile:
                    Logger.ErrorCh("Holiday", 55,  "AppHolidays.ClaimRewardTask failed to apply final rewards. HasReceived=", claimReceived, "Result=", claimResult);
                    app.Profile.Holidays.MarkRewardsClaimed();
                    break;
                default:
                    Logger.WarnCh("Holiday", "AppHolidays.ClaimRewardTask apply final rewards result. HasReceived=", claimReceived, "Result=", claimResult);
                    break;
            }

            // Waits until the dialog is no longer running, then closes it if it still exists.
            while (dialog.IsRunning)
            {
                yield return null;
            }
            
            if(dialog)
                dialog.Close();

            claimingReward = false;
        }

        /// <summary>
        /// Rank ranges are inclusive at both ends, and the first match wins. Example with tiers
        /// [1–1] and [2–10]: position 5 returns 1, while positions 0 and 11 return -1.
        /// </summary>
        private int FindTierIndex(HolidayConfig holidayConfig, int finalPosition)
        {
            for (int tier = 0; tier < holidayConfig.mechanics.rewardTiers.Length; ++tier)
            {
                var rewardTier = holidayConfig.mechanics.rewardTiers[tier];
                if (finalPosition >= rewardTier.rankTop && finalPosition <= rewardTier.rankBottom)
                {
                    return tier;
                }
            }

            return -1;
        }
    }
}
