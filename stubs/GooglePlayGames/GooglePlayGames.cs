// Stand-in for the Google Play Games plugin (GooglePlayGames): the client is set up with the game's settings, but
// this device has no Google account, so no one is ever signed in.
using System;

namespace GooglePlayGames
{
    public class PlayGamesClientConfiguration
    {
        public string ServerClientId;
        public bool RequestIdToken;
        public bool RequestServerAuthCode;
        public bool RequestEmail;
        public bool RequestProfile;
    }

    public static class PlayGamesPlatform
    {
        public static string UserId { get { return null; } }

        public static string UserName { get { return null; } }

        public static void Initialize(PlayGamesClientConfiguration configuration) { }

        public static void Authenticate(bool silent, Action<bool> callback) { callback(false); }

        public static void SignOut() { }
    }
}
