/*
 * Shows a platform-specific social sign-in button while three conditions hold: the current
 * tutorial phase asks for social sign-in, there is no local social user, and the network is
 * connected. Tutorial and network events arrive on the app's event bus, and each one re-evaluates
 * the overlay through UpdateOverlay. Hiding is deferred by a coroutine for three frames, and while
 * that coroutine is pending, login clicks are blocked.
 */
using pelvotro.pangolin.config;
using pelvotro.pangolin.events;
using pelvotro.pangolin.network;
using pelvotro.social;
using System.Collections;
using UnityEngine;

namespace pelvotro.pangolin.ui.Social
{
    public class SocialLoginOverlay : MonoBehaviour
    {
        [SerializeField] private GameObject googlePlayGamesContainer;
        [SerializeField] private GameObject gameCenterContainer;
        [SerializeField] private ButtonSymbol googlePlayGamesButton;
        [SerializeField] private ButtonSymbol gameCenterButton;

        private eventbus.EventBus bus;
        private TutorialPhaseTemplate currentTutorialPhase;
        private NetworkManager.NetworkState networkState;
        private Coroutine disablingCoroutine;

        private void Start()
        {
            if (googlePlayGamesButton)
            {
                googlePlayGamesButton.SetOnClick(HandleSocialLogin);
            }

            if (gameCenterButton)
            {
                gameCenterButton.SetOnClick(HandleSocialLogin);
            }
        }

        /// <summary>
        /// Listeners are added in Awake and removed in OnDestroy. The network state is read here so
        /// that UpdateOverlay has a value before any NetworkStateChange arrives.
        /// </summary>
        private void Awake()
        {
            var app = App.Instance;
            bus = app.Bus;
            bus.AddListener<TutorialPhaseShown>(HandleTutorialPhase);
            bus.AddListener<TutorialPhaseFinished>(HandleTutorialPhaseFinished);
            bus.AddListener<NetworkStateChange>(HandleNetworkStateChange);

            networkState = app.Network.State;
        }

        private void OnDestroy()
        {
            bus.RemoveListener<TutorialPhaseShown>(HandleTutorialPhase);
            bus.RemoveListener<TutorialPhaseFinished>(HandleTutorialPhaseFinished);
            bus.RemoveListener<NetworkStateChange>(HandleNetworkStateChange);
        }

        private void OnEnable()
        {
            UpdateOverlay();
        }

        private void OnDisable()
        {
            // We want to reset the state if the overlay goes away
            if (disablingCoroutine != null)
            {
                DoDisable();
            }
        }

        private void HandleTutorialPhase(TutorialPhaseShown phase)
        {
            currentTutorialPhase = phase.TutorialPhaseTemplate;
            UpdateOverlay();
        }

        /// <summary>
        /// Clears the phase only if the finished phase is the one currently tracked, so a late
        /// finish for an older phase does not hide buttons shown for a newer one.
        /// </summary>
        private void HandleTutorialPhaseFinished(TutorialPhaseFinished phase)
        {
            if (currentTutorialPhase == phase.TutorialPhaseTemplate)
            {
                currentTutorialPhase = null;
                UpdateOverlay();
            }
        }

        private void HandleNetworkStateChange(NetworkStateChange networkStateChange)
        {
            networkState = networkStateChange.newState;
            UpdateOverlay();
        }

        private void UpdateOverlay()
        {
            // We show the login buttons if we are not logged in, connected and have a template with social sign-in enabled
            bool show = currentTutorialPhase != null && currentTutorialPhase.ShowSocialSignIn;
            show = show && ApeSocial.Platform.LocalUser == null;
            show = show && networkState == NetworkManager.NetworkState.Connected;

            if (show)
            {
                // On Android only the Google Play Games container is activated, on iPhone only the
                // Game Center one, and on any other platform neither.
                var platform = App.GetEffectiveRuntimePlatform();
                GameObjectUtils.SetActiveIfExists(googlePlayGamesContainer, platform == RuntimePlatform.Android);
                GameObjectUtils.SetActiveIfExists(gameCenterContainer, platform == RuntimePlatform.IPhonePlayer);

                // A pending hide is cancelled so that buttons shown again during the three-frame
                // wait stay visible.
                if (disablingCoroutine != null)
                {
                    StopCoroutine(disablingCoroutine);
                    disablingCoroutine = null;
                }
            }
            else if (disablingCoroutine == null)
            {
                // Repeated hide evaluations while a hide is pending start no second coroutine.
                disablingCoroutine = StartCoroutine(DisableTask());
            }
        }

        // When our buttons disappear we wait by 3 render cycles (Update, LateUpdate, rendering) to allow the UI Animation to complete
        private IEnumerator DisableTask()
        {
            yield return null;
            yield return null;
            yield return null;

            DoDisable();
        }

        /// <summary>
        /// Clears the coroutine handle as well as hiding the containers, because a null handle is
        /// what lets the next hide be scheduled and lets login clicks go through.
        /// </summary>
        private void DoDisable()
        {
            GameObjectUtils.SetActiveIfExists(googlePlayGamesContainer, false);
            GameObjectUtils.SetActiveIfExists(gameCenterContainer, false);
            disablingCoroutine = null;
        }

        /// <summary>
        /// Clicks are ignored while a hide is pending. The login coroutine is started on the app's
        /// coroutine runner rather than on this component.
        /// </summary>
        private void HandleSocialLogin()
        {
            if (disablingCoroutine == null)
            {
                App.Instance.CoroutineRunner.StartCoroutine(ApeSocial.Platform.UserRequestedLogin());
            }
        }
    }
}
