/*
 * Lets a coroutine wait until a DOTween Sequence stops playing. A null sequence ends the wait at
 * once.
 */
using UnityEngine;
using DG.Tweening;

public class UIAnimSequenceYieldInstruction : CustomYieldInstruction
{
    private Sequence sequence;
    
    public UIAnimSequenceYieldInstruction(Sequence sequence)
    {
        this.sequence = sequence;
    }

    public override bool keepWaiting
    {
        get { return this.sequence != null && this.sequence.IsPlaying(); }
    }
}
