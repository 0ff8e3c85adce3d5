using System;
using System.Collections.Generic;
using UnityEngine;

public class LocaleKeyMap
{
    public static readonly Dictionary<SystemLanguage, string> Map = new Dictionary<SystemLanguage, string> {
            { SystemLanguage.Afrikaans, "af" },
            { SystemLanguage.Arabic, "ar" },
            { SystemLanguage.Basque, "eu" },
            { SystemLanguage.Belarusian, "be" },
            { SystemLanguage.Bulgarian, "bg" },
            { SystemLanguage.Catalan, "ca" },
            { SystemLanguage.Chinese, "zh_HK" },
            { SystemLanguage.Czech, "cs" },
            { SystemLanguage.Danish, "da" },
            { SystemLanguage.Dutch, "nl" },
            { SystemLanguage.English, "en" },
            { SystemLanguage.Estonian, "et" },
            { SystemLanguage.Faroese, "fo" },
            { SystemLanguage.Finnish, "fi" },
            { SystemLanguage.French, "fr" },
            { SystemLanguage.German, "de" },
            { SystemLanguage.Greek, "el" },
            { SystemLanguage.Hebrew, "he" },
            { SystemLanguage.Icelandic, "is" },
            { SystemLanguage.Indonesian, "id" },
            { SystemLanguage.Italian, "it" },
            { SystemLanguage.Japanese, "ja" },
            { SystemLanguage.Korean, "ko" },
            { SystemLanguage.Latvian, "lv" },
            { SystemLanguage.Lithuanian, "lt" },
            { SystemLanguage.Norwegian, "no" },
            { SystemLanguage.Polish, "pl" },
            { SystemLanguage.Portuguese, "pt" },
            { SystemLanguage.Romanian, "ro" },
            { SystemLanguage.Russian, "ru" },
            { SystemLanguage.SerboCroatian, "hr" },
            { SystemLanguage.Slovak, "sk" },
            { SystemLanguage.Slovenian, "sl" },
            { SystemLanguage.Spanish, "es" },
            { SystemLanguage.Swedish, "sv" },
            { SystemLanguage.Thai, "th" },
            { SystemLanguage.Turkish, "tr" },
            { SystemLanguage.Ukrainian, "uk" },
            { SystemLanguage.Vietnamese, "vi" },
            { SystemLanguage.Hungarian, "hu" },
            { SystemLanguage.ChineseSimplified, "zh_CN" },
            { SystemLanguage.ChineseTraditional, "zh_HK" },
        };

    public LocaleKeyMap()
    {
    }

    public static string GetIso6391Key(SystemLanguage lang)
    {
        string key;
        Map.TryGetValue(lang, out key);
        return key;
    }

    public static string GetSystemIso6391Key(string fallback = null)
    {
        SystemLanguage systemLanguage = Application.systemLanguage;
        string iso6391Key = GetIso6391Key(systemLanguage);
        string key = iso6391Key;
        if (string.IsNullOrEmpty(key))
        {
            key = fallback;
        }
        Logger.InfoCh("lang", "GetSystemIso6391Key systemLanguage=", systemLanguage, "iso6391Key=", iso6391Key, "key=", key, "fallback=", fallback);
        return key;
    }

    private static string ProcessKeyFromIso6391(string key)
    {
        if (key == "zh")
        {
#if (UNITY_IOS || UNITY_ANDROID)
            string locale = GetLocale();
            if (!string.IsNullOrEmpty(locale) && locale.ToLower().Contains("hk"))
            {
                key = "zh_HK";
            }
            else if (!string.IsNullOrEmpty(locale) && (locale.ToLower().Contains("cn") || locale.ToLower().Contains("hants")))
            {
                key = "zh_CN";
            }
            else
            {
                key = "zh_tw";
            }
#else
            key = "zh_CN";
#endif
        }
        return key;
    }

        public static string GetLocaleCode(string locale)
        {
            if (string.IsNullOrEmpty(locale))
                return String.Empty;

            // remove any '@' tags
            int nposTagStart = locale.IndexOf('@');
            if (nposTagStart > 0)
            {
                locale = locale.Substring(0, nposTagStart);
            }

            // remove any quotes
            locale = locale.Replace("\"", string.Empty);

#if UNITY_EDITOR
            bool processAsHanBundle = true;
#else
            bool processAsHanBundle = false;
#endif

#if UNITY_EDITOR_WIN || UNITY_STANDALONE_WIN
        bool processAsIsoCode = false;
#else
            bool processAsIsoCode = true;
#endif

#if UNITY_IPHONE || UNITY_ANDROID
        processAsHanBundle = false;
#endif

            if (processAsHanBundle)
            {
                int pos = locale.IndexOf('_');
                if (pos != -1)
                {
                    if (pos + 2 <= locale.Length - 1)
                    {
                        locale = locale.Substring(pos + 1, 2);
                    }
                    else
                    {
                        Logger.InfoCh("config", "Locale doesn't have enough chars after '_' - ", locale);
                    }
                }
                else
                {
                    if (locale.Length != 2)
                    {
                        Logger.InfoCh("config", "Unknown locale - ", locale);
                    }
                }
            }

            if (processAsIsoCode)
            {
                if (locale.Length != 2)
                {
                    Logger.InfoCh("config", "Unknown locale - ", locale);
                }
            }

            return locale;
        }

        public static string GetLocale()
        {
    #if UNITY_ANDROID
            return "AndroidLocaleNotImplemented";
    #else
            return "GetLocaleNotImplementedPlatform";
    #endif
        }
}
