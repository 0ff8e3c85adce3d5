using UnityEngine;

/// <summary>
/// PlayerPrefs kept apart per server environment: each key is stored under the name of the
/// environment selected, so switching environment does not mix up account data.
/// </summary>
public static class EnvironmentPrefs
{
	private const string ENVIRONMENT_KEY = "Environment";

	public static string environment
	{
		get { return PlayerPrefs.GetString(ENVIRONMENT_KEY, AppConfig.DEFAULT_ENVIRONMENT); }
		set { PlayerPrefs.SetString(ENVIRONMENT_KEY, value); }
	}

	private static readonly Prefs storage = new Prefs();

	public static pelvotro.prefs.IPrefsStorage Storage
	{
		get { return storage; }
	}

	private static string Key(string key)
	{
		return environment + "." + key;
	}

	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(Key(key));
	}

	public static string GetString(string key, string defaultValue)
	{
		return PlayerPrefs.GetString(Key(key), defaultValue);
	}

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(Key(key), value);
	}

	public static int GetInt(string key, int defaultValue)
	{
		return PlayerPrefs.GetInt(Key(key), defaultValue);
	}

	public static void SetInt(string key, int value)
	{
		PlayerPrefs.SetInt(Key(key), value);
	}

	// PlayerPrefs hold no longs: kept as a string.
	public static long GetLong(string key, long defaultValue)
	{
		long value;
		return long.TryParse(PlayerPrefs.GetString(Key(key), null), out value) ? value : defaultValue;
	}

	public static void SetLong(string key, long value)
	{
		PlayerPrefs.SetString(Key(key), value.ToString());
	}

	public static void Save()
	{
		PlayerPrefs.Save();
	}

	// The same store, handed to libraries that keep their own prefs.
	private class Prefs : pelvotro.prefs.IPrefsStorage
	{
		public bool HasKey(string key) { return EnvironmentPrefs.HasKey(key); }
		public string GetString(string key, string defaultValue) { return EnvironmentPrefs.GetString(key, defaultValue); }
		public void SetString(string key, string value) { EnvironmentPrefs.SetString(key, value); }
		public int GetInt(string key, int defaultValue) { return EnvironmentPrefs.GetInt(key, defaultValue); }
		public void SetInt(string key, int value) { EnvironmentPrefs.SetInt(key, value); }
		public long GetLong(string key, long defaultValue) { return EnvironmentPrefs.GetLong(key, defaultValue); }
		public void SetLong(string key, long value) { EnvironmentPrefs.SetLong(key, value); }
		public void Save() { EnvironmentPrefs.Save(); }
	}
}
