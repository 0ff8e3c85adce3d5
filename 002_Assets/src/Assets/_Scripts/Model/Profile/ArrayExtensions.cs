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

        // Puts the list in a random order (Fisher-Yates, on the engine's random numbers).
        public static void Shuffle<T>(this IList<T> list) {
            for (int i = list.Count - 1; i > 0; i--) {
                int j = UnityEngine.Random.Range(0, i + 1);
                T swap = list[i];
                list[i] = list[j];
                list[j] = swap;
            }
        }

        // The list as a stack: Push adds at the end, Pop takes the last one off.
        public static void Push<T>(this List<T> list, T item) {
            list.Add(item);
        }

        public static T Pop<T>(this List<T> list) {
            T item = list[list.Count - 1];
            list.RemoveAt(list.Count - 1);
            return item;
        }
    }
}
