/// <summary>
/// A coroutine runner that can also start named, profiled coroutines and exposes its GameObject.
/// </summary>
public interface IPangolinCoroutineRunner : ICoroutineRunner
{
    UnityEngine.Coroutine StartProfiledCoroutine(string name, System.Collections.IEnumerator enumerator);
    UnityEngine.GameObject gameObject { get; }
}
