using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Main translation class. Has a key->value function
/// but can have an optional fallback if not translation found
/// it also takes a dictionary of replacements such as "player-name" = "zomg"
/// </summary>

public static class SALang
{
    public static ITranslator Translator;
    /// <summary>
    /// Captured once, when the class initialises.
    /// </summary>
    public static CultureInfo Culture = CultureInfo.CurrentCulture;

    public static bool HasTran(string id)
    {
        return Translator != null && Translator.HasTran(id);
    }

    public static string Tran(string id, string fallback = null)
    {
        return Tran(id, null, fallback);
    }

    public static string Tran(string id, Dictionary<string, string> replacements, string fallback = null)
    {
        // With no translator, the fallback is returned, with [key] placeholders filled in when
        // replacements are given.
        if (Translator == null)
        {
            return (replacements != null) ? ReplaceString(fallback, replacements) : fallback;
        }
        return Translator.Tran(id, replacements, fallback);
    }

    /// <summary>
    /// Replaces each "[key]" with its value, so "Hi [player-name]" with player-name = zomg gives
    /// "Hi zomg". Keys are applied in dictionary order, so a value that contains another [key] may
    /// be replaced again.
    /// </summary>
    public static string ReplaceString(string text, Dictionary<string, string> replacements)
    {
        string result = text;
        foreach (var item in replacements)
        {
            result = result.Replace("[" + item.Key + "]", item.Value);
        }

        return result;
    }
}
