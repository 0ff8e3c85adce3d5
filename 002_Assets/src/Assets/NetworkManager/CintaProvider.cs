namespace TorviNex.NetLib.Utils
{
    /// <summary>
    /// The device's cinta: the token the server gave this install at its first login, kept in the environment's
    /// prefs so that every later login finds the same identity.
    /// </summary>
    public class CintaProvider : AuthTokenProvider
    {
        private const string CINTA_KEY = "CINTA";

        public string Cinta
        {
            get { return EnvironmentPrefs.GetString(CINTA_KEY, string.Empty); }
            set
            {
                EnvironmentPrefs.SetString(CINTA_KEY, value ?? string.Empty);
                EnvironmentPrefs.Save();
            }
        }

        public override void Populate(AllInOneLoginCommand loginCommand)
        {
            if (Enabled)
            {
                loginCommand.Cinta = Cinta;
            }
        }
    }
}
