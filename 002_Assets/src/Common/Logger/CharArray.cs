using System;
using System.Globalization;

/// <summary>
/// A growing buffer of characters that a log line is written into piece by piece (Logger.Start()),
/// then handed to the Logger, which prints its text.
/// </summary>
public class CharArray
{
    private char[] chars;
    private int length;

    public CharArray(int capacity = 256)
    {
        chars = new char[Math.Max(16, capacity)];
    }

    public int Length
    {
        get { return length; }
    }

    public CharArray Write(char c)
    {
        Ensure(1);
        chars[length++] = c;
        return this;
    }

    public CharArray Write(string s)
    {
        return Write(s, 0);
    }

    // Writes s from startIndex on.
    public CharArray Write(string s, int startIndex)
    {
        if (s == null)
        {
            return Write("null");
        }

        int count = s.Length - startIndex;
        if (count > 0)
        {
            Ensure(count);
            s.CopyTo(startIndex, chars, length, count);
            length += count;
        }
        return this;
    }

    public CharArray Write(int value)
    {
        return Write(value.ToString(CultureInfo.InvariantCulture));
    }

    public CharArray Write(uint value)
    {
        return Write(value.ToString(CultureInfo.InvariantCulture));
    }

    public CharArray Write(long value)
    {
        return Write(value.ToString(CultureInfo.InvariantCulture));
    }

    // Writes value with the given number of decimals.
    public CharArray Write(double value, int decimals)
    {
        return Write(value.ToString("F" + decimals, CultureInfo.InvariantCulture));
    }

    public CharArray Write(object value)
    {
        return Write(value == null ? "null" : value.ToString());
    }

    // Writes the number's plain digits.
    public CharArray WriteRaw(long value)
    {
        return Write(value.ToString("D", CultureInfo.InvariantCulture));
    }

    public override string ToString()
    {
        return new string(chars, 0, length);
    }

    private void Ensure(int extra)
    {
        if (length + extra > chars.Length)
        {
            Array.Resize(ref chars, Math.Max(chars.Length * 2, length + extra));
        }
    }
}
