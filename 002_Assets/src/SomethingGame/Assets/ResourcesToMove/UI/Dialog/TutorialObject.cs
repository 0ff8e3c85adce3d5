using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// A UI element a tutorial phase can point at by its id: the phase lifts it (or a clone) above its dialog,
/// scales it, leaves a placeholder in its place, and may close when it is clicked.
/// </summary>
public class TutorialObject : MonoBehaviour, IPointerClickHandler
{
    public string TutorialObjectID;
    public bool ShouldClone;
    public float Scale = 1f;
    public GameObject PlaceholderPrefab;
    public UnityEvent Clicked = new UnityEvent();

    public void OnPointerClick(PointerEventData eventData)
    {
        Clicked.Invoke();
    }
}
