/*
 * Checks ApeSocial's sign-in flow on a machine with no social service. Handler writes each
 * HandleLoggedIn and HandleLoggedOut call into the shared heard list as text. Config answers both
 * the social settings and the preference storage from one in-memory dictionary. Init passes both
 * to ApeSocial.Init, and Run drains a returned coroutine on the spot, so each test compares the
 * recorded lines in order.
 */
using System.Collections;
using System.Collections.Generic;
using pelvotro.prefs;
using pelvotro.social;
using Xunit;

namespace Pangolin.Tests.Social
{
    // This machine is neither Android nor iOS: no social service answers, so every sign-in fails.
    public class SocialTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so the list starts empty every time and is
        /// shared by every Handler made in that test.
        /// </summary>
        readonly List<string> heard = new List<string>();
        /// <summary>
        /// One Config serves both Init calls of a test, so whatever ApeSocial writes to prefs
        /// during one Init is still there for the next.
        /// </summary>
        readonly Config config = new Config();

        class Handler : IApeSocialHandler
        {
            public List<string> Heard;
            /// <summary>
            /// The text is "login" or "silent" by the interactive flag, then the user's id or
            /// "failed" for a null user. For example, a silent attempt with no user gives "silent
            /// failed".
            /// </summary>
            public void HandleLoggedIn(ApeSocialUser user, bool interactive) { Heard.Add((interactive ? "login " : "silent ") + (user == null ? "failed" : user.id)); }
            public void HandleLoggedOut() { Heard.Add("logout"); }
        }

        class Config : IApeSocialConfig, IPrefsStorage
        {
            readonly Dictionary<string, string> prefs = new Dictionary<string, string>();
            public string GetGooglePlayGamesServerClientId() { return "server-client-id"; }
            public float GetLoginTimeoutSeconds() { return 5f; }
            public bool ShouldRequestIdToken() { return true; }
            public bool ShouldRequestAuthCode() { return false; }
            public bool ShouldRequestEmail() { return false; }
            public bool ShouldRequestProfile() { return true; }
            public IPrefsStorage GetPrefsStorage() { return this; }
            public bool HasKey(string key) { return prefs.ContainsKey(key); }
            public string GetString(string key, string defaultValue) { return prefs.TryGetValue(key, out var v) ? v : defaultValue; }
            public void SetString(string key, string value) { prefs[key] = value; }
            /// <summary>
            /// Ints and longs are kept as decimal text and parsed back on read. A stored value that
            /// is not a number makes the parse throw.
            /// </summary>
            public int GetInt(string key, int defaultValue) { return prefs.ContainsKey(key) ? int.Parse(prefs[key]) : defaultValue; }
            public void SetInt(string key, int value) { prefs[key] = value.ToString(); }
            public long GetLong(string key, long defaultValue) { return prefs.ContainsKey(key) ? long.Parse(prefs[key]) : defaultValue; }
            public void SetLong(string key, long value) { prefs[key] = value.ToString(); }
            public void Save() { }
        }

        void Init() { ApeSocial.Init(new Handler { Heard = heard }, config); }

        /// <summary>
        /// Steps the coroutine to its end on the calling thread and ignores what it yields, so any
        /// wait it yields passes at once.
        /// </summary>
        static void Run(IEnumerator task) { while (task.MoveNext()) { } }

        [Fact]
        public void ALoginThePlayerAsksForWithNoServiceFailsAndNoOneIsSignedIn()
        {
            Init();
            Run(ApeSocial.Platform.UserRequestedLogin());

            // Init's own silent attempt is recorded first, then the one the player asked for.
            Assert.Equal(new[] { "silent failed", "login failed" }, heard);
            Assert.Null(ApeSocial.Platform.LocalUser);
        }

        [Fact]
        public void AfterThePlayerSignsOutTheNextStartDoesNotSignInSilently()
        {
            Init();
            Run(ApeSocial.Platform.UserRequestedLogout());
            Init();

            // Only one "silent failed" appears: the second Init adds no silent attempt after the
            // logout.
            Assert.Equal(new[] { "silent failed", "logout" }, heard);
        }
    }
}
