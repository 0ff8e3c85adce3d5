using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System.Globalization;
using pelvotro.sharedlang;
using pelvotro.pangolin.ui;

/// <summary>
/// Data storage for settings kept on this device.
/// Contained here are values that do not have to persist after a purchase or logout.
/// </summary>
public class DeviceSettings
{
	#region Constants
	private const string LOGIN_MODE_KEY = "LoginMode";
	private const string USE_WIP_CMS_KEY = "WIP_CMS";
	private const string LASTLAUNCHED_APP_VERSION = "AppVersion";
	private const string DEBUG_ALLOWED_KEY = "DebugAllowed";
	public const string REGISTRATION_TIMESTAMP = "RegistrationTimestamp";
	#endregion
	#region Static Access
	/// <summary>
	/// An unset key reads as 0, which is cast to whichever LoginStartMode has value 0.
	/// </summary>
	public static LoginStartMode StartMode
	{
		set { PlayerPrefs.SetInt(LOGIN_MODE_KEY, (int)value); }
		get { const int defaultInt = 0;
			return (LoginStartMode)PlayerPrefs.GetInt(LOGIN_MODE_KEY, defaultInt);
		}
	}
	
	public static string LastLaunchedAppVersion
	{
		set { PlayerPrefs.SetString(LASTLAUNCHED_APP_VERSION, value); }
		// This returns an empty string, not null, when no version has been stored yet.
		get { return PlayerPrefs.GetString(LASTLAUNCHED_APP_VERSION);}
	}

	// Registration timestamp is stored as a long (Unix time).
	public static long RegistrationTimestamp
	{
		set { EnvironmentPrefs.SetLong(REGISTRATION_TIMESTAMP, value); }
		get 
		{
			return (EnvironmentPrefs.HasKey(REGISTRATION_TIMESTAMP)) ? EnvironmentPrefs.GetLong(REGISTRATION_TIMESTAMP, 0L) :  0;
		}
	}
	
	private static string _language = null;
	
	/// <summary>
	/// Cached after the first read. The lookup order is the stored preference, then the device
	/// locale if that language is enabled, then "en". Only a locale match is written back, so an
	/// "en" fallback is retried from the locale on the next launch.
	/// </summary>
	public static string Language
	{
		get
		{
            if (string.IsNullOrEmpty(_language)) 
			{
                // load in from playerprefs
				_language = PlayerPrefs.GetString("Language");
                Logger.InfoCh("lang", "DeviceSettings.Language from PlayerPrefs", _language);

                // if we don't have a valid language (must be defined in our config) - try to use system locale language
                if (string.IsNullOrEmpty(_language))
                {
                    var sysLang = LocaleKeyMap.GetSystemIso6391Key("en");
                    // LangConfigHandler may not exist yet this early. In that case the locale step
                    // is skipped.
                    if (!string.IsNullOrEmpty(sysLang) && LangConfigHandler.Instance != null)
                    {
                        LanguageConfig l2 = LangConfigHandler.Instance.Data.GetLanguageById(sysLang);
                        if (l2 != null && Lang.IsEnabled(l2))
                        {
                            _language = sysLang;
                        }
                        else
                        {
                            Logger.InfoCh("lang", "DeviceSettings.Language ", l2, "IsEnabled=", (l2 != null ? Lang.IsEnabled(l2).ToString() : "NULL"));
                        }
                    }

                    // if we still don't have a language, set to a valid default
                    if (string.IsNullOrEmpty(_language))
                    {
                        _language = "en";
                    }
                    else // if we did replace this language, write it out to player prefs
                    {
                        PlayerPrefs.SetString("Language", _language);
                    }
                }
			}

			return _language;
		}
	}
	
	public static event System.Action<string> LanguageChanged;
	/// <summary>
	/// This compares against the cached field, not Language, so a call made before the first read
	/// always counts as a change. Listeners are invoked last, after the culture and fonts are
	/// already updated.
	/// </summary>
	public static void SetLanguage(string newLanguage)
	{
		if (newLanguage != _language)
		{
			_language = newLanguage;
			
			PlayerPrefs.SetString("Language", _language);
		
			// Update Language
			UpdateCulture(_language);

			// Update Fonts.
			FontSwitcherConfig.Instance.SetSet(newLanguage);

			if (LanguageChanged != null)
			{
				LanguageChanged.Invoke(_language);
			}
		}
	}
	
	public static void UpdateCulture()
	{
		UpdateCulture(Language);
	}

