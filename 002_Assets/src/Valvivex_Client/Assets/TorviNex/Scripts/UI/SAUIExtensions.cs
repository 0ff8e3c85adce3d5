/*
 * Stretches a RectTransform over its whole parent, inset on each side by padding; negative padding
 * extends it outward.
 */
using UnityEngine;

public static class SAUIExtensions
{
    public static void StretchToParent(this RectTransform rt)
    {
        rt.StretchToParent(Vector2.zero);
    }

    public static void StretchToParent(this RectTransform rt, Vector2 padding)
    {
        rt.anchorMin = Vector2.zero;
        rt.anchorMax = Vector2.one;
        rt.offsetMax = -padding;
        rt.offsetMin = padding;
    }
}
