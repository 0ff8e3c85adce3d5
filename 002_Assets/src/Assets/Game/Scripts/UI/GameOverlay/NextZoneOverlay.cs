/*
 * Shows the overlay when the world builder reports a zone change of the Difficulty notify type.
 * Other notify types on the same event are ignored.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextZoneOverlay : OverlayWidget
{
    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);

        GameSession.WorldBuilderStrategy.OnZoneChanged.AddListener(OnPortalActivated);
    }

    protected void OnDestroy()
    {
        GameSession.WorldBuilderStrategy.OnZoneChanged.RemoveListener(OnPortalActivated);
    }

    private void OnPortalActivated(pelvotro.pangolin.config.ZoneTemplate zone, WorldBuilderStrategy.ZoneNotifyTypes notify)
    {
        if (notify == WorldBuilderStrategy.ZoneNotifyTypes.Difficulty)
        {
            ShowOverlay();
        }
    }
}
