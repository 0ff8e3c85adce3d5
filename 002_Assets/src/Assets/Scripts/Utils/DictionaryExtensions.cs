using System.Collections.Generic;

namespace pelvotro.pangolin
{
    /// <summary>
    /// Lookups that don't throw on a missing key.
    /// </summary>
    public static class DictionaryExtensions
    {
        // The value at key, made and stored first when there is none.
        public static TValue Ensure<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) where TValue : new()
        {
            TValue value;
            if (!dictionary.TryGetValue(key, out value))
            {
                value = new TValue();
                dictionary[key] = value;
            }
            return value;
        }

        public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue fallback = default(TValue))
        {
            TValue value;
            return dictionary.TryGetValue(key, out value) ? value : fallback;
        }
    }
}
