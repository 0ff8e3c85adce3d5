/*
 * A dictionary cache tied to one array: it keeps a fingerprint of that array, and IsValidFor tells
 * whether another array matches it.
 */
using System;
using System.Collections.Generic;

namespace valvivex {
public class ArrayByIdCache: Dictionary<object, object> {
    private long originalHash;
    public ArrayByIdCache(Array original, int capacity): base(capacity) {
        originalHash = GetHashOf(original);
    }

    public bool IsValidFor( Array obj ) {
        return this != null && originalHash == GetHashOf(obj);
    }

    private long GetHashOf(Array original) {
        // The hash code fills the upper 32 bits and the length the lower bits, so hash 5 with
        // length 3 gives (5 << 32) + 3.
        return ( ((long)original.GetHashCode()) << 32) + original.Length;
    }
}


}
