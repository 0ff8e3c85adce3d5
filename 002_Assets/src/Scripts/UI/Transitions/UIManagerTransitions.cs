using pelvotro.unityui;

/// <summary>
/// States of the UI's screen transitions as the HUD waits on them: Active is when the transition has
/// faded out and the screen under it is in play.
/// </summary>
public static class UIManagerTransitions
{
    public static class TransitionState
    {
        public const SAUITranstionState Active = SAUITranstionState.FadedOut;
    }
}
