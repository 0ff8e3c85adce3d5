/*
 * Lock token handed out by SAUITransition.Retain. While tokens are held the transition does not
 * start fading out. Each token carries one optional callback for the end of the fade-in and one
 * for the end of the fade-out, which the transition invokes on every held token. Its status
 * properties and waits read the parent transition.
 */
using System;
using System.Collections;
using UnityEngine;

namespace pelvotro.unityui
{
    public class SAUITransitionLock : SALocker.LockToken
    {
        public SAUITransition Parent;

        private Action fadedIn;
        private Action fadedOut;

        public void OnFadedIn()
        {
            if (fadedIn != null)
                fadedIn();
        }

        public void OnFadedOut()
        {
            if (fadedOut != null)
                fadedOut();
        }

        /// <summary>
        /// Replaces any earlier callback and returns the token, so calls can be chained after
        /// Retain.
        /// </summary>
        public SAUITransitionLock SetOnFadedIn(Action action)
        {
            fadedIn = action;
            return this;
        }

        public SAUITransitionLock SetOnFadedOut(Action action)
        {
            fadedOut = action;
            return this;
        }

        public SAUITransitionLock FastForward()
        {
            if (Parent != null)
                Parent.FastForward();

            return this;
        }

        /// <summary>
        /// Requires Parent to be set.
        /// </summary>
        public Coroutine WaitForFadeIn()
        {
            return Parent.WaitForFadeIn();
        }

        public Coroutine WaitForFadeOut()
        {
            return Parent.WaitForFadeOut();
        }

        private IEnumerator WaitForFadeOutTask()
        {
            yield return null;

            while (FadedOut == false)
            {
                yield return null;
            }
        }

        public bool Transitioning
        {
            get { return Parent != null && Parent.Transitioning; }
        }

        public bool FadingIn
        {
            get { return Parent != null && Parent.FadingIn; }
        }

        /// <summary>
        /// With no Parent, FadedIn and FadedOut report true and the other states false.
        /// </summary>
        public bool FadedIn
        {
            get { return Parent == null || Parent.FadedIn; }
        }

        public bool FadingOut
        {
            get { return Parent != null && Parent.FadingOut; }
        }

        public bool FadedOut
        {
            get { return Parent == null || Parent.FadedOut; }
        }
    }
}
