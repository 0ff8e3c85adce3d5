using UnityEngine;

/// <summary>
/// Each *Value getter reads PlayerPrefs on every call. Each *Cached property changes only through
/// its matching setter or RefreshCaches, so until one of those runs it holds false, 0 or Off.
/// </summary>
public static class PlayerPrefKeys
{
	/// <summary>
	/// Stored as its int value, so renumbering these members changes the meaning of values already
	/// saved on devices.
	/// </summary>
	public enum PrecachingTypes
	{
		Off = 0,
		Enabled = 1,
		CacheToDisk = 2
	}

	public const string AmIABlackWidow = "AmIABlackWidow";

	/// <summary>
	/// The player pref that stores the user's control sensitivity.
	/// </summary>
	public const string ControlSensitivity = "ControlSensitivity";

	/// <summary>
	/// The value associated with the control sensitivity player pref when it hasn't been set yet.
	/// </summary>
	public const float ControlSensitivityDefault = 0.5f;

	/// <summary>
	/// Controls whether the game audio music is playing or not.
	/// </summary>
	public const string MusicEnabled = "MusicEnabled";

	/// <summary>
	/// The setting for music audio enabled.
	/// </summary>
	public const int MusicEnabledDefault = 1;

	/// <summary>
	/// Controls whether the game audio sounds are playing or not.
	/// </summary>
	public const string SoundEnabled = "SoundEnabled";

	/// <summary>
	/// The default value of the sounds audio enabled setting.
	/// </summary>
	public const int SoundEnabledDefault = 1;

	/// <summary>
	/// Controls whether in-game string translations should be used instead of an English fallback.
	/// </summary>
	public const string Translation = "TranslationEnabled";

	/// <summary>
	/// Default value for in-game string translations.
	/// </summary>
	public const int TranslationDefault = 1;

	/// <summary>
	/// Whether Tutorial Missions are enabled or disabled
	/// </summary>
	public const string Tutorial = "TutorialEnabled";

	/// <summary>
	/// Default value for tutorial missions setting
	/// </summary>
	public const int TutorialDefault = 1;

	// D E V E L O P E R   S E T T I N G S

	public const string IsHacker = "IsHacker";

	/// <summary>
	/// Default IsHacker value. Off
	/// </summary>
	public const int IsHackerDefault = 0;

	/// <summary>
	/// Like the other flags, this is stored as 1 or 0.
	/// </summary>
	public const string BlockedIAP = "BlockedIAP";
	public const int BlockedIAPDefault = 0;
	
	/// <summary>
	/// Whether the user has accepted the latest terms for the game.
	/// </summary>
	public const string TermsAccepted = "TorviNexTermsAccepted";

	/// <summary>
	/// 0 means not accepted, so on a fresh install TermsAcceptedValue reads false until it is set.
	/// </summary>
	public const int TermsAcceptedDefault = 0;

	/// <summary>
	/// Controls whether precaching should be used or not.
	/// </summary>
	public const string Precaching = "PrecachingEnabled";

	/// <summary>
	/// Default value for the precaching setting.
	/// </summary>
	public const int PrecachingDefault = (int) PrecachingTypes.Enabled;

	// V A L U E   T Y P E S

	public static float ControlSensitivityValue {
		get { return PlayerPrefs.GetFloat(ControlSensitivity, ControlSensitivityDefault); }
		// Setters update the cache and the stored pref together. None of them calls
		// PlayerPrefs.Save, so writing to disk depends on a later save.
		set {
			ControlSensitivityValueCached = value;
			PlayerPrefs.SetFloat(ControlSensitivity, value);
		}
	}

	public static float ControlSensitivityValueCached { get; private set; }

	public static bool MusicEnabledValue {
		// Only a stored 1 reads as true; any other stored int reads as false.
		get { return (PlayerPrefs.GetInt(MusicEnabled, MusicEnabledDefault)) == 1; }
		set {
			MusicEnabledValueCached = value;
			PlayerPrefs.SetInt(MusicEnabled, value ? 1 : 0);
		}
	}

	public static bool MusicEnabledValueCached { get; private set; }

	public static bool SoundEnabledValue {
		get { return (PlayerPrefs.GetInt(SoundEnabled, SoundEnabledDefault)) == 1; }
		set {
			SoundEnabledValueCached = value;
			PlayerPrefs.SetInt(SoundEnabled, value ? 1 : 0);
		}
	}

	public static bool SoundEnabledValueCached { get; private set; }

	public static bool TranslationValue {
		get { return (PlayerPrefs.GetInt(Translation, TranslationDefault)) == 1; }
		set {
			TranslationValueCached = value;
			PlayerPrefs.SetInt(Translation, value ? 1 : 0);
		}
	}

	public static bool TranslationValueCached { get; private set; }

	public static bool TutorialValue {
		get { return (PlayerPrefs.GetInt(Tutorial, TutorialDefault)) == 1; }
		set {
			TutorialValueCached = value;
			PlayerPrefs.SetInt(Tutorial, value ? 1 : 0);
		}
	}

	public static bool TutorialValueCached { get; private set; }

	public static bool IsHackerValue {
		get { return (PlayerPrefs.GetInt(IsHacker, IsHackerDefault)) == 1; }
		set {
			IsHackerValueCached = value;
			PlayerPrefs.SetInt(IsHacker, value ? 1 : 0);
		}
	}

	public static bool IsHackerValueCached { get; private set; }

	public static bool BlockedIAPValue {
		get { return (PlayerPrefs.GetInt(BlockedIAP, BlockedIAPDefault)) == 1; }
		set {
			BlockedIAPValueCached = value;
			PlayerPrefs.SetInt(BlockedIAP, value ? 1 : 0);
		}
	}

	public static bool BlockedIAPValueCached { get; private set; }

	public static bool TermsAcceptedValue {
		get { return (PlayerPrefs.GetInt(TermsAccepted, TermsAcceptedDefault)) == 1; }
		set {
			TermsAcceptedValueCached = value;
			PlayerPrefs.SetInt(TermsAccepted, value ? 1 : 0);
		}
	}

	public static bool TermsAcceptedValueCached { get; private set; }

	public static PrecachingTypes PrecachingValue {
		// The stored int is cast as is, so a stored value outside 0 to 2 comes back as an unnamed
		// PrecachingTypes value.
		get { return (PrecachingTypes) PlayerPrefs.GetInt(Precaching, PrecachingDefault); }
		set {
			PrecachingValueCached = value;
			PlayerPrefs.SetInt(Precaching, (int) value);
		}
	}

	public static PrecachingTypes PrecachingValueCached { get; private set; }

	/// <summary>
	/// Call this at startup, and after any pref changes made without these setters, before code
	/// relies on the *Cached properties.
	/// </summary>
	public static void RefreshCaches() {
		// value type cache
		ControlSensitivityValueCached = ControlSensitivityValue;
		MusicEnabledValueCached = MusicEnabledValue;
		SoundEnabledValueCached = SoundEnabledValue;
		TranslationValueCached = TranslationValue;
		TutorialValueCached = TutorialValue;
		PrecachingValueCached = PrecachingValue;
		IsHackerValueCached = IsHackerValue;
		BlockedIAPValueCached = BlockedIAPValue;
		TermsAcceptedValueCached = TermsAcceptedValue;
	}
}
