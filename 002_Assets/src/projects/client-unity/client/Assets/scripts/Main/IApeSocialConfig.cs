using pelvotro.prefs;

namespace pelvotro.social
{
    /// <summary>The game's settings for social sign-in: what to ask Google Play Games for, how long to wait, where to keep state.</summary>
    public interface IApeSocialConfig
    {
        string GetGooglePlayGamesServerClientId();
        float GetLoginTimeoutSeconds();
        bool ShouldRequestIdToken();
        bool ShouldRequestAuthCode();
        bool ShouldRequestEmail();
        bool ShouldRequestProfile();
        IPrefsStorage GetPrefsStorage();
    }
}
