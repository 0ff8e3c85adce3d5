using System;
using System.Globalization;

/// <summary>
/// The device's own region (two-letter ISO code), which can differ from the language the game shows.
/// </summary>
public static class PreciseLocale
{
	public static string GetRegion()
	{
		try
		{
			return RegionInfo.CurrentRegion.TwoLetterISORegionName;
		}
		catch (ArgumentException)
		{
			return string.Empty;
		}
	}
}
