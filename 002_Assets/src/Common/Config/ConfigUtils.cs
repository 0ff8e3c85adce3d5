/*
 * Compares strings in natural order. Digit runs are compared as whole numbers and other characters
 * one at a time, ignoring case. When one string is a prefix of the other, the longer one sorts
 * after.
 */
using System;

public static class ConfigUtils
{
    public static int NaturalSortCompare(string aStr, string bStr)
    {
        int aIndex = 0, bIndex = 0, result = 0;

        var aStrChars = aStr.ToCharArray();
        var bStrChars = bStr.ToCharArray();

        while (result == 0 && aIndex < aStrChars.Length && bIndex < bStrChars.Length)
        {
            if (Char.IsDigit(aStrChars[aIndex]) && Char.IsDigit(bStrChars[bIndex]))
            {
                var aNextIndex = Array.FindIndex(aStrChars, aIndex, c => !Char.IsDigit(c));
                if (aNextIndex == -1) aNextIndex = aStrChars.Length;

                var bNextIndex = Array.FindIndex(bStrChars, bIndex, c => !Char.IsDigit(c));
                if (bNextIndex == -1) bNextIndex = bStrChars.Length;

                // For "file9" against "file10", "file" matches, then 9 minus 10 gives -1, so
                // "file9" sorts first. "a01" and "a1" compare equal because both runs parse to 1.
                result = Math.Sign(Int64.Parse(aStr.Substring(aIndex, aNextIndex - aIndex))- Int64.Parse(bStr.Substring(bIndex, bNextIndex - bIndex)))   ;
                aIndex = aNextIndex;
                bIndex = bNextIndex;
            }
            else
            {
                // This returns the raw character difference, not just its sign, so results can be
                // any integer.
                result = char.ToLower(aStrChars[aIndex++]) - char.ToLower(bStrChars[bIndex++]);
            }
        }

        if (result == 0)
        {
            if (aIndex < aStrChars.Length)
                result = 1;
            if (bIndex < bStrChars.Length)
                result = -1;
        }

        return result;
    }
}
