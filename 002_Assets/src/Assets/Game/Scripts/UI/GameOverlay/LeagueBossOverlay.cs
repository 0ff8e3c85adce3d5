/*
 * Shows the league promotion boss introduction. When a spawned boss is flagged as a promotion
 * boss, it fills the portrait, name and catchphrase from the session's league room and then
 * activates the overlay. Other bosses are left to BossOverlay.
 */
using System.Runtime.CompilerServices;
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

public class LeagueBossOverlay : OverlayWidget
{
    public Image BossImage;
    public Text BossName;
    public Text Catchphrase;

    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);

        GameSession.OnBossSpawned.AddListener(OnBossSpawned);
    }

    protected void OnDestroy()
    {
        GameSession.OnBossSpawned.RemoveListener(OnBossSpawned);
    }

    private void OnBossSpawned(VehicleModel model)
    {
        if (!GameSession.IsLeaguePromotionBoss)
        {
            return;
        }

        // Widgets are filled before ShowOverlay so the overlay is activated with its content
        // already in place.
        ResourceCache.LoadSpriteIntoImage(GameSession.LeagueRoom.BossPortrait, BossImage);

        Lang.SetTran(BossName, GameSession.LeagueRoom.BossName);
        Lang.SetTran(Catchphrase, GameSession.LeagueRoom.Subtitle);

        ShowOverlay();
    }
}
