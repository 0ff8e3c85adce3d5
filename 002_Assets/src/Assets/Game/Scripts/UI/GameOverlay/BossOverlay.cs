/*
 * Shows the generic boss overlay whenever the session reports a boss spawn, except for league
 * promotion bosses.
 */
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

public class BossOverlay : OverlayWidget
{
    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);

        GameSession.OnBossSpawned.AddListener(OnBossSpawned);
    }

    protected void OnDestroy()
    {
        GameSession.OnBossSpawned.RemoveListener(OnBossSpawned);
    }

    private void OnBossSpawned(VehicleModel boss)
    {
        // Promotion bosses go to LeagueBossOverlay, so only one of the two boss overlays reacts.
        if (GameSession.IsLeaguePromotionBoss)
        {
            return;
        }

        ShowOverlay();
    }
}
