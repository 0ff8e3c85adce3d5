using System;
using System.Collections.Generic;

/// <summary>
/// Just a "nicer" interface for random numbers.
/// Allows you to use ranges, chances.
/// Only class that Random should be accessed with
/// </summary>

public class SARandom
{
    /// <summary>
    /// Sets the resolution of GetFloat: results are multiples of 1/10000 between 0 and 0.9999.
    /// </summary>
    protected const int accuracy = 10000;

    private int seed;
    private int seed2;

    /// <summary>
    /// Two or more values restore a saved State, one value is used as the seed, and no values seed
    /// with 1.
    /// </summary>
    public SARandom ( params int[] state )
    {
        int seeds = state.Length;

        if ( seeds > 1 )
        {
            State = state;
        }
        else if ( seeds > 0 )
        {
            SetSeed ( state[0] );
        }
        else
        {
            SetSeed ( 1 );
        }
    }

    /// <summary>
    /// Returns a random value within the range
    /// </summary>

    public float Range ( float min, float max )
    {
        // The result runs from min up to, but not including, max.
        float dif = max - min;
        return min + GetFloat () * dif;
    }
    public int Range ( int min, int max )
    {
        int val = GetNext ();

        int dif = max - min;

        // Works out to min + GetNext() % (max - min), so Range(3, 7) gives 3 to 6. Equal min and
        // max divide by zero.
        val %= dif;

        return min + val;
    }

    /// <summary>
    /// Takes a % 0-1 probability and returns a bool.
    /// e.g. Chance (0.5f) = 50% chance of being true.
    /// </summary>

    public bool Chance ( float probability )
    {
        if ( probability >= 1f )
        {
            return true;
        }
        else if ( probability <= 0f )
        {
            return false;
        }

        // The limits handled above skip drawing a number entirely, so the sequence does not
        // advance for them.
        return probability >= GetFloat ();
    }

    public float GetFloat ()
    {
        float val = GetNext ();
        val = val % accuracy;
        return val / accuracy;
    }

    /// <summary>
    /// Take a value and shake it up and down by a random delta amount
    /// </summary>
    /// <param name="value"></param>
    /// <param name="delta"></param>
    /// <returns></returns>
    public float Shake ( float value, float delta )
    {
        // Uses the float Range, so the result falls in [value - delta, value + delta).
        return value + Range ( -delta, +delta );
    }

    public T PickOne<T> ( IList<T> list ) where T : class
    {
        if ( list != null )
        {
            int count = list.Count;

            if ( count > 0 )
            {
                int index = Range ( 0, count );
                return list[index];
            }
        }

        return null;
    }

    public void SetSeed ( int newSeed )
    {
        // A zero seed would stay 0 forever, since 36969 * 0 + (0 >> 16) = 0.
        if ( newSeed == 0 )
        {
            newSeed = 1;
        }

        seed = newSeed;
        seed2 = newSeed * 5431 + 4397;
        
        // The first output is discarded, so the value handed out first comes from a state that has
        // already been mixed.
        GetNext ();
    }

    protected virtual int GetNext ()
    {
        // Two 16-bit multiply-with-carry steps. Intermediate overflow wraps in C#'s default
        // unchecked arithmetic.
        seed = 36969 * ( seed & 65535 ) + ( seed >> 16 );
        seed2 = 18000 * ( seed2 & 65535 ) + ( seed2 >> 16 );

        int val = ( seed << 16 ) + seed2;

        if ( val < 0 )
        {
            val *= -1;
        }

        return val;
    }

    public int[] State
    {
        get
        {
            // Returns a copy. Passing it back to the constructor or to this setter resumes the
            // same sequence.
            return new int[] { seed, seed2 };
        }
        set
        {
            if ( value.Length >= 2 )
            {
                seed = value[0];
                seed2 = value[1];
            }
            else
            {
                Logger.Error(20002, "Invalid seed count");
            }
        }
    }

    /// <summary>
    /// Stateless: the same seed always gives the same float, using a single step of the first
    /// generator only.
    /// </summary>
    public static float GetFloatFromSeed(int seed)
    {
        float val = GetNextFromSeed(seed);
        val = val % accuracy;
        return val / accuracy;
    }

    private static int GetNextFromSeed(int seed)
    {
        seed = 36969 * ( seed & 65535 ) + ( seed >> 16 );

        int val = seed << 16;

        if ( val < 0 )
        {
            val *= -1;
        }

        return val;
    }
}
