/*
 * When a transformation is destroyed, fires the session's screen flash and then shows the overlay
 * with the soft currency earned during that transformation.
 */
using pelvotro.pangolin.config;
using UnityEngine;
using UnityEngine.UI;

public class TransformationEndOverlay : OverlayWidget
{
    public Text CashAmount;

    public override void Init(GameSessionModel gameSession)
    {
        base.Init(gameSession);

        GameSession.OnTransformationDestroyed.AddListener(OnTransformationDestroyed);
    }

    protected void OnDestroy()
    {
        GameSession.OnTransformationDestroyed.RemoveListener(OnTransformationDestroyed);
    }

    private void OnTransformationDestroyed(VehicleModel transformationModel)
    {
        GameSession.OnScreenFlash.Fire();
        ShowOverlay();
    }

    public override void ShowOverlay()
    {
        base.ShowOverlay();
        // The format "+{0:0}" prints the amount with no decimal places, e.g. an earned 250 shows
        // as "+250".
        CashAmount.text = string.Format("+{0:0}", GameSession.Player.Stats.Get(StatType.SoftCurrency1Earned, StatScopeType.Transformation));
    }
}
