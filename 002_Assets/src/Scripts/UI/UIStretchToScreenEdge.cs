/*
 * Moves chosen edges of this RectTransform out to the points given by GetWorldScreenCorners. It
 * measures how far each corner lies from the rect in local space and shifts the matching offset by
 * that amount. It runs on Start when that is enabled, from the context menu, or through
 * UpdatePosition with a screen config.
 */
using pelvotro.pangolin.config;
using pelvotro.unityui;
using UnityEngine;
using UnityEngine.UI;

public partial class UIStretchToScreenEdge : MonoBehaviour, ISafeRegionResponders
{
    private RectTransform _rectTransform;
    
    [SerializeField] private bool updateOnStart;

    [SerializeField] private bool expandLeftToScreenEdge;
    [SerializeField] private bool expandRightToScreenEdge;

    [SerializeField] private bool expandTopToScreenEdge;
    [SerializeField] private bool expandBottomToScreenEdge;

    /// <summary>
    /// Looked up lazily and cached; null if this object has no RectTransform.
    /// </summary>
    protected RectTransform rectTransform
    {
        get
        {
            if (_rectTransform == null)
            {
                _rectTransform = transform as RectTransform;
            }
            return _rectTransform;
        }
    }
    
    private void Start()
    {
        if (updateOnStart)
        {
            UpdateCurrent();
        }
    }

    [ContextMenu("Update Current Config")]
    public void UpdateCurrent()
    {
        App app = App.Instance;
        if (app && app.RootUI)
        {
            UpdatePosition(app.RootUI.CurrentScreenConfig);
        }
    }

    [ContextMenu("Update Tall Config")]
    public void UpdateTall()
    {
        DeviceUiConfig deviceConfig = GameConfigHandler.Instance.Data.GetDeviceModelUIById("TallAspectPhones");
        // Uses only the first orientation entry of the TallAspectPhones device config.
        UpdatePosition(deviceConfig.orientationConfig[0].ToScreenConfig());
    }

    /// <summary>
    /// Here the screen config only gates the update: a null config, or a parent that is not a
    /// RectTransform, leaves the rect unchanged.
    /// </summary>
    public void UpdatePosition(SAUIScreenConfig screenConfig)
    {
        var parentRT = rectTransform.parent as RectTransform;
        if (screenConfig == null || parentRT == null)
        {
            return;
        }
        Vector3 rightTop, leftBottom;
        GetWorldScreenCorners(out leftBottom, out rightTop);

        if (expandRightToScreenEdge || expandTopToScreenEdge)
        {
            Vector2 localTopRight = rectTransform.InverseTransformPoint(rightTop);
            // Example: if the corner lies 40 units right of the rect's top-right in local space,
            // offsetMax.x grows by 40 and the right edge reaches the corner.
            Vector2 diffTopRight = localTopRight - rectTransform.rect.max;
            var offsetMax = rectTransform.offsetMax;
            if (expandRightToScreenEdge)
            {
                offsetMax.x += diffTopRight.x;
            }

            if (expandTopToScreenEdge)
            {
                offsetMax.y += diffTopRight.y;
            }
            rectTransform.offsetMax = offsetMax;
        }

        if (expandLeftToScreenEdge || expandBottomToScreenEdge)
        {
            Vector2 localBottomLeft = rectTransform.InverseTransformPoint(leftBottom);
            // The same applies to the bottom-left corner: a corner further left gives a negative
            // difference, so offsetMin.x decreases and the left edge moves outward.
            Vector2 diffBottomLeft = localBottomLeft - rectTransform.rect.min;
            var offsetMin = rectTransform.offsetMin;
            if (expandLeftToScreenEdge)
            {
                offsetMin.x += diffBottomLeft.x;
            }

            if (expandBottomToScreenEdge)
            {
                offsetMin.y += diffBottomLeft.y;
            }
            rectTransform.offsetMin = offsetMin;
        }
    }
}
