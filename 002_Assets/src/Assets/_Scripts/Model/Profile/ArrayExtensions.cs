using System;
using System.Collections.Generic;

namespace TorviNex.Linq {
    /// <summary>
    /// Array helpers that need no allocation beyond what they return.
    /// </summary>
    public static class ArrayExtensions {

        // The first element that matches, or the default when none does (or there is no array).
        public static T Find<T>(T[] array, Predicate<T> match) {
            if (array == null) {
                return default(T);
            }
            for (int i = 0; i < array.Length; i++) {
                if (match(array[i])) {
                    return array[i];
                }
            }
            return default(T);
        }

        public static void AddToArray<T>(ref T[] array, T item) {
            int length = array == null ? 0 : array.Length;
            Array.Resize(ref array, length + 1);
            array[length] = item;
        }

        // The element at index, with index held within the list; the default for an empty list.
        public static T ElementAtClamped<T>(this IList<T> list, int index) {
            if (list == null || list.Count == 0) {
                return default(T);
            }
            return list[Math.Max(0, Math.Min(index, list.Count - 1))];
        }
    }
}
