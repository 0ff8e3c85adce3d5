using System.Collections;
using UnityEngine;

/// <summary>
/// Sequence steps that play an object's UI anim sequences.
/// </summary>
public static class AnimSequenceSteps
{
    // Queues a step that plays the object's anim sequences tagged sequenceTag, then waits delay seconds
    // before the next step starts.
    public static void QueueAnimSequence(this SequenceRunner runner, GameObject target, string sequenceTag, float delay = 0f)
    {
        runner.QueueAppend(PlayAnimSequence, target, sequenceTag, delay);
    }

    private static IEnumerator PlayAnimSequence(GameObject target, string sequenceTag, float delay)
    {
        if (target)
        {
            UIAnimSequence.PlaySequence(target, sequenceTag);
        }

        if (delay > 0f)
        {
            yield return new WaitForSeconds(delay);
        }
    }
}
