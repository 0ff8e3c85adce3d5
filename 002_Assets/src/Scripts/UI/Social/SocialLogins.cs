/*
 * Shows the social login state, with per-platform login and logout buttons and a three-way
 * indicator of how secure the account is. Start sets the initial display, wires up the buttons and
 * subscribes to login, logout and network events, and each of those events refreshes the affected
 * parts.
 */
using UnityEngine;
using pelvotro.pangolin.network;
using pelvotro.pangolin.events;
using pelvotro.social;

namespace pelvotro.pangolin.ui.Social
{
    public class SocialLogins : MonoBehaviour
    {
        [SerializeField] private ButtonSymbol googleLoginButton;
        [SerializeField] private ButtonSymbol googleLogoutButton;
        [SerializeField] private ButtonSymbol gameCenterLoginButton;
        [SerializeField] private ButtonSymbol gameCenterLogoutButton;

        [SerializeField] private GameObject googleLoggedOut;
        [SerializeField] private GameObject googleLoggedIn;
        [SerializeField] private GameObject gameCenterLoggedOut;
        [SerializeField] private GameObject gameCenterLoggedIn;

        [SerializeField] private GameObject statusSecure;
        [SerializeField] private GameObject statusSecuring;
        [SerializeField] private GameObject statusInsecure;

        private void Start()
        {
            UpdateSocialStatus();

            if (googleLoginButton)
            {
                googleLoginButton.SetOnClick(HandleGoogleLogin);
            }

            if (googleLogoutButton)
            {
                googleLogoutButton.SetOnClick(HandleGoogleLogout);
            }

            if (gameCenterLoginButton)
            {
                gameCenterLoginButton.SetOnClick(HandleGameCenterLogin);
            }

            if (gameCenterLogoutButton)
            {
                gameCenterLogoutButton.SetOnClick(HandleGameCenterLogout);
            }

            // These subscriptions pass this gameObject and have no matching removal in this class.
            var bus = App.Instance.Bus;
            bus.AddListener<SocialLogin>(HandleSocialLogin, gameObject);
            bus.AddListener<SocialLogout>(HandleSocialLogout, gameObject);
            bus.AddListener<NetworkStateChange>(HandleNetworkStateChange, gameObject);

            // Refreshed after subscribing, so the indicator reflects the current login and network
            // state from the start.
            UpdateSecuringStatus();
        }

        private void HandleNetworkStateChange(NetworkStateChange change)
        {
            UpdateSecuringStatus();
        }

        private void HandleSocialLogin(SocialLogin obj)
        {
            UpdateSocialStatus();
            UpdateSecuringStatus();
        }

        private void HandleSocialLogout(SocialLogout obj)
        {
            UpdateSocialStatus();
            UpdateSecuringStatus();
        }

        /// <summary>
        /// Exactly one indicator is active: insecure when there is no user with a non-empty id,
        /// securing when logged in but not connected, and secure when logged in and connected. With
        /// no network manager the state counts as Disconnected, so a logged-in user shows securing.
        /// </summary>
        private void UpdateSecuringStatus()
        {
            var networkState = App.Instance.Network != null ? App.Instance.Network.State : NetworkManager.NetworkState.Disconnected;
            bool loggedIn = ApeSocial.Platform.LocalUser != null && !string.IsNullOrEmpty(ApeSocial.Platform.LocalUser.id);
            bool insecure = !loggedIn;
            bool securing = loggedIn && networkState != NetworkManager.NetworkState.Connected;
            bool secure = loggedIn && networkState == NetworkManager.NetworkState.Connected;

            GameObjectUtils.SetActiveIfExists(statusInsecure, insecure);
            GameObjectUtils.SetActiveIfExists(statusSecuring, securing);
            GameObjectUtils.SetActiveIfExists(statusSecure , secure);
        }

        /// <summary>
        /// Here a non-null local user is enough to count as logged in, whereas UpdateSecuringStatus
        /// also needs a non-empty id, so a user with an empty id shows the logged-in panel together
        /// with the insecure indicator. On platforms other than Android and iPhone all four panels
        /// are hidden.
        /// </summary>
        private void UpdateSocialStatus()
        {
            var platform = App.GetEffectiveRuntimePlatform();

            var loggedIn = ApeSocial.Platform.LocalUser != null;

            GameObjectUtils.SetActiveIfExists(googleLoggedOut,   platform == RuntimePlatform.Android      && !loggedIn);
            GameObjectUtils.SetActiveIfExists(googleLoggedIn,    platform == RuntimePlatform.Android      &&  loggedIn);
            GameObjectUtils.SetActiveIfExists(gameCenterLoggedOut, platform == RuntimePlatform.IPhonePlayer &&  !loggedIn);
            GameObjectUtils.SetActiveIfExists(gameCenterLoggedIn,  platform == RuntimePlatform.IPhonePlayer && loggedIn);
        }

        /// <summary>
        /// Both platforms' login handlers make the same call on the shared social platform, as do
        /// both logout handlers, and each coroutine runs on the app's runner.
        /// </summary>
        private void HandleGameCenterLogin()
        {
            App.Instance.CoroutineRunner.StartCoroutine(ApeSocial.Platform.UserRequestedLogin());
        }

        private void HandleGameCenterLogout()
        {
            App.Instance.CoroutineRunner.StartCoroutine(ApeSocial.Platform.UserRequestedLogout());
        }

        private void HandleGoogleLogin()
        {
            App.Instance.CoroutineRunner.StartCoroutine(ApeSocial.Platform.UserRequestedLogin());
        }

        private void HandleGoogleLogout()
        {
            App.Instance.CoroutineRunner.StartCoroutine(ApeSocial.Platform.UserRequestedLogout());
        }
    }
}
