/*
 * Runs one stereo component that owns a list of input sources, switches between them and relays
 * their state to registered UIs. Start launches a coroutine that ensures an app-music input
 * exists, activates the last used input or the first one, then marks the stereo ready and sends
 * input names to the UIs. Switching goes through DoInputChange: it prepares the new input, shows
 * its name, waits (two seconds for button-driven changes, none otherwise), then deactivates the
 * old input and activates the new one. The latest display event and the current input are cached,
 * so a UI that registers later is brought up to date at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SAStereoNS
{
    public class SAStereo : MonoBehaviour
    {
        public const string LogCh = "SAStereo";

        /// <summary>
        /// Set in Awake, so Instance stays null until a component has awoken, and a later component
        /// replaces the reference.
        /// </summary>
        private static SAStereo instance = null;

        private List<iStereoUI> stereoUIs = new List<iStereoUI>();

        private List<iSAStereoInput> availableInputs = new List<iSAStereoInput>();

        /// <summary>
        /// Change this only through SetCurrentInput, which moves the playback-state handler to the
        /// new input.
        /// </summary>
        private iSAStereoInput currentInput = null;

        enum eState
        {
            UNINITIALISED,
            INITIALISING,
            READY
        }

        private eState state = eState.UNINITIALISED;

        /// <summary>
        /// Handle of the pending button-driven change, so a newer change or SetOn(false) can stop
        /// it.
        /// </summary>
        private Coroutine changeInputCoroutine = null;

        private const float TIME_TO_CHANGE_INPUT = 2.0f;

        /// <summary>
        /// Input being switched to while DoInputChange waits. InputButtonPressed counts from it, so
        /// repeated presses step through the list instead of selecting the same next input again.
        /// </summary>
        private iSAStereoInput upcomingInput = null;

        /// <summary>
        /// Replayed to every UI that registers later.
        /// </summary>
        private SAStereoDisplayUpdateEventBase lastDisplayUpdate = null;

        /// <summary>
        /// Picked by ActivateAnyInput when the stereo starts or is turned back on. Cleared when the
        /// stereo is switched off.
        /// </summary>
        private iSAStereoInput lastUsedInput = null;

        private void Awake()
        {
            instance = this;
        }

        private void Start()
        {
            state = eState.INITIALISING;
            StartCoroutine(Create());
        }

        /// <summary>
        /// AddComponent on an active new object runs Awake straight away, so Instance refers to the
        /// new component once this returns. Start and the setup coroutine run later.
        /// </summary>
        public static SAStereo CreateInstance()
        {
            var gameObject = new GameObject("STEREO");
            var instance = gameObject.AddComponent<SAStereo>();
            return instance;
        }

        /// <summary>
        /// Order matters here. The input must be in availableInputs before ActivateAnyInput runs,
        /// and state must be READY before UpdateInputsForUI, because GetInputNameIds returns an
        /// empty list until then.
        /// </summary>
        private IEnumerator Create()
        {
            yield return EnsureInput<SAStereoInputAppMusic>();

            yield return ActivateAnyInput();

            state = eState.READY;
            UpdateInputsForUI();
        }

        public bool IsPlaying()
        {
            return currentInput != null && currentInput.IsPlaying();
        }

        /// <summary>
        /// Switches with no delay and does nothing when there are no inputs.
        /// </summary>
        private IEnumerator ActivateAnyInput()
        {
            if (availableInputs.Count > 0)
            {
                if (lastUsedInput != null)
                {
                    yield return DoInputChange(lastUsedInput, 0.0f);
                }
                else
                {
                    yield return DoInputChange(availableInputs[0], 0.0f);
                }
            }
        }

        private void ShowOff()
        {
            UpdateUIDisplays(new SAStereoDisplayUpdateEventTextMessage()
            {
                textId = "sastereo-poweroff"
            });
        }

        /// <summary>
        /// Turning on acts only when nothing is current. Turning off tears down the current input,
        /// any pending change and any upcoming input, then shows the power-off message.
        /// </summary>
        public void SetOn(bool on)
        {
            if (on)
            {
                if (currentInput == null)
                {
                    StartCoroutine(ActivateAnyInput());
                }
            }
            else
            {
                if (currentInput != null)
                {
                    // An input flagged RemoveAfterChange is dropped from the list once it is
                    // switched away from.
                    if (currentInput.RemoveAfterChange())
                    {
                        availableInputs.Remove(currentInput);
                    }
                    currentInput.PrepareToDeactivate();
                    currentInput.Deactivate();
                    SetCurrentInput(null);
                    lastUsedInput = null;
                }

                // The pending change is stopped before the upcoming input is deactivated, so the
                // coroutine cannot later activate an input that has already been torn down.
                if (changeInputCoroutine != null)
                {
                    StopCoroutine(changeInputCoroutine);
                    changeInputCoroutine = null;
                }

                if (upcomingInput != null)
                {
                    upcomingInput.PrepareToDeactivate();
                    upcomingInput.Deactivate();
                    upcomingInput = null;
                }

                ShowOff();
            }
        }

        private void UpdateInputsForUI()
        {
            var inputNameIds = GetInputNameIds();
            for (int i = 0; i < stereoUIs.Count; i++)
            {
                stereoUIs[i].SetInputs(inputNameIds);
            }
        }

        private List<string> GetInputNameIds()
        {
            var inputNameIds = new List<string>();
            // Stays empty until READY, so UIs get no input names during setup.
            if (state == eState.READY)
            {
                for (int i = 0; i < availableInputs.Count; i++)
                {
                    inputNameIds.Add(availableInputs[i].InputNameId());
                }
            }
            return inputNameIds;
        }

        //UI Updates
        public void RegisterUI(SAStereoUI stereoUI)
        {
            // Duplicate registrations are ignored. A new UI receives, in order: input names,
            // control support, the last display event, the current input and the playing state.
            if (!stereoUIs.Contains(stereoUI))
            {
                stereoUIs.Add(stereoUI);
                var names = GetInputNameIds();
                stereoUI.SetInputs(names);
                stereoUI.SetControls(currentInput != null && currentInput.SupportsControls());
                if (lastDisplayUpdate != null)
                {
                    stereoUI.UpdateDisplay(lastDisplayUpdate);
                }
                stereoUI.SetCurrentInput(currentInput);
                stereoUI.UpdatePlayingState(currentInput != null && currentInput.IsPlaying());
            }
        }

        public void DeregisterUI(SAStereoUI stereoUI)
        {
            if (stereoUIs.Contains(stereoUI))
            {
                stereoUIs.Remove(stereoUI);
            }
        }

        public void UpdateUIDisplays(SAStereoDisplayUpdateEventBase displayUpdateEvent)
        {
            // A null event is ignored and leaves the cached last event in place.
            if (displayUpdateEvent != null)
            {
                lastDisplayUpdate = displayUpdateEvent;
                for (int i = 0; i < stereoUIs.Count; i++)
                {
                    stereoUIs[i].UpdateDisplay(displayUpdateEvent);
                }
            }
        }

        /// <summary>
        /// Returns null without starting anything when the current input already matches. Otherwise
        /// it switches to the first input in the list that matches.
        /// </summary>
        private Coroutine ChangeInput(System.Predicate<iSAStereoInput> check)
        {
            Coroutine coroutine = null;
            if (currentInput == null || !check(currentInput))
            {
                coroutine = ChangeInput(availableInputs.Find(check));
            }
            return coroutine;
        }

        private Coroutine ChangeInput(iSAStereoInput input)
        {
            if (changeInputCoroutine != null)
            {
                StopCoroutine(changeInputCoroutine);
                changeInputCoroutine = null;
            }

            // Switching from having no input sets the stored music-enabled preference to true.
            if (currentInput == null)
            {
                PlayerPrefKeys.MusicEnabledValue = true;
            }

            // Button-driven changes use the full TIME_TO_CHANGE_INPUT delay of 2 seconds.
            changeInputCoroutine = StartCoroutine(DoInputChange(input, TIME_TO_CHANGE_INPUT));
            return changeInputCoroutine;
        }

        private IEnumerator DoInputChange(iSAStereoInput input, float time = TIME_TO_CHANGE_INPUT)
        {
            Logger.LogCh(LogCh, "Starting input change ", input, "over time=", time);

            // If a change is already in progress, its upcoming input is torn down first, so only
            // one input is being prepared at a time.
            if (upcomingInput != null)
            {
                upcomingInput.PrepareToDeactivate();
                upcomingInput.Deactivate();
                upcomingInput = null;
            }

            upcomingInput = input;
            upcomingInput.Prepare();

            // The current input only prepares to deactivate here; its Deactivate call comes after
            // the wait.
            if (currentInput != null)
            {
                currentInput.PrepareToDeactivate();
            }

            SAStereoDisplayUpdateEventBase displayEvent = new SAStereoDisplayUpdateEventTextMessage()
            {
                textId = input.InputNameId()
            };
            UpdateUIDisplays(displayEvent);

            if (time > 0)
            {
                yield return new WaitForSeconds(time);
            }

            // Removal applies only when actually switching away. Reselecting the same input keeps
            // it in the list.
            if (currentInput != null && currentInput != upcomingInput)
            {
                if (currentInput.RemoveAfterChange())
                {
                    availableInputs.Remove(currentInput);
                }
            }

            if (currentInput != null)
            {
                currentInput.Deactivate();
            }

            SetCurrentInput(upcomingInput);

            if (currentInput != null)
            {
                currentInput.Activate();
                lastUsedInput = currentInput;
            }

            // Cleared only after activation, so InputButtonPressed counts from this input for the
            // whole transition.
            upcomingInput = null;
        }

        private void SetCurrentInput(iSAStereoInput newInput)
        {
            if (currentInput != null)
            {
                currentInput.OnPlaybackStateChanged -= HandleIsPlayingChanged;
            }

            currentInput = newInput;

            if (currentInput != null)
            {
                // Removing before adding keeps exactly one subscription, even if this input was
                // already subscribed.
                currentInput.OnPlaybackStateChanged -= HandleIsPlayingChanged;
                currentInput.OnPlaybackStateChanged += HandleIsPlayingChanged;
            }

            // UIs are refreshed on every switch. Switching to null sends controls off and playing
            // false.
            foreach (var ui in stereoUIs)
            {
                ui.SetControls(newInput != null && newInput.SupportsControls());
                ui.SetCurrentInput(newInput);
                ui.UpdatePlayingState(newInput != null && newInput.IsPlaying());
            }
        }

        private void HandleIsPlayingChanged(bool isPlaying)
        {
            foreach (var ui in stereoUIs)
            {
                ui.UpdatePlayingState(isPlaying);
            }
        }

        //User Input:

        public void PlayPauseButtonPressed()
        {
            if (currentInput != null)
            {
                currentInput.PlayPauseButtonPressed();
            }
        }

        public void SkipBackButtonPressed()
        {
            if (currentInput != null)
            {
                currentInput.SkipBackButtonPressed();
            }
        }

        public void SkipNextButtonPressed()
        {
            if (currentInput != null)
            {
                currentInput.SkipNextButtonPressed();
            }
        }

        public void DisplayButtonPressed()
        {
            if (currentInput != null)
            {
                currentInput.DisplayButtonPressed();
            }
        }

        private void Update()
        {
            if (currentInput != null)
            {
                // Only the current input is ticked, using this frame's delta time.
                currentInput.Tick(Time.deltaTime);
            }
        }

        /// <summary>
        /// Cycles to the next input, wrapping around. With three inputs and the current one at
        /// index 2, the next index is (2+1)%3 = 0. With a single input the next index equals the
        /// current one, so nothing happens. If the current input is not in the list, a warning is
        /// logged and the first input is chosen.
        /// </summary>
        public void InputButtonPressed()
        {
            if (availableInputs.Count > 0)
            {
                if (currentInput == null)
                {
                    ChangeInput(availableInputs[0]);
                }
                else
                {
                    int currentIndex = -1;
                    var current = upcomingInput ?? currentInput;
                    if (current != null)
                    {
                        currentIndex = availableInputs.IndexOf(current);
                    }

                    if (currentIndex != -1)
                    {
                        int nextIndex = (currentIndex + 1) % availableInputs.Count;
                        if (nextIndex != currentIndex)
                        {
                            ChangeInput(availableInputs[nextIndex]);
                        }
                    }
                    else
                    {
                        if (availableInputs.Count > 0)
                        {
                            Logger.WarnCh(LogCh, "Change audio but something must have gone wrong - selecting first input");
                            ChangeInput(availableInputs[0]);
                        }
                    }
                }
            }
        }

        private void RemoveThirdPartyInput()
        {
            // If the current input was one of the removed inputs, current is reset to null.
            availableInputs.RemoveAll((input) => input is SAStereoInputDeviceThirdParty);
            if (!availableInputs.Contains(currentInput))
            {
                SetCurrentInput(null);
            }
        }

        //Inputs
        private IEnumerator EnsureInput<T>() where T : iSAStereoInput, new()
        {
            // Creates at most one input of each type. The input is added to the list only after
            // its Setup coroutine finishes.
            if (!availableInputs.Exists((i) => i is T))
            {
                var input = new T();

                yield return input.Setup(this);

                availableInputs.Add(input);
            }
        }

        /// <summary>
        /// Reuses an existing input of type T and switches to it with no delay unless it is already
        /// current. Otherwise it creates it, sets it up, adds it and switches to it.
        /// </summary>
        private IEnumerator EnsureAndChangeToInput<T>() where T : iSAStereoInput, new()
        {
            T input = (T)availableInputs.Find((i) => i is T);
            if (input != null)
            {
                if ((object)input != currentInput)
                {
                    yield return DoInputChange(input, 0.0f);
                }
            }
            else
            {
                input = new T();

                yield return input.Setup(this);

                availableInputs.Add(input);
                yield return DoInputChange(input, 0.0f);

            }
        }

        private IEnumerator HandleResume()
        {
            // Puts the app-music input back in the list if it is no longer there.
            yield return EnsureInput<SAStereoInputAppMusic>();

            yield return null;
        }

        /// <summary>
        /// Pause and resume are forwarded to every available input, not just the current one. On
        /// resume, the coroutine that re-adds the app-music input is also started.
        /// </summary>
        private void OnApplicationPause(bool paused)
        {
            if (paused)
            {
                for (int i = 0; i < availableInputs.Count; i++)
                {
                    availableInputs[i].ApplicationPaused();
                }
            }
            else
            {
                StartCoroutine(HandleResume());

                for (int i = 0; i < availableInputs.Count; i++)
                {
                    availableInputs[i].ApplicationResumed();
                }
            }
        }

        public static SAStereo Instance { get { return instance; } }
    }
}
