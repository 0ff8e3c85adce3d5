using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Start reads the Button field, so this attribute keeps a Button on this object for the fallback
/// lookup.
/// </summary>
[RequireComponent(typeof(Button))]
public class ButtonSound : MonoBehaviour
{
  public string Event;
  public Button Button; // Only needed (set) if the button appears in the world and not the UI

  private void Start()
  {
    // Passed in up the frontend
    if (Button == null)
    {
        // A Button set in the inspector takes priority; this lookup only runs when none was
        // assigned.
        Button = GetComponent<Button>();
    }
    if (Button)
    {
        Button.onClick.AddListener(PlaySound);
    }
  }

  /// <summary>
  /// Removes the listener added in Start, because an assigned Button can live on another object and
  /// outlive this component.
  /// </summary>
  private void OnDestroy()
  {
    if (Button)
    {
        Button.onClick.RemoveListener(PlaySound);
    }
  }
  
  private void PlaySound()
  {
    App.Instance.Sound.Play(Event);
  }
}
