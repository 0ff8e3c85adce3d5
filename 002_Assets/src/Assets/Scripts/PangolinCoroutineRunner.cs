using System.Collections;
using UnityEngine;

/// <summary>
/// A plain component that runs coroutines for models, sequence runners and dialogs.
/// </summary>
public class PangolinCoroutineRunner : MonoBehaviour, IPangolinCoroutineRunner
{
    public Coroutine StartProfiledCoroutine(string name, IEnumerator enumerator)
    {
        return StartCoroutine(enumerator);
    }
}
