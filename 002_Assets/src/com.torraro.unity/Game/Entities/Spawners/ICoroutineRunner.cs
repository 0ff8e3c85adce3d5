/// <summary>
/// Something that runs coroutines for code that is no MonoBehaviour itself.
/// </summary>
public interface ICoroutineRunner
{
    UnityEngine.Coroutine StartCoroutine(System.Collections.IEnumerator routine);
    void StopCoroutine(UnityEngine.Coroutine routine);
    void StopAllCoroutines();
}
