/*
 * Shows the flash overlay whenever the session fires OnScreenFlash, which both transformation
 * overlays fire alongside their own display.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenFlashOverlay : OverlayWidget
{
    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);

        GameSession.OnScreenFlash.AddListener(OnScreenFlash);
    }

    protected void OnDestroy()
    {
        GameSession.OnScreenFlash.RemoveListener(OnScreenFlash);
    }

    private void OnScreenFlash()
    {
        ShowOverlay();
    }
}
