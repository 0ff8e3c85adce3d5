namespace pangolin
{
    /// <summary>How the next login starts; the mode is kept in the device settings the LoginManager reads.</summary>
    public static class LoginPrefs
    {
        // The same modes, in the same order, as LoginStartMode.
        public enum StartMode
        {
            Online,
            DevLogin,
            Offline,
            Mock,
        }

        public static StartMode Start
        {
            get { return (StartMode)AppConfig.EnvLogins.StartMode; }
            set { AppConfig.EnvLogins.StartMode = (LoginStartMode)value; }
        }
    }
}
