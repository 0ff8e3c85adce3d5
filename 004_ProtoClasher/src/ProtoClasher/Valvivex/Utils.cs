/*
 * String helpers that change the case of a first letter and make naive English plural and singular
 * forms, plus comment stripping for proto text and an append to an array.
 */
using System;
using System.Text.RegularExpressions;

namespace valvivex {
    public static class Utils {
        /// <summary>
        /// Requires a non-empty string, since it reads name[0].
        /// </summary>
        public static string LowerInitial( this string name ) {
            return Char.ToLowerInvariant( name[ 0 ] ) + name.Substring( 1 );
        }

        public static string UpperInitial( this string name ) {
            return Char.ToUpperInvariant( name[ 0 ] ) + name.Substring( 1 );
        }

        /// <summary>
        /// "city" gives "cities", "bus" stays "bus", "unit" gives "units".
        /// </summary>
        public static string ToPlural( string name ) {
            if ( name.EndsWith( "y" ) ) {
                return name.Substring( 0, name.Length - 1 ) + "ies";
            } else if ( name.EndsWith( "s" ) ) {
                return name;
            } else {
                return name + "s";
            }
        }

        /// <summary>
        /// "cities" gives "city", "units" gives "unit"; any other name ending in s loses that
        /// letter.
        /// </summary>
        public static string ToSingular( this string name ) {
            if ( name.EndsWith( "ies" ) ) {
                return name.Substring( 0, name.Length - 3 ) + "y";
            } else if ( name.EndsWith( "s" ) ) {
                return name.Substring( 0, name.Length - 1 );
            } else {
                return name;
            }
        }

        public static string StripComments(string text)
        {
            // Line comments are replaced through their line break with a newline, then block
            // comments spanning lines are removed, and the result is trimmed.
            return Regex.Replace(
              Regex.Replace(
                text,
                @"//.*?(\r|\n)", "\n"),
              @"/\*.*?\*/", string.Empty, RegexOptions.Singleline
            ).Trim();
        }

        /// <summary>
        /// Array.Resize makes a longer array and assigns it to the caller's variable, so length 2
        /// becomes 3 with toAdd at index 2. A null array or null item leaves source unchanged.
        /// </summary>
        public static void AddToArray<T>( ref T[] source, T toAdd ) {
            if ( source == null ) { return; }
            if ( toAdd == null ) { return; }
            int resultLength = source.Length;
            Array.Resize( ref source, resultLength + 1 );
            source[ resultLength ] = toAdd;
        }
    }
}
