/*
 * Find turns an id into a Translation from the loaded LangConfig, and GetText picks that
 * Translation's string for a language. Every Tran and SetTran overload ends in either the
 * Translation overload or the Dictionary overload.
 */
using System.Collections.Generic;
using System.Globalization;
using pelvotro.sharedlang;
using UnityEngine.UI;

/// <summary>
/// The game's translator: looks ids up in the LangConfig for the current language,
/// falls back to the default language's text, then to the given fallback (or the id),
/// and fills in "[key]" replacements.
/// </summary>
public static class Lang
{
    public const string DefaultLanguage = "en";

    public static string CurrentLanguage
    {
        get { return DeviceSettings.Language; }
    }

    public static CultureInfo Culture
    {
        get { return SALang.Culture; }
    }

    public static bool IsEnabled(LanguageConfig language)
    {
        return language != null && language.enabled;
    }

    public static bool HasTran(string id)
    {
        return HasTran(Find(id));
    }

    public static bool HasTran(Translation translation)
    {
        return !string.IsNullOrEmpty(GetText(translation));
    }

    public static string Tran(Translation translation, string fallback = null)
    {
        string text = GetText(translation);
        if (!string.IsNullOrEmpty(text))
            return text;

        if (fallback != null)
            return fallback;

        // Unlike the id overloads, this one returns an empty string when translation is null and
        // no fallback is given.
        return translation != null ? translation.id : string.Empty;
    }

    public static string Tran(string id, string fallback = null)
    {
        return Tran(id, (Dictionary<string, string>)null, fallback);
    }

    public static string Tran(string id, string key, string value, string fallback = null)
    {
        return Tran(id, new Dictionary<string, string> { { key, value } }, fallback);
    }

    public static string Tran(string id, Dictionary<string, string> replacements, string fallback = null)
    {
        string text = GetText(Find(id));
        if (string.IsNullOrEmpty(text))
        {
            // Only a null fallback falls through to the id, so an empty fallback is used as is;
            // with both null, text stays null and is returned without replacements.
            text = fallback ?? id;
        }

        if (text != null && replacements != null)
        {
            text = SALang.ReplaceString(text, replacements);
        }
        return text;
    }

    public static void SetTran(Text text, string id)
    {
        text.text = Tran(id);
    }

    public static void SetTran(Text text, string id, string key, string value, string fallback = null)
    {
        text.text = Tran(id, key, value, fallback);
    }

    static Translation Find(string id)
    {
        if (string.IsNullOrEmpty(id))
            return null;

        LangConfig config = LangConfigHandler.Instance.Data;
        return config != null ? config.GetTranslationById(id) : null;
    }

    // The text for the current language, else the default language's.
    static string GetText(Translation translation)
    {
        if (translation == null || translation.translations == null)
            return null;

        // A translation marked doNotTranlate always shows the default language's text, whatever
        // the device language.
        string language = translation.doNotTranlate ? DefaultLanguage : CurrentLanguage;
        string text = GetText(translation, language);
        // The retry is skipped when the first lookup already used the default language, so the
        // same lookup is not made twice and null comes back.
        if (string.IsNullOrEmpty(text) && language != DefaultLanguage)
        {
            text = GetText(translation, DefaultLanguage);
        }
        return text;
    }

    static string GetText(Translation translation, string language)
    {
        foreach (LangStrings strings in translation.translations)
        {
            // The first entry with a matching key wins and null entries are skipped; a match with
            // an empty value still returns that empty value, which callers treat as missing.
            if (strings != null && strings.key == language)
                return strings.value;
        }
        return null;
    }
}