	/// <summary>
	/// Culture changes only when its two-letter code differs from the language, compared
	/// case-insensitively. The device culture is preferred if it matches. Otherwise the language's
	/// defaultCulture is used. With no language config, the culture is left as it is.
	/// </summary>
	private static void UpdateCulture(string languageCode)
	{
        var langConfig = LangConfigHandler.Instance.Data.GetLanguageById(languageCode);

        var cl = SALang.Culture;
        
        // if current culture does NOT match languageCode we need to find a proper culture to use
        // usually this is because the game language does not match the language on the phone (you are accepting the language fallback)
        // so we try to pick a culture that matches the new language code instead of falling back to English..
        if (languageCode != null && cl.TwoLetterISOLanguageName.ToLower() != languageCode.ToLower())
        {
            // see if the actual device culture matches the language code available for use
            if (CultureInfo.CurrentCulture != null && CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() == languageCode.ToLower())
        	{
        		SALang.Culture = CultureInfo.CurrentCulture; // do not change
        	}
            // otherwise use the default culture configured for the language
            else if (langConfig != null)
            {
                SALang.Culture = CultureInfo.GetCultureInfo(langConfig.defaultCulture);
            }
        }
	}

	public static string Country
	{
		set { PlayerPrefs.SetString("Country", value); }
		get { return PlayerPrefs.GetString("Country"); }
	}

	public static event System.Action<bool> ChatNotificationBubbleChanged;
	public static bool ChatNotificationBubble
	{
		// Defaults to on when never set.
		get { return EnvironmentPrefs.GetInt(CHAT_NOTIFICATION_BUBBLE, 1) > 0;}
		set
		{
			EnvironmentPrefs.SetInt(CHAT_NOTIFICATION_BUBBLE, (value == true ? 1 : 0));
			if (ChatNotificationBubbleChanged != null)
			{
				ChatNotificationBubbleChanged.Invoke(value);
			}
		}
	}

	private const string CHAT_NOTIFICATION_BUBBLE = "ChatNotifyBubble";

	private const string SESSION_START_TIMESTAMP = "SessionStartTimestamp";
	private const string SESSION_LAST_SCREEN     = "SessionLastScreen";

	/// <summary>
	/// Stored as a string because PlayerPrefs has no long type. An unparsable value reads as 0, and
	/// setting 0 or less deletes the key.
	/// </summary>
	public static long SessionScreenTimestamp
	{
		get
		{
			if (PlayerPrefs.HasKey(SESSION_START_TIMESTAMP))
			{
				long l;
				string valueString = PlayerPrefs.GetString(SESSION_START_TIMESTAMP, "0");
				if (long.TryParse(valueString, out l))
				{
					return l;
				}
			}
			return 0L;
		}
		set
		{
			if (value > 0)
			{
				PlayerPrefs.SetString(SESSION_START_TIMESTAMP, value.ToString());
			}
			else
			{
				PlayerPrefs.DeleteKey(SESSION_START_TIMESTAMP);
			}
		}
	}

	public static string SessionLastScreen
	{
		get
		{
			return PlayerPrefs.GetString(SESSION_LAST_SCREEN);
		}
		set
		{
			// A null or empty value clears the whole trail instead of appending.
			if (string.IsNullOrEmpty(value))
			{
				PlayerPrefs.DeleteKey(SESSION_LAST_SCREEN);
			}
			else
			{
				// Save a list of last screens delimited by a comma.
				string s = PlayerPrefs.GetString(SESSION_LAST_SCREEN, string.Empty);
				if (s == string.Empty)
				{
					s = value;
				}
				else
				{
					s = s + ", " + value;
				}
				// Limit to some max length
				const int kMaxLength = 200;
				// Only the last 200 characters are kept. A 210-character trail loses its first 10
				// characters, which can cut an entry in half.
				if (s.Length > kMaxLength)
				{
					s = s.Substring(s.Length - kMaxLength);
				}
				PlayerPrefs.SetString(SESSION_LAST_SCREEN, s);
			}
		}
	}

	public static bool UseWipCms
	{
		set { PlayerPrefs.SetInt(USE_WIP_CMS_KEY, (value == true ? 1 : 0)); }
		get { return false; }
	}
	
	public static bool ShowPerformance
	{
		set
		{
			PlayerPrefs.SetInt("ShowPerformance", value ? 1 : 0);
			Logger.Info("ShowPerformance = ", ShowPerformance);
		}
		get { return PlayerPrefs.GetInt("ShowPerformance", defaultValue:0) == 1; }
	}
	
	public static bool DebugAllowed
	{
		set { PlayerPrefs.SetInt(DEBUG_ALLOWED_KEY, (value == true ? 1 : 0)); }
		// Defaults to allowed when never set.
		get { return PlayerPrefs.GetInt(DEBUG_ALLOWED_KEY, defaultValue:1) > 0; }
	}
	
