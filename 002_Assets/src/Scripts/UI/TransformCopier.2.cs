/*
 * Runs in edit mode too, so the mirrored layout is visible in the editor without entering play
 * mode.
 */
using UnityEngine;

namespace pelvotro.pangolin.ui
{
    // A simple component used to copy the RectTransform information of one object to another once per LateUpdate
    [ExecuteInEditMode]
    public class TransformCopier : MonoBehaviour
    {
        [SerializeField] private RectTransform copyFrom;

        private RectTransform rectTransform;

        private void OnEnable()
        {
            // The cast throws if this object has a plain Transform rather than a RectTransform.
            rectTransform = ((RectTransform) transform);
        }

        void LateUpdate ()
        {
            rectTransform.anchorMin = copyFrom.anchorMin;
            rectTransform.anchorMax = copyFrom.anchorMax;
            rectTransform.localRotation = copyFrom.localRotation;
            rectTransform.localScale = copyFrom.localScale;
            rectTransform.localPosition = copyFrom.localPosition;
            rectTransform.sizeDelta = copyFrom.sizeDelta;
            rectTransform.pivot = copyFrom.pivot;
            // Assigned last so the final anchored position matches the source after the pivot and
            // size changes above.
            rectTransform.anchoredPosition = copyFrom.anchoredPosition;
        }
    }
}
