/*
 * Starts and ends races for the App component on the same GameObject. StartNewGame blocks re-entry
 * and runs StartNewGameTask, which spends fuel or offers a purchase, and pauses the main and
 * tutorial sequence runners through lock tokens kept on RaceSettings. The task then covers the
 * scene change with a transition, creates a GameRunner and runs CreateGame before starting
 * RunGame. Init subscribes the bus handlers: GameReady reports startup time, GameStarted opens the
 * race stat scope when play begins, and GameEnded pays out session resources, saves and returns to
 * the main menu. Without Init no handler is registered and coroutines stay on the App's runner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevHelpers;
using Fabric;
using JetBrains.Annotations;
using pangolin.Utility;
using pelvotro.pangolin.config;
using DebugConsole;
using UnityEngine;
using EventBus = pelvotro.eventbus.EventBus;
using GameStartingEvent = pelvotro.pangolin.events.GameStartingEvent;
using GameReadyEvent = pelvotro.pangolin.events.GameReadyEvent;
using GameStateChange = pelvotro.pangolin.events.GameStateChange;

namespace pelvotro.pangolin
{
	public class AppRace : MonoBehaviour
	{
	    /// <summary>
	    /// Created in StartNewGameTask and set back to null in GameEnded, so GameRunner and
	    /// GameStatus reflect only a race that is in progress.
	    /// </summary>
	    private GameRunner gameRunner;
        /// <summary>
        /// True from StartNewGame until either the fuel check fails or the task is about to start
        /// RunGame; while it is set, further StartNewGame calls return at once.
        /// </summary>
        private bool isStartingGame;
	    /// <summary>
	    /// Both hold Time.realtimeSinceStartup, which ignores time scale; GameReady sends their
	    /// difference.
	    /// </summary>
	    private float startNewGameStarted;
	    private float startNewGameFinished;
	    private App app;
        IPangolinCoroutineRunner coroutineRunner;

        public GameRunner GameRunner
        {
            get { return gameRunner; }
        }

        public PlayerProfile Profile
        {
            get { return app.Profile; }
        }

	    public GameSessionModel.GameState GameStatus
        {
            get
            {
                return gameRunner != null && gameRunner.GameSession != null
                    ? this.gameRunner.GameSession.State
                    : GameSessionModel.GameState.Invalid;
            }
	    }

        private void Awake()
        {
            app = GetComponent<App>();
            coroutineRunner = app.CoroutineRunner; // App's, until Init: App keeps the race listeners, so Init is not called
        }

        public void Init(EventBus bus, IPangolinCoroutineRunner coroutineRunner_)
        {
            bus.AddListener<GameReadyEvent>(GameReady, gameObject);
            bus.AddListener<GameStateChange>(GameStarted, gameObject);
            bus.AddListener<GameStateChange>(GameEnded, gameObject);

            this.coroutineRunner = coroutineRunner_;
        }

        public void StartNewGame([CanBeNull]RaceSettings raceSetting = null)
        {
            Di.InfoCh("UI", "App.StartNewGame ", isStartingGame ? "but already starting" : "starting");
            if (isStartingGame)
            {
                return; 
            }
            else
            {
                isStartingGame = true;
                if (raceSetting == null)
                {
                    // The as-cast gives null when RaceOverrides is missing or of another type, and
                    // a fresh default RaceSettings is used in that case.
                    raceSetting = app.RaceOverrides as RaceSettings ?? new RaceSettings();
                }

                startNewGameStarted = Time.realtimeSinceStartup;
                app.Profile.EventBus.Fire(new GameStartingEvent());
                coroutineRunner.StartProfiledCoroutine("StartNewGame", StartNewGameTask(raceSetting));
            }
        }


        public IEnumerator StartNewGameTask(RaceSettings raceSetting)
        {
            Di.LogCh("Spawn", "StartNewGameTask");
            // Buffs are read before fuel is spent and are handed to CreateGame later.
            var activeTags = app.Profile.Buffs.GetActiveBuffs();

		    ResourceType raceCostCurrency = raceSetting.RaceCostCurrency;
            // Quantity requested in the purchase prompt when fuel can't be spent.
            int raceCostAmount = 1;

            //check fuel
            if (!app.Profile.Resources.SpendFuel(raceCostCurrency, raceSetting.UseBuffBoosts))
            {
                //cant buy any fuel
                if (raceCostCurrency == ResourceType.SoftCurrency2)
                {
                    raceCostCurrency = ResourceType.SoftCurrency2;
                }

                PlayerShop playerShop = raceSetting.GetPlayerShop();
                var hasFuelForSale = InsufficentFundsDialog.CanPromptPurchase(playerShop, raceCostCurrency, raceCostAmount);

                if (hasFuelForSale)
                {
                    // Two callbacks are passed. Buying releases the main lock and queues a retry;
                    // the other releases every lock on raceSetting, the holiday lock included.
                    InsufficentFundsDialog.DoPromptPurchase(
                        playerShop,
                        raceCostCurrency,
                        raceCostAmount,
                        () =>
                        {
                            //Buy fuel pressed
                            if (raceSetting.RaceMainSequenceLock != null)
                            {
                                // Releasing the main lock unpauses app.SequenceRunner so the
                                // queued retry can run. Any tutorial lock set by the caller stays
                                // on raceSetting, and the retried task keeps it rather than taking
                                // another.
                                raceSetting.RaceMainSequenceLock.Release();
                                raceSetting.RaceMainSequenceLock = null;
                            }
                            
                            //we queue it rather than just start it because the sequence might currently be running.
                            app.SequenceRunner.QueueAppend(StartNewGameDelayed, app.Race, raceSetting);

                        },
                        () => raceSetting.ReleaseAllLocks(), raceSetting.HolidayConfig
                    );
                }
                else
                {
                    //Cant buy fuel either - no fuel
                    BasicDialog.AppendSequence(Lang.Tran("nofueldialog-message",
                        "You've run out of fuel dude! You need to wait a while until you're topped up or go to the shop. I'm sure Amanda can help you out!"),
                        true,
                        new BasicDialog.Button()
                        {
                            Text = Lang.Tran("nofueldialog-buttontext", "REFUEL"),
                            IsClose = true,
                            Action = () => app.OpenShopMenu("no_fuel_dialog"),
                        });
                }

                // Cleared here so the queued retry, which goes through StartNewGame, is not turned
                // away by the re-entry check.
                isStartingGame = false;
                yield break;
            }
            
            yield return null;

            if (raceSetting == null)
            {
                raceSetting = new RaceSettings();
            }
            
            // Each lock is taken only if the caller or an earlier attempt has not already set it,
            // so a retried start does not stack a second token.
            if (raceSetting.RaceMainSequenceLock == null)
                raceSetting.RaceMainSequenceLock = app.SequenceRunner.PauseLock();
            
            if (raceSetting.RaceTutorialLock == null)
                raceSetting.RaceTutorialLock = app.TutorialSequenceRunner.PauseLock();
            
            // Show transition
            var transition = app.Transitions.ShowRandomTransition();
            // The scene loads only once the transition has finished fading in, with a frame
            // yielded before and after the load.
            while (transition.FadingIn == true)
            {
                yield return null;
            }

            yield return null;
            
            app.LoadRaceScene();

            yield return null;
            
            GameObject GameRunnerGO = new GameObject("GameRunner", typeof(GameRunner));
            gameRunner = GameRunnerGO.GetComponent<GameRunner>();
            
            PlayerPrefKeys.RefreshCaches();
            
            // CreateGame gets the profile, this component's coroutine runner, the buffs read at
            // the start and the settings; the transition is released only after it.
            yield return coroutineRunner.StartProfiledCoroutine(
                "CreateGame",
                app.GameRunner.CreateGame(app.Profile, coroutineRunner, activeTags, raceSetting)
            );
            
            transition.Release();
            
            while (transition.FadedIn == true)
            {
                yield return null;
            }

            yield return null;
            
            // Cleared before RunGame starts, so a new start request is accepted from here on.
            isStartingGame = false;
            coroutineRunner.StartProfiledCoroutine("RunGame", app.GameRunner.RunGame());
        }
        
        /// <summary>
        /// Static, with the (AppRace, RaceSettings) shape that SequenceRunner.QueueAppend takes. It
        /// forwards to StartNewGame and ends at once, so the queued step finishes immediately while
        /// the start itself runs on the coroutine runner.
        /// </summary>
        public static IEnumerator StartNewGameDelayed(AppRace appRace, RaceSettings raceSetting)
        {
            appRace.StartNewGame(raceSetting);
            yield break;
        }

        void GameReady(GameReadyEvent @event)
        {
            // Example: started at 12.5 s and ready at 15.75 s sends 3.25 as game_startup_time.
            startNewGameFinished  = Time.realtimeSinceStartup;
            var elapsedSeconds    = this.startNewGameFinished - this.startNewGameStarted;
            LogSetup.SendPerformanceData(
                "gamestart", 
                new Dictionary<string, object>(){
                    {"game_startup_time", elapsedSeconds}
                }
            );
        }

        private void GameStarted(GameStateChange @event)
        {
            // GameStarted and GameEnded both receive every GameStateChange; this one acts only on
            // the step from Starting to Playing.
            if (@event.oldState == GameSessionModel.GameState.Starting && 
                @event.newState == GameSessionModel.GameState.Playing)
            {
                Profile.Stats.AddScope(StatScopeType.Race);

                var constants = GameConfigHandler.Instance.BalanceConstants;

                // Random.Range on floats returns a value between min and max, and the cast to long
                // drops the fraction: with min 500, max 800 and a roll of 652.7, 652 is stored.
                Profile.Stats.Set(StatType.DistanceToBoss,
                    (long)UnityEngine.Random.Range((float)constants.BossMinSpawnInterval, (float)constants.BossMaxSpawnInterval),
                    current => current <= 0);

                Profile.Stats.Set(StatType.DistanceToTransformation,
                    (long)UnityEngine.Random.Range((float)constants.TransformationMinSpawnInterval,
                        (float)constants.TransformationMaxSpawnInterval), current => current <= 0);
            }
        }

        private void GameEnded(GameStateChange @event)
        {
            if (@event.newState != GameSessionModel.GameState.Terminated)
                return;

            var resources = Profile.Buffs.GetBonusResources(@event.gameSessionModel.SessionResources);
            Profile.Rewards.ApplyResources(resources, true, false, true, RewardTerminal.RaceResources);

            // Pruning uses the same UseBuffBoosts flag that was passed to SpendFuel when the race
            // started.
            if (@event.gameSessionModel.Settings.UseBuffBoosts)
            {
                Profile.Buffs.PruneRaceRewardsBuffs();
                Profile.Buffs.PruneRaceAmountLimitedBuffs();
            }

            Profile.Stats.RemoveScope(StatScopeType.Race);

            foreach (var stash in @event.gameSessionModel.SessionResources.ResourcesByType)
            {
                Profile.Resources.Add(stash.Key, stash.Value,
                    terminal: RewardTerminal.RaceResources);
            }

            app.ProfileUtil.SaveAndSend();
            app.GotoMainMenu();

            // Cleared last so that GameStatus reports Invalid once the race has ended.
            gameRunner = null;
        }
    }
}
