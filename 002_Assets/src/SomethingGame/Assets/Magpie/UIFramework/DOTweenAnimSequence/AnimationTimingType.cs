/// <summary>
/// When an anim sequence step starts relative to the step before it.
/// </summary>
public static class AnimationTimingType
{
    public const UIAnimSequenceStep.FlowTypes AfterPrevious = UIAnimSequenceStep.FlowTypes.StartAfterPrevious;
}