	public static PlayerPrefsBool KinesisFirehoseEnabled = new PlayerPrefsBool("pangolin.KinesisFirehoseEnabled", true);

	public class PlayerPrefsBool
	{
		private bool defaultValue;

		public string Key { get; private set; }

		public bool Value
		{
			// Saving on every write flushes the value at once.
			set { PlayerPrefs.SetInt(Key, (value == true ? 1 : 0)); PlayerPrefs.Save(); }
			get { return PlayerPrefs.GetInt(Key, defaultValue ? 1 : 0) > 0; }
		}

		public PlayerPrefsBool(string key, bool defaultValue = false)
		{
			Key = key;
			this.defaultValue = defaultValue;
		}

		/// <summary>
		/// Lets a flag be tested directly, as in "if (KinesisFirehoseEnabled)".
		/// </summary>
		public static implicit operator bool(PlayerPrefsBool pref) { return pref.Value; }
	}

	public static PlayerPrefsBool AppsFlyerEnabled = new PlayerPrefsBool("pangolin.AppsFlyerEnabled", true);

	public static PlayerPrefsBool WatchOpenFileDescriptors = new PlayerPrefsBool("WatchOpenFileDescriptors");

	public static PlayerPrefsBool SimulateAskToBuyInSandbox = new PlayerPrefsBool("pangolin.SimulateAskToBuyInSandbox");
	public static PlayerPrefsBool IAP_ErrorBeforeServerConsumes = new PlayerPrefsBool("pangolin.IAP_ErrorBeforeServerConsumes");
	public static PlayerPrefsBool IAP_ConsumePurchaseAlwaysRetry = new PlayerPrefsBool("pangolin.IAP_ConsumePurchaseAlwaysRetry");
	public static PlayerPrefsBool IAP_ConsumePurchaseRetryOnce = new PlayerPrefsBool("pangolin.IAP_ConsumePurchaseRetryOnce");

	// Google Play Games sign-in switches.
	public static PlayerPrefsBool UseClientAsServerClientIdToken = new PlayerPrefsBool("pangolin.UseClientAsServerClientIdToken");
	public static PlayerPrefsBool ShouldRequestIdToken = new PlayerPrefsBool("pangolin.ShouldRequestIdToken");
	public static PlayerPrefsBool ShouldRequestAuthCode = new PlayerPrefsBool("pangolin.ShouldRequestAuthCode");
	public static PlayerPrefsBool ShouldRequestEmail = new PlayerPrefsBool("pangolin.ShouldRequestEmail");
	public static PlayerPrefsBool ShouldRequestProfile = new PlayerPrefsBool("pangolin.ShouldRequestProfile");


	// keeps a list of the most recently used usernames, up to maxRecentUsernames
	
	private const string RECENT_LOGINS_KEY = "RecentUsernames";
	private const int maxRecentUsernames = 10;

	/// <summary>
	/// When nothing is stored, this returns one empty string, not an empty array.
	/// </summary>
	public static string[] GetRecentUsernames()
	{
		return PlayerPrefs.GetString(RECENT_LOGINS_KEY, string.Empty).Split(new char[] {'|'});
	}
	
	public static void AddRecentUsername(string newUsername)
	{
		
		List<string> usernames = GetRecentUsernames().ToList();
		// Removing an existing copy and then appending moves a repeated name to the end, which
		// marks it most recent. Empty entries from the split are dropped here.
		usernames.RemoveAll((un) => un == newUsername || string.IsNullOrEmpty(un));
		usernames.Add(newUsername);
		if (usernames.Count > maxRecentUsernames)
		{
			// Keeps the newest 10. With 11 names, the oldest one is dropped.
			usernames = usernames.GetRange(usernames.Count - maxRecentUsernames, maxRecentUsernames);
		}
		PlayerPrefs.SetString(RECENT_LOGINS_KEY, string.Join("|", usernames.ToArray()));
		PlayerPrefs.Save();
	}
	
	private const string OVERRIDE_PROFILE = "OverrideProfile";
	
	/// <summary>
	/// Specify user profile (yaml) to use when Online is required but server is not responding
	/// </summary>
	public static string OverrideProfile
	{
		set { PlayerPrefs.SetString(OVERRIDE_PROFILE, value); PlayerPrefs.Save(); }
		// Returns null when unset.
		get { return PlayerPrefs.GetString(OVERRIDE_PROFILE, null); }
	}
	#endregion
}
