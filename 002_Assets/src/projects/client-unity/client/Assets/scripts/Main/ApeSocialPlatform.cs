/*
 * Signs the player in to the platform's social service and keeps the result in LocalUser. Init
 * must run first: it stores the handler and config, configures Google Play Games on Android, and
 * starts a silent sign-in unless the prefs hold the signed-out flag. UserRequestedLogin and
 * UserRequestedLogout are coroutines the caller runs. Logout sets the flag and a successful
 * interactive login clears it, which decides whether the next Init signs in silently. Every
 * outcome reaches the handler.
 */
using System;
using System.Collections;
using GooglePlayGames;
using UnityEngine;

namespace pelvotro.social
{
    /// <summary>
    /// The platform's social service. Signs in silently at Init unless the player signed out last time; a login the
    /// player asks for waits for the service up to the configured timeout. Every result goes to the handler.
    /// </summary>
    public class ApeSocialPlatform
    {
        /// <summary>
        /// A missing key reads as 0, so silent sign-in runs until the player signs out.
        /// </summary>
        private const string SIGNED_OUT_KEY = "ApeSocial.SignedOut";

        private IApeSocialHandler handler;
        private IApeSocialConfig config;
        /// <summary>
        /// A second login while one is waiting ends at once without telling the handler.
        /// </summary>
        private bool loginInProgress;

        public ApeSocialUser LocalUser { get; private set; }

        internal void Init(IApeSocialHandler handler, IApeSocialConfig config)
        {
            this.handler = handler;
            this.config = config;

            if (Application.platform == RuntimePlatform.Android)
            {
                PlayGamesPlatform.Initialize(new PlayGamesClientConfiguration
                {
                    ServerClientId = config.GetGooglePlayGamesServerClientId(),
                    RequestIdToken = config.ShouldRequestIdToken(),
                    RequestServerAuthCode = config.ShouldRequestAuthCode(),
                    RequestEmail = config.ShouldRequestEmail(),
                    RequestProfile = config.ShouldRequestProfile(),
                });
            }

            if (config.GetPrefsStorage().GetInt(SIGNED_OUT_KEY, 0) == 0)
            {
                // A silent attempt reports through HandleResult with interactive false, failures
                // (null user) included.
                Authenticate(true, user => HandleResult(user, false));
            }
        }

        public IEnumerator UserRequestedLogin()
        {
            if (loginInProgress)
            {
                yield break;
            }
            loginInProgress = true;

            bool answered = false;
            ApeSocialUser user = null;
            // The answer may arrive later, so the callback writes to captured locals that the loop
            // below polls.
            Authenticate(false, u =>
            {
                answered = true;
                user = u;
            });

            // Real time ignores timeScale: a 10-second timeout begun at 100 s polls each frame
            // until 110 s.
            float timeoutAt = Time.realtimeSinceStartup + config.GetLoginTimeoutSeconds();
            while (!answered && Time.realtimeSinceStartup < timeoutAt)
            {
                yield return null;
            }
            loginInProgress = false;

            // On timeout the handler gets a null user, and an answer arriving later only sets
            // locals nobody reads.
            if (!answered)
            {
                Logger.WarnCh("social", "Login timed out");
            }
            // Only a success clears the signed-out flag; a failed attempt leaves it as it was.
            if (user != null)
            {
                var prefs = config.GetPrefsStorage();
                prefs.SetInt(SIGNED_OUT_KEY, 0);
                prefs.Save();
            }
            HandleResult(user, true);
        }

        public IEnumerator UserRequestedLogout()
        {
            // Only Android calls the platform's sign-out; elsewhere just the local state and the
            // flag change.
            if (Application.platform == RuntimePlatform.Android)
            {
                PlayGamesPlatform.SignOut();
            }
            var prefs = config.GetPrefsStorage();
            prefs.SetInt(SIGNED_OUT_KEY, 1);
            prefs.Save();

            LocalUser = null;
            Logger.InfoCh("social", "Logged out");
            handler.HandleLoggedOut();
            yield break;
        }

        private void HandleResult(ApeSocialUser user, bool interactive)
        {
            Logger.InfoCh("social", "Login", interactive ? "interactive" : "silent", user != null ? user.ToString() : "failed");
            // A failure replaces LocalUser with null.
            LocalUser = user;
            handler.HandleLoggedIn(user, interactive);
        }

        // Asks the platform's service; a platform without one answers at once that no one is signed in.
        private static void Authenticate(bool silent, Action<ApeSocialUser> done)
        {
            switch (Application.platform)
            {
                case RuntimePlatform.Android:
                    PlayGamesPlatform.Authenticate(silent, success =>
                        done(success ? new ApeSocialUser(PlayGamesPlatform.UserId, PlayGamesPlatform.UserName) : null));
                    break;
                case RuntimePlatform.IPhonePlayer:
                    Social.localUser.Authenticate(success =>
                        done(success ? new ApeSocialUser(Social.localUser.id, Social.localUser.userName) : null));
                    break;
                default:
                    // Answers synchronously, so silent sign-in reports failure during Init itself.
                    done(null);
                    break;
            }
        }
    }
}
