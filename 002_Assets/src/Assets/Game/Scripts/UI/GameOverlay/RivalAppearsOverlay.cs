/*
 * Shows the rival-appears overlay when the AI spawn strategy reports a rival, loading that rival's
 * portrait into ProfilePic first. Child texts are glyph-precached once during Init.
 */
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

public class RivalAppearsOverlay : OverlayWidget
{
    public Image ProfilePic;

    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);

        GameSession.AIVehicleSpawnStrategy.OnRivalSpawned.AddListener(OnRivalSpawned);
        FindAndPrepareTexts();
    }

    protected void OnDestroy()
    {
        GameSession.AIVehicleSpawnStrategy.OnRivalSpawned.RemoveListener(OnRivalSpawned);
    }

    private void OnRivalSpawned(int lane, LeagueRoomEntryModel model)
    {
        ResourceCache.LoadSpriteIntoImage(model.PortraitSprite, ProfilePic);
        ShowOverlay();
    }
}
