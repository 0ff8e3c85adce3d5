/*
 * Helpers for plain arrays: extension methods that forward to System.Array searches, and static
 * methods that take the array by ref and grow or shrink it. These resize through Array.Resize,
 * which assigns a new array to the caller's variable, so other references to the old array keep
 * the old contents. A null source is left null, with a warning in most paths.
 */
using System;
using System.Collections.Generic;

#region IMPORTS

using System.Collections;
using System.Linq;

#endregion

/// <summary>
/// A class containing static methods for use with arrays
/// </summary>
public static class ArrayUtils
{
    public static void ForEach<T>(this T[] arr, Action<T> action)
    {
        foreach (var t in arr)
        {
            action(t);
        }
    }

    /// <summary>
    /// Casting to IEnumerable&lt;T&gt; yields the generic enumerator; the array's own GetEnumerator
    /// is the non-generic one.
    /// </summary>
    public static System.Collections.Generic.IEnumerator<T> GetEnumeratorT<T>(this T[] arr)
    {
        return ((IEnumerable<T>)arr).GetEnumerator();
    }

    public static bool Exists<T>(this T[] arr, System.Predicate<T> match)
    {
        return Array.Exists(arr, match);
    }

    public static T Find<T>(this T[] arr, System.Predicate<T> match)
    {
        return Array.Find(arr, match);
    }

    public static T[] FindAll<T>(this T[] arr, System.Predicate<T> match)
    {
        return Array.FindAll(arr, match);
    }

    /// <summary>
    /// Array.IndexOf uses the element type's default equality, so for delegates this matches a
    /// delegate with an equal target and method.
    /// </summary>
    public static bool Contains<T>(this T[] arr, T match)
    {
        return Array.IndexOf<T>(arr, match) >= 0;
    }

    public static int IndexOf<T>(this T[] arr, T match)
    {
        return Array.IndexOf<T>(arr, match);
    }

    public static void ClearArray<T>(ref T[] source)
    {
        if (source == null) 
        {
            Logger.Warn("ClearArray called with null array");
            return;
        }

        Array.Resize(ref source, 0);
    }

    /// <summary>
    /// Shifts the tail left over the removed slot, then trims the last slot: [a,b,c,d] at index 1
    /// becomes [a,c,d,d], then [a,c,d]. Removing the last index skips the copy.
    /// </summary>
    public static void RemoveIndexFromArray<T>(ref T[] source, int index)
    {
        if (source == null) 
        {
            Logger.Warn("RemoveFromArray called with null array");
            return;
        }

        var newSize = source.Length - 1;

        if (index < newSize)
        {
            Array.Copy(source, index + 1, source, index, source.Length - index - 1);
        }

        Array.Resize(ref source, newSize);
    }

    public static void RemoveFromArray<T>(ref T[] source, T toRemove)
    {
        if (source == null)
        {
            Logger.Warn("RemoveFromArray called with null array");
            return;
        }

        // Only the first occurrence is removed.
        var index = Array.IndexOf(source, toRemove);
        if (index >= 0)
        {
            RemoveIndexFromArray<T>(ref source, index);
        }
    }

    public static void RemoveFromArray<T>(ref T[] source, List<T> toRemove)
    {
        if (source == null)
        {
            Logger.Warn("RemoveFromArray called with null array");
            return;
        }

        if (toRemove == null || toRemove.Count == 0)
            return;

        // List.Remove drops one match per entry, so each duplicate in toRemove removes one
        // occurrence: [x,x,y] minus [x] gives [x,y].
        var list = new List<T>(source);
        for (int i = 0; i < toRemove.Count; i++)
        {
            list.Remove(toRemove[i]);
        }

        Array.Resize(ref source, list.Count);

        for (int i = 0; i < list.Count; i++)
        {
            source[i] = list[i];
        }
    }

    public static void AddToArray<T>(ref T[] source, T toAdd)
    {
        if (source == null)
        {
            Logger.Warn("AddToArray called with null array");
            return;
        }

        // A null item is ignored rather than appended; for value types this check never fires.
        if (toAdd == null)
            return;

        int sourceLength = source.Length;

        Array.Resize(ref source, sourceLength + 1);

        source[sourceLength] = toAdd;
    }

    public static void AddToArray<T>(ref T[] source, T[] toAdd)
    {
        if (source == null)
        {
            Logger.Warn("AddToArray called with null array");
            return;
        }

        if (toAdd == null || toAdd.Length == 0)
            return;

        int sourceLength = source.Length;
        int combinedLength = source.Length + toAdd.Length;

        Array.Resize(ref source, combinedLength);

        Array.Copy(toAdd, 0, source, sourceLength, toAdd.Length);
    }

    /// <summary>
    /// Materializes the sequence and reuses the array overload, which handles a null source.
    /// </summary>
    public static void AddToArray<T>(ref T[] source, IEnumerable<T> toAdd)
    {
        if (toAdd == null)
            return;

        AddToArray(ref source, toAdd.ToArray());
    }

    public static void AddToArray<T>(ref T[] source, List<T> toAdd)
    {
        if (source == null)
        {
            Logger.Warn("AddToArray called with null array");
            return;
        }

        if (toAdd == null || toAdd.Count == 0)
            return;

        int sourceLength = source.Length;
        int combinedLength = source.Length + toAdd.Count;

        Array.Resize(ref source, combinedLength);

        for (int i = 0, count = toAdd.Count; i < count; i++)
        {
            source[sourceLength + i] = toAdd[i];
        }
    }

    /// <summary>
    /// Builds and returns a new array of the runtime element type, one element longer; the input is
    /// not changed. Position -1 appends at the end; SetValue throws if newObject does not fit the
    /// element type.
    /// </summary>
    public static System.Array InsertInArray(System.Array array, object newObject, int position = -1)
    {
        var arrayType = array.GetType().GetElementType();

        var baseArraySize = array.GetLength(0);
        var merged = System.Array.CreateInstance(arrayType, baseArraySize + 1);

        if (position == -1)
        {
            array.CopyTo(merged, 0);
            merged.SetValue(newObject, baseArraySize);
        }
        else
        {
            if (position > 0)
                System.Array.Copy(array, 0, merged, 0, position);

            merged.SetValue(newObject, position);

            if (position < baseArraySize)
                merged.SetValue(newObject, baseArraySize);

            // Shifts the elements from position onward one slot right, which also overwrites the
            // last slot: [a,b,c] with X at 1 gives [a,X,b,c].
            System.Array.Copy(array, position, merged, position + 1, baseArraySize - position);
        }

        return merged;
    }
}
