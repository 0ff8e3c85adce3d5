// Stand-in for the Precise Locale plugin (the global PreciseLocale class): the device's region and language as
// the process's culture gives them; empty when the culture names none.
using System.Globalization;

public static class PreciseLocale
{
    public static string GetRegion()
    {
        var culture = CultureInfo.CurrentCulture;
        if (culture.IsNeutralCulture || culture.Name.Length == 0) return string.Empty;
        return new RegionInfo(culture.Name).TwoLetterISORegionName;
    }

    public static string GetLanguageID()
    {
        var culture = CultureInfo.CurrentUICulture;
        return culture.Name.Length == 0 ? string.Empty : culture.TwoLetterISOLanguageName;
    }
}
