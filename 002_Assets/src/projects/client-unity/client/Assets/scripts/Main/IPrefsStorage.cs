namespace pelvotro.prefs
{
    /// <summary>
    /// A store of saved settings, kept per environment (EnvironmentPrefs.Storage).
    /// </summary>
    public interface IPrefsStorage
    {
        bool HasKey(string key);
        string GetString(string key, string defaultValue);
        void SetString(string key, string value);
        int GetInt(string key, int defaultValue);
        void SetInt(string key, int value);
        long GetLong(string key, long defaultValue);
        void SetLong(string key, long value);
        void Save();
    }
}
