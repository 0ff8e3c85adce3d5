/*
 * Mirrors another RectTransform's anchors, pivot, size, rotation, scale and position onto this
 * object every frame, in edit mode as well as play mode.
 */
using UnityEngine;

namespace pelvotro.pangolin.ui
{
    [ExecuteInEditMode]
    public class TransformCopier : MonoBehaviour
    {
        [SerializeField]
        RectTransform copyFrom;

        RectTransform rectTransform;

        void OnEnable()
        {
            // The cast fails if this object has no RectTransform.
            rectTransform = (RectTransform)transform;
        }

        void LateUpdate()
        {
            // LateUpdate runs after every Update in the frame, so changes made to copyFrom this
            // frame are copied; anchoredPosition is set last, so it takes precedence over
            // localPosition.
            rectTransform.anchorMin = copyFrom.anchorMin;
            rectTransform.anchorMax = copyFrom.anchorMax;
            rectTransform.localRotation = copyFrom.localRotation;
            rectTransform.localScale = copyFrom.localScale;
            rectTransform.localPosition = copyFrom.localPosition;
            rectTransform.sizeDelta = copyFrom.sizeDelta;
            rectTransform.pivot = copyFrom.pivot;
            rectTransform.anchoredPosition = copyFrom.anchoredPosition;
        }
    }
}
