using UnityEngine;

/// <summary>
/// The HUD of a race's start: plays its intro, then puts the race into play.
/// </summary>
public class StartingHUD : BaseHUD
{
    public UIAnimSequence Sequence;

    public override bool IsRequiredState(GameSessionModel.GameState state)
    {
        return state == GameSessionModel.GameState.Starting;
    }

    public override void OnActivated()
    {
        if (Sequence != null)
        {
            Sequence.OnTriggerSequence();
        }
    }

    protected override void Update()
    {
        base.Update();

        if (GameSession != null && GameSession.State == GameSessionModel.GameState.Starting && (Sequence == null || !Sequence.IsPlaying()))
        {
            GameSession.SetState(GameSessionModel.GameState.Playing);
        }
    }
}
