/*
 * Shows onboarding tutorial phases one at a time through the App's tutorial SequenceRunner. Phases
 * are queued either singly, from a TutorialPhaseEvent on the bus, or as a whole flow by
 * StartOnboardingFlow. CheckOnboardingFlow calls StartOnboardingFlow for each configured flow
 * whose requirements hold and that the profile has not completed; a holiday change seen while the
 * menu is open triggers that check. Each queued step waits for the main sequence runner to go
 * idle, for the required UI state and for any dialog transition, then shows the phase dialog and
 * holds the queue until it closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevHelpers;
using pangolin.Utility;
using pelvotro.pangolin.ui;
using DebugConsole;
using TorviNex.Linq;
using UnityEngine;
using EventBus = pelvotro.eventbus.EventBus;
using HolidayStateChange = pelvotro.pangolin.events.HolidayStateChange;
using OnboardingFlowTemplate = pelvotro.pangolin.config.OnboardingFlowTemplate;
using SAUITransitionLock = pelvotro.unityui.SAUITransitionLock;
using TutorialPhaseEvent = pelvotro.pangolin.events.TutorialPhaseEvent;
using TutorialPhaseFinished = pelvotro.pangolin.events.TutorialPhaseFinished;
using TutorialPhaseShown = pelvotro.pangolin.events.TutorialPhaseShown;
using TutorialPhaseTemplate = pelvotro.pangolin.config.TutorialPhaseTemplate;
using UIStates = pelvotro.pangolin.config.UIStates;

namespace pelvotro.pangolin
{
    [RequireComponent(typeof(App))]
    public class AppTutorial : MonoBehaviour
    {
        App app;

        SequenceRunner sequenceRunner; // App's tutorial runner, which App pauses in races and unpauses at the menu
        /// <summary>
        /// Flows already queued here. Nothing in this class removes entries, so each flow is queued
        /// at most once while this component lives.
        /// </summary>
        readonly List<OnboardingFlowTemplate> activeOnboardingFlows = new List<OnboardingFlowTemplate>();

        private void Awake()
        {
            app = GetComponent<App>();
            sequenceRunner = app.TutorialSequenceRunner;
        }

        public void InitWithBus(EventBus bus)
        {
            bus.AddListener<HolidayStateChange>(HandleHolidayStateChange, (GameObject) null);
            bus.AddListener<TutorialPhaseEvent>(HandleTutorialPhase, gameObject);
        }

        // App's onboarding flows fire their phases one by one: each is shown in its turn.
        private void HandleTutorialPhase(TutorialPhaseEvent phase)
        {
            // The queued phase keeps the event's own Save flag.
            sequenceRunner.QueueAppend(OnTutorialPhase_Sequence, phase.OnboardingFlowTemplate, phase.TutorialPhaseTemplate, phase.Save);
        }

        /// <summary>
        /// Activates the runner and at once takes a pause token, so nothing runs until the caller
        /// releases the returned token.
        /// </summary>
        public SALocker.LockToken ActivatePaused(IPangolinCoroutineRunner coroutineRunner)
        {
            sequenceRunner.Activate(coroutineRunner);
            return sequenceRunner.PauseLock();
        }

        public SALocker.LockToken PauseLock()
        {
            return sequenceRunner.PauseLock();
        }

        private void HandleHolidayStateChange(HolidayStateChange change)
        {
            // Only a non-null holiday while the menu UI state is active triggers a check; other
            // changes are ignored.
            if(change.holiday != null && app.RootUI.ActiveUIState == UIStates.Menu)
            {
                CheckOnboardingFlow();
            }
        }

        IEnumerator OnTutorialPhase_Sequence(OnboardingFlowTemplate onboardingFlow, TutorialPhaseTemplate tutorialPhase, bool save)
        {
            Di.LogCh("Onboarding", "Starting OnTutorialPhase_Sequence for",
                (onboardingFlow != null ? onboardingFlow.id : "NULL ONBOARDING FLOW"),
                (tutorialPhase != null ? tutorialPhase.id : "NULL TUTORIAL PHASE"));
            
            // Without the cached tutorial value the phase is dropped rather than retried, and the
            // queue moves on.
            if (!PlayerPrefKeys.TutorialValueCached)
                yield break;
            
            // Waits so that a phase never opens while the main sequence runner still has work
            // queued.
            while (app.SequenceRunner.HasAnythingToDo())
                yield return null;

            var raycaster = app.RootUI.GetComponent<UnityEngine.UI.GraphicRaycaster>();

            // UIStates.None means the phase can show in any UI state.
            if (tutorialPhase.requiredUIState != UIStates.None)
            {
                while (app.RootUI.ActiveUIState != tutorialPhase.requiredUIState)
                    yield return null;
            }

            var currentDialog = app.RootUI.Dialogs.CurrentDialog as BaseDialog;
            if (currentDialog != null)
            {
                // Input is blocked by disabling the raycaster while the current dialog is still
                // animating, and is turned back on once the phase dialog has been added.
                while (currentDialog.IsTransitioning)
                {
                    if (raycaster != null)
                        raycaster.enabled = false;
                    yield return null;
                }
            }

            var tutorialPhaseDialog = app.RootUI.AddDialogPrefab<TutorialPhaseDialog>(Resources.Load<TutorialPhaseDialog>(tutorialPhase.uiPrefab));
            
            
            tutorialPhaseDialog.Init(onboardingFlow, tutorialPhase, save);
            App.Instance.Bus.Fire(new TutorialPhaseShown()
            {
                OnboardingFlowTemplate = onboardingFlow,
                TutorialPhaseTemplate = tutorialPhase
            });
            
            if (raycaster != null)
                raycaster.enabled = true;

            // The step number sent is the phase's position in the flow, counting from 0.
            PangolinAnalytics.TrackTutorial(onboardingFlow.id, onboardingFlow.tutorialPhases.IndexOf(tutorialPhase), tutorialPhase.id);

            // The sequence step lasts until the dialog closes, which keeps the next queued phase
            // waiting.
            while (tutorialPhaseDialog.IsAliveAndOpen())
                yield return null;
            
            App.Instance.Bus.Fire(new TutorialPhaseFinished()
            {
                OnboardingFlowTemplate = onboardingFlow,
                TutorialPhaseTemplate = tutorialPhase
            });

            Di.InfoCh("Onboarding", "Finished OnTutorialPhase_Sequence for",
                (onboardingFlow != null ? onboardingFlow.id : "NULL ONBOARDING FLOW"),
                (tutorialPhase != null ? tutorialPhase.id : "NULL TUTORIAL PHASE"));
        }

        public void CheckOnboardingFlow()
        {
            var config = GameConfigHandler.Instance;

            if (config == null)
                return;

            if (app.Profile == null)
                return;

            foreach (var onboardingFlow in config.Data.GlobalConfig.onboardingFlows)
            {
                if(onboardingFlow != null)
                {
                    if (onboardingFlow.CheckRequirements(app.Profile) == false)
                        continue;

                    // Starts only flows that the profile reports as not complete.
                    if (app.Profile.Onboarding.IsOnboardingFlowComplete(onboardingFlow) != false)
                        continue;

                    StartOnboardingFlow(onboardingFlow);
                }
            }
            
            // Holiday-specific flows are checked by the profile's holiday model, with this
            // component passed in.
            app.Profile.Holidays.CheckOnboardingFlows(this);
        }

        public void StartOnboardingFlow(OnboardingFlowTemplate onboardingFlow)
        {
            // These early returns record nothing, so a later CheckOnboardingFlow can start the
            // flow once notifications are allowed and no game is active.
            if (app.RewardHandler.AreNotificationsSuppressed())
            {
                return;
            }

            if (app.IsGameActive)
            {
                return;
            }
            
            if (activeOnboardingFlows.Contains(onboardingFlow))
            {
                return;
            }

            Di.InfoCh("Onboarding", "Starting onboarding flow", onboardingFlow.id);

            activeOnboardingFlows.Add(onboardingFlow);
            
            for (int i = 0; i < onboardingFlow.tutorialPhases.Length; i++)
            {
                TutorialPhaseTemplate tutorialPhase = onboardingFlow.tutorialPhases[i];
                // A phase saves when it is the last one or a checkpoint: with four phases and
                // index 1 marked as a checkpoint, saves happen at indexes 1 and 3.
                bool save = (i == onboardingFlow.tutorialPhases.Length - 1) || tutorialPhase.IsCheckpoint;
                sequenceRunner.QueueAppend(OnTutorialPhase_Sequence, onboardingFlow, tutorialPhase, save);
            }
        }

        public void Stop()
        {
            sequenceRunner.PauseLock(); // doesn't track tokens, essentially just a deactivate

            // Turns input back on in case a stopped phase left the raycaster disabled while it
            // waited on a dialog transition.
            var raycaster = app.RootUI.GetComponent<UnityEngine.UI.GraphicRaycaster>();

            if (raycaster)
            {
                raycaster.enabled = true;
            }
        }

        public bool HasAnythingToDo()
        {
            return sequenceRunner.HasAnythingToDo();
        }
    }
}
