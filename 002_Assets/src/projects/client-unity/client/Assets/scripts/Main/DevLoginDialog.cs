namespace DevHelpers
{
    /// <summary>
    /// The developer's login choice. Without a console to pick from, it takes the quick login used last, or a
    /// fresh automatic login when the device has none.
    /// </summary>
    public static class DevLoginDialog
    {
        public static void Show(LoginManager loginManager)
        {
            if (loginManager.QuickLogins.Length > 0)
            {
                QuickLogin login = loginManager.QuickLogins[0];
                Logger.InfoCh("comms", "Dev login as", login.username, "on", login.environment);
                loginManager.UsernameLogin(login, result => Logger.InfoCh("comms", "Dev login:", result));
            }
            else
            {
                Logger.InfoCh("comms", "Dev login: no quick logins, logging in automatically");
                loginManager.AutoLogin(result => Logger.InfoCh("comms", "Dev login:", result));
            }
        }
    }
}
