using DG.Tweening;
using UnityEngine;

/// <summary>
/// A quick punch of scale that draws the eye to a UI element. A pop asked for while one plays starts
/// afresh when restart is set, and is let be otherwise.
/// </summary>
public class Pop : MonoBehaviour
{
    public float Punch = 0.2f;
    public float Duration = 0.3f;

    private Tweener popTween;

    public void PopBegin(bool restart = true)
    {
        if (popTween.IsPlaying())
        {
            if (!restart)
            {
                return;
            }
            popTween.Complete();
        }

        popTween = transform.DOPunchScale(Vector3.one * Punch, Duration);
    }
}
