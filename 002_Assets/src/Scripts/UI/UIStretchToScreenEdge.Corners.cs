using UnityEngine;

public partial class UIStretchToScreenEdge
{
    /// <summary>
    /// The screen's bottom-left and top-right corners in world space, as the canvas this sits on places them:
    /// screen pixels for an overlay canvas, through the canvas's camera otherwise.
    /// </summary>
    private void GetWorldScreenCorners(out Vector3 leftBottom, out Vector3 rightTop)
    {
        Canvas canvas = GetComponentInParent<Canvas>();
        Camera camera = canvas != null && canvas.rootCanvas.renderMode != RenderMode.ScreenSpaceOverlay ? canvas.rootCanvas.worldCamera : null;
        leftBottom = ScreenToWorld(camera, new Vector3(0f, 0f, 0f));
        rightTop = ScreenToWorld(camera, new Vector3(Screen.width, Screen.height, 0f));
    }

    private static Vector3 ScreenToWorld(Camera camera, Vector3 screenPoint)
    {
        return camera != null ? camera.ScreenToWorldPoint(screenPoint) : screenPoint;
    }
}
