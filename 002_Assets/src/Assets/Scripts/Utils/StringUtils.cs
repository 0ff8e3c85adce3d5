/*
 * Formats numbers with group separators and ordinals through SALang.Culture and SALang.Tran,
 * splits delimited text into trimmed tokens and parsed numbers, round-trips UTF-8 text through
 * Base64, and converts between hex strings and Unity colours. Every member is static and keeps no
 * state. The number formatters depend on SALang.Culture, while the float parsers fix
 * CultureInfo.InvariantCulture so "." is always the decimal point.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Globalization;
using System.Linq;



/// <summary>
/// Class that performs various functions that modify strings in some useful ways
/// </summary>
public static class StringUtils
{
	/// <summary>
	/// Magnitudes from 0.01 to 0.99 get one decimal, so 0.42 becomes "0.4". Everything else is
	/// rounded to a whole number with group separators, e.g. 1234.5 gives "1,235" in a culture that
	/// groups with commas.
	/// </summary>
	public static string AddCommasToNumber(float num, int numDecimals = 0)
	{
		string retVal = string.Empty;
		
		if (Math.Abs(num) <= 0.99f && Math.Abs(num) >= 0.01f)
		{
			retVal = num.ToString("0.0", SALang.Culture);
		}
		else
		{
			retVal = num.ToString("n0", SALang.Culture);
			
			// Decimals are added only when the fractional part is at least 0.06, so 12.03 with
			// numDecimals 2 stays "12". The custom "0.00" pattern has no grouping, so 1234.5
			// becomes "1234.50" without separators. A negative num gives a negative remainder and
			// keeps the n0 text.
			if (numDecimals > 0)
			{
				float remainder = num - ((int) num);
				
				if (remainder >= 0.06f)
				{
					string decimalString = "0.";
					
					for (int i = 0; i < numDecimals; ++i)
					{
						decimalString += "0";
					}
					
					retVal = num.ToString(decimalString, SALang.Culture);
				}
			}
		}
		
		return retVal;
	}
	
	
	public static string AddCommasToNumber(int num)
	{
		string retVal = num.ToString("n0", SALang.Culture);
		
		return retVal;
	}
	
	
	public static string AddCommasToInt(long num)
	{
		return num.ToString("n0", SALang.Culture);
	}

	public static string AddCommasToFloat(float num, int numDecimals = 0)
	{
		return AddCommasToNumber(num, numDecimals);
	}

	
	/// <summary>
	/// The endings 11, 12 and 13 (also 111, 212 and so on) take "th". Otherwise the last digit
	/// picks the suffix, so 21 gives "21st" and 102 gives "102nd", with the number formatted by
	/// AddCommasToNumber.
	/// </summary>
	public static string AddOrdinal(int num)
	{
		string suffix;

		if (num % 100 is 11 or 12 or 13)
		{
			suffix = "th";
		}
		else
		{
			switch (num % 10)
            {
                case 1:  suffix = "st"; break;
                case 2:  suffix = "nd"; break;
                case 3:  suffix = "rd"; break;
                default: suffix = "th"; break;
            }
		}
		
		return AddCommasToNumber(num) + suffix;
	}
	
	
	/// <summary>
	/// Uses the same suffix choice as AddOrdinal, but the whole phrase comes from SALang.Tran, with
	/// one key per case and the formatted number supplied as "num". An English pattern such as
	/// "[num]st" is passed as the last argument.
	/// </summary>
	public static string AddOrdinalLoc(int num)
	{
		Dictionary<string, string> data = new() {
			{ "num", AddCommasToNumber(num) }
		};
		
		if (num % 100 is not 11 and not 12 and not 13)
		{
			switch (num % 10)
			{
			    case 1:  return SALang.Tran("ordinal-1", data, "[num]st");
			    case 2:  return SALang.Tran("ordinal-2", data, "[num]nd");
			    case 3:  return SALang.Tran("ordinal-3", data, "[num]rd");
			}
		}

		return SALang.Tran("ordinal-4", data, "[num]th");
	}	
	
	
	/// <summary>
	/// Returns only the suffix, chosen the same way as in AddOrdinalLoc, for callers that format
	/// the number themselves.
	/// </summary>
	public static string GetOrdinalLoc(int num)
	{
		if (num % 100 is not 11 and not 12 and not 13)
		{
			switch (num % 10)
			{
			    case 1:  return SALang.Tran("ordinal-post-1", "st");
			    case 2:  return SALang.Tran("ordinal-post-2", "nd");
			    case 3:  return SALang.Tran("ordinal-post-3", "rd");
			}
		}

		return SALang.Tran("ordinal-post-4", "th");
	}
	
	
	/// <summary>
	/// Returns the percentage representation of the passed number
	/// </summary>
	/// <returns>The percent.</returns>
	/// <param name="percent">The number that you want as a percent (e.g. 0.946 is 95%)</param>
	public static string Percent(float percent, string format = "###")
	{
		// Scales by 100 and rounds before applying the pattern, so 0.946 gives 95. The format is
		// applied with the current culture, not SALang.Culture.
		return Math.Round(percent * 100).ToString(format);
	}
	
	
	/// <summary>
	/// The string is trimmed and split on each hyphen together with any whitespace around it, so "
	/// a - b-c " gives ["a","b","c"]. Adjacent hyphens leave empty tokens, and null or empty input
	/// returns an empty array. The other SplitBy methods follow the same pattern with their own
	/// delimiter.
	/// </summary>
	public static string[] SplitByHyphen(string str)
	{
		string[] tokens = new string[0];
		
		if (!string.IsNullOrEmpty(str))
		{
			tokens = Regex.Split(str.Trim(), @"\s*-\s*");
		}
		
		return tokens;
	}
	
	
	public static string[] SplitByPoint(string str)
	{
		string[] tokens = new string[0];
		
		if (!string.IsNullOrEmpty(str))
		{
			// The point is escaped because a bare "." in a regex matches any character.
			tokens = Regex.Split(str.Trim(), @"\s*\.\s*");
		}
		
		return tokens;
	}
	
	
	public static string[] SplitByComma(string str)
	{
		string[] tokens = new string[0];
		
		if (!string.IsNullOrEmpty(str))
		{
			tokens = Regex.Split(str.Trim(), @"\s*,\s*");
		}
		
		return tokens;
	}
	
	
	public static string[] SplitByPipe(string str)
	{
		string[] tokens = new string[0];
		
		if (!string.IsNullOrEmpty(str))
		{
			// The pipe is escaped because a bare "|" means alternation in a regex.
			tokens = Regex.Split(str.Trim(), @"\s*\|\s*");
		}
		
		return tokens;
	}
	
	
	public static string[] SplitByColon(string str)
	{
		string[] tokens = new string[0];
		
		if (!string.IsNullOrEmpty(str))
		{
			tokens = Regex.Split(str.Trim(), @"\s*:\s*");
		}
		
		return tokens;
	}
	
	
	public static string[] SplitBySemicolon(string str)
	{
		string[] tokens = new string[0];
		
		if (!string.IsNullOrEmpty(str))
		{
			tokens = Regex.Split(str.Trim(), @"\s*;\s*");
		}
		
		return tokens;
	}
	
	
	/// <summary>
	/// Each token goes through int.Parse, so a non-numeric or empty token, such as the middle of
	/// "1,,2", throws FormatException.
	/// </summary>
	public static List<int> SplitToIntByComma(string str)
	{
		List<int> ret = new List<int>();
		
		if (!string.IsNullOrEmpty(str))
		{
			ret.AddRange(SplitByComma(str).Select(s => int.Parse(s)));
		}
		
		return ret;
	}
	
	
	/// <summary>
	/// Tokens are parsed with the invariant culture, so "1.5, 2" gives [1.5, 2] whatever the device
	/// locale. A token that cannot be parsed throws.
	/// </summary>
	public static List<float> SplitToFloatByComma(string str)
	{
		List<float> ret = new List<float>();
		
		if (!string.IsNullOrEmpty(str))
		{
			ret.AddRange(SplitByComma(str).Select(s => float.Parse(s, CultureInfo.InvariantCulture)));
		}
		
		return ret;
	}
	
	
	/// <summary>
	/// Null or empty input is returned unchanged. Other text is encoded as UTF-8 before Base64, so
	/// FromBase64 decodes it with UTF-8 to get the same text back.
	/// </summary>
	public static string ToBase64(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return str;
		}
		
		byte[] bytes = System.Text.Encoding.UTF8.GetBytes(str);
		
		return Convert.ToBase64String(bytes);
	}
	
	
	public static string FromBase64(string str)
	{
		if (string.IsNullOrEmpty(str))
		{
			return str;
		}
		
		// Throws FormatException when the input is not valid Base64.
		byte[] bytes = Convert.FromBase64String(str);
		
		return System.Text.Encoding.UTF8.GetString(bytes);
	}
	
	
	/// <summary>
	/// Handy way for getting a Vector2 from "123.4 - 234.5" strings, e.g. to define ranges
	/// </summary>
	/// <returns>The float range from string.</returns>
	/// <param name="rangeString">Range string.</param>
	public static Vector2 GetFloatRangeFromString(string rangeString)
	{
		if (rangeString != null)
		{
			// Both groups allow an optional decimal point, so "1.5 - 3" yields "1.5" and "3". Text
			// without a hyphen does not match and falls through to Vector2.zero.
			Match match = Regex.Match(rangeString, @"(\d*\.?\d*)\s*\-\s*(\d*\.?\d*)");
			
			if (match != null && match.Groups.Count == 3)
			{
				string strMin = match.Groups[1].ToString();
				string strMax = match.Groups[2].ToString();
				
				// This rejects a side with no digits, such as the empty minimum in "-3", which
				// would otherwise reach float.Parse as an empty string.
				if (strMin != string.Empty && strMin != "." && strMax != string.Empty && strMax != ".")
				{
					return new Vector2(float.Parse(strMin, CultureInfo.InvariantCulture), float.Parse(strMax, CultureInfo.InvariantCulture));	
				}
			}
		}
		
		return Vector2.zero;
	}
	
	
	/// <summary>
	/// Returns a Color from a hex string, assumes ARGB or RGB
	/// </summary>
	/// <returns>The color from hex string.</returns>
	/// <param name="colourStr">Colour string.</param>
	public static Color GetColorFromHexString(this string colourStr)
    {
        if (colourStr == null)
		{
			return Color.clear;
		}
		
		colourStr = colourStr.Trim();
		
		if (colourStr.Length == 0)
		{
			return Color.clear;
		}
		
		// More than six digits are read as AARRGGBB, so "80FF0000" is half-transparent red. Six or
		// fewer digits get alpha 1, e.g. "FF8000" gives r 1, g 128/255, b 0. uint.Parse throws on
		// non-hex text and on more than eight digits.
		bool hasAlpha = colourStr.Length > 6;
		
		uint colourUint = uint.Parse(colourStr, NumberStyles.HexNumber);
		
        float r = ((colourUint >> 16) & 255) / 255f;
        float g = ((colourUint >> 8 ) & 255) / 255f;
        float b = ((colourUint >> 0 ) & 255) / 255f;
		float a = !hasAlpha ? 1f : ((colourUint >> 24) & 255) / 255f;

        return new Color(r, g, b, a);
    }
	
	
	/// <summary>
	/// Returns a Color from a hex string, assumes ARGB or RGB.  This uses the Color32
	/// scheme (0 - 255) instead of Color (0.0 - 1.0)
	/// </summary>
	/// <returns>The color from hex string.</returns>
	/// <param name="colourStr">Colour string.</param>
	public static Color GetColor32FromHexString(string colourStr)
    {
        if (colourStr == null)
		{
			return Color.clear;
		}
		
		colourStr = colourStr.Trim();
		
		if (colourStr.Length == 0)
		{
			return Color.clear;
		}
		
		bool hasAlpha = colourStr.Length > 6;

        Color32 col = new Color32();
		
		// Unlike GetColorFromHexString, TryParse makes invalid or overlong text return the default
		// Color32, with every channel 0, instead of throwing. Each byte cast keeps only the low
		// eight bits of the shifted value. The Color32 reaches the Color return type through
		// Unity's implicit conversion.
		if (uint.TryParse(colourStr, 
                          NumberStyles.HexNumber, 
                          CultureInfo.InvariantCulture, 
		                  out uint colourUint))
		{
			col = new Color32(
				(byte) (colourUint >> 16),
				(byte) (colourUint >> 8),
				(byte) (colourUint >> 0),
				!hasAlpha ? (byte) 255 : (byte) (colourUint >> 24)
			);
		}

        return col;
    }
	
	
	/// <summary>
	/// Converts a Unity colour to a hex string
	/// </summary>
	/// <returns>The hex from color.</returns>
	/// <param name="color">Color.</param>
	public static string GetHexFromColor(Color color)
	{
		// Channels are scaled to 0–255 and truncated, so 0.5 becomes 127 ("7F"). Alpha is not
		// written, which gives six digits in RRGGBB order.
		int r = (int) (color.r * 255.0f);
		int g = (int) (color.g * 255.0f);
		int b = (int) (color.b * 255.0f);
		
		return r.ToString("X2") + g.ToString("X2") + b.ToString("X2");
	}
}
