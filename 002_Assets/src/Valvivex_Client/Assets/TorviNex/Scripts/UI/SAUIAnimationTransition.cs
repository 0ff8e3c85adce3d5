/*
 * Transition whose fade hooks do nothing, so something else must call OnFadedIn and OnFadedOut.
 */
using UnityEngine;

namespace pelvotro.unityui
{
    public abstract class SAUIAnimationTransition : SAUITransition
    {
        protected override void DoFadeIn(bool instantly) { }

        protected override void DoFadeOut(bool instantly) { }
    }
}
