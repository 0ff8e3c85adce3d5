/*
 * Reacts to social sign-in results for the App and supplies the social plugin's settings. A
 * successful sign-in fires SocialLogin on the App bus and, when the sign-in was interactive,
 * restarts the App. A failed interactive sign-in shows a dialog, and a failed silent one does
 * nothing. The nested Config takes its answers from DeviceSettings, GameConfigHandler and
 * EnvironmentPrefs.
 */
using pelvotro.social;
using GooglePlayGames;
using pangolin.Utility;

class PangolinSocial: IApeSocialHandler
{
    private App app;

    public PangolinSocial(App app)
    {
        this.app = app;
    }

    public void HandleLoggedIn(ApeSocialUser user, bool interactive)
    {
        if (user != null)
        {
            app.Bus.Fire(new pelvotro.pangolin.events.SocialLogin());
            if (interactive)
            {
                app.Restart();
            }
        }
        else if(interactive)
        {
            BasicDialog.AppendSequence(Lang.Tran("social-login-failed"),
                true);
        }
    }

    public void HandleLoggedOut()
    {
        app.Bus.Fire(new pelvotro.pangolin.events.SocialLogout());
    }

    public class Config : IApeSocialConfig
    {
        public string GetGooglePlayGamesServerClientId()
        {
            return DeviceSettings.UseClientAsServerClientIdToken
                ? "YOUR_WEB_CLIENT_ID.apps.googleusercontent.com" //client web // for debug
                : "YOUR_SERVER_CLIENT_ID.apps.googleusercontent.com"; //server id // for production
        }
        public float GetLoginTimeoutSeconds()
        {
            // Timeout seconds come from the loaded game config, so GameConfigHandler.Instance must
            // be set when the plugin asks for them.
            var timeOut = GameConfigHandler.Instance.GetSocialLoginTimeout();
            return timeOut;
        }

        public bool ShouldRequestIdToken()
        {
            return DeviceSettings.ShouldRequestIdToken;
        }
        public bool ShouldRequestAuthCode()
        {
            return DeviceSettings.ShouldRequestAuthCode;
        }
        public bool ShouldRequestEmail()
        {
            return DeviceSettings.ShouldRequestEmail;
        }
        public bool ShouldRequestProfile()
        {
            return DeviceSettings.ShouldRequestProfile;
        }
        public pelvotro.prefs.IPrefsStorage GetPrefsStorage()
        {
            return EnvironmentPrefs.Storage;
        }
    }
}
