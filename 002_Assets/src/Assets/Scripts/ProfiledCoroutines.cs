using System.Collections;
using UnityEngine;

/// <summary>
/// Coroutines started under a name, as the profiler lists them; each runs as a plain coroutine of its owner.
/// </summary>
public static class ProfiledCoroutines
{
    public static Coroutine StartProfiledCoroutine(this MonoBehaviour owner, string name, IEnumerator enumerator)
    {
        return owner.StartCoroutine(enumerator);
    }
}
