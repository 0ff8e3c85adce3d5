/*
 * Shows an overlay whenever the session's tier tracker reports a crossed tier threshold, first
 * setting up the optional rewards display for that tier. The listener added in Init is removed in
 * OnDestroy.
 */
using UnityEngine;
using pelvotro.pangolin.ui.holiday;
using pelvotro.pangolin.Logic;

public class TierThresholdCrossedOverlay : OverlayWidget
{

    [SerializeField] private HolidayTierRewards tierRewards;
    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);

        GameSession.TierTracker.CrossedTierThreshold.AddListener(OnTierThresholdCrossed);

        FindAndPrepareTexts();
    }

    protected void OnDestroy()
    {
        GameSession.TierTracker.CrossedTierThreshold.RemoveListener(OnTierThresholdCrossed);
    }

    private void OnTierThresholdCrossed(HolidayTierTracker.TierThreshold tierThreshold)
    {
        if (tierRewards)
        {
            tierRewards.Setup(GameSession.Settings.HolidayConfig, tierThreshold.tierIndex);
        }
        
        ShowOverlay();        
    }
}
