/*
 * Base for a screen transition whose lifetime is driven by lock tokens. It starts fading in on
 * Start, and callers take SAUITransitionLock tokens through Retain. Once no tokens are held for
 * longer than DelayBeforeRelease, it starts fading out. Subclasses implement DoFadeIn and
 * DoFadeOut and must call OnFadedIn and OnFadedOut when each fade ends. These notify every held
 * token and, after fading out, release any root interaction lock and destroy the object.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace pelvotro.unityui
{
    public abstract class SAUITransition : SAUISceneLoadPersisted
    {
        public SAUITranstionState State { get; protected set; }

        protected SALocker<SAUITransitionLock> locker = new SALocker<SAUITransitionLock>();
        /// <summary>
        /// Seconds the locker must stay unlocked before fading out starts.
        /// </summary>
        public float DelayBeforeRelease = 0.05f;

        public bool FadingIn
        {
            get { return State == SAUITranstionState.FadingIn; }
        }

        public bool FadedIn
        {
            get { return State == SAUITranstionState.FadedIn; }
        }

        public bool FadingOut
        {
            get { return State == SAUITranstionState.FadingOut; }
        }

        public bool FadedOut
        {
            get { return State == SAUITranstionState.FadedOut; }
        }

        /// <summary>
        /// True in every state except FadingOut and FadedOut, including FadedIn.
        /// </summary>
        public bool Transitioning
        {
            get { return State != SAUITranstionState.FadingOut && State != SAUITranstionState.FadedOut; }
        }

        [SerializeField]
        protected Text TextLbl;

        [SerializeField]
        protected Slider ProgressSlider;
        protected float _progress;

        protected virtual void Start()
        {
            //default to starting in HIDE mode, whereas the holding object may want immediate display start
            FadeIn();
        }

        /// <summary>
        /// Each token points back to this transition, so it can report state and forward
        /// FastForward.
        /// </summary>
        public SAUITransitionLock Retain()
        {
            var token = locker.Retain();
            token.Parent = this;
            return token;
        }

        public void ReleaseAll()
        {
            locker.ReleaseAll();
        }

        /// <summary>
        /// Counts scaled time while unlocked, and any held token resets the counter to 0. Fade-out
        /// can begin while still fading in, since only FadingOut and FadedOut are excluded.
        /// Example: at 0.02 s per frame the counter reads 0, 0.02, 0.04, 0.06, so FadeOut runs on
        /// the fourth unlocked LateUpdate.
        /// </summary>
        protected virtual void LateUpdate()
        {
            if (locker.Unlocked && State != SAUITranstionState.FadingOut && State != SAUITranstionState.FadedOut)
            {
                if (delayedBeforeRelease > DelayBeforeRelease)
                    FadeOut();
                else
                    delayedBeforeRelease += Time.deltaTime;
            }
            else
                delayedBeforeRelease = 0;
        }

        protected abstract void DoFadeIn(bool instantly);

        protected abstract void DoFadeOut(bool instantly);

        /// <summary>
        /// State is set before DoFadeIn, so the subclass already sees FadingIn.
        /// </summary>
        protected void FadeIn(bool instantly = false)
        {
            State = SAUITranstionState.FadingIn;
            DoFadeIn(instantly);
        }

        protected void FadeOut(bool instantly = false)
        {
            State = SAUITranstionState.FadingOut;
            DoFadeOut(instantly);
        }

        public virtual void FastForward() { }

        /// <summary>
        /// The !this check uses Unity's destroyed-object test, and repeated calls after reaching
        /// FadedIn do nothing.
        /// </summary>
        public virtual void OnFadedIn()
        {
            if (!this || State == SAUITranstionState.FadedIn)
                return;

            State = SAUITranstionState.FadedIn;
            locker.ForEachLockToken(token => token.OnFadedIn());
        }

        /// <summary>
        /// Tokens are notified before the object is destroyed, so a transition fades out only once
        /// and is not reused.
        /// </summary>
        public virtual void OnFadedOut()
        {
            if (!this || State == SAUITranstionState.FadedOut)
                return;

            State = SAUITranstionState.FadedOut;
            locker.ForEachLockToken(token => token.OnFadedOut());

            UnlockInteraction();
            Destroy(gameObject);
        }

        public virtual void SetText(string text, int index)
        {
            if (TextLbl)
            {
                TextLbl.text = text;
            }
        }

        public virtual float Progress
        {
            get { return _progress; }
            set
            {
                _progress = value;
                UpdateVisualProgress();
            }
        }

        /// <summary>
        /// A negative progress hides the slider; for example, -1 hides it and 0.5 shows it at half.
        /// </summary>
        protected virtual void UpdateVisualProgress()
        {
            if (ProgressSlider)
            {
                if (_progress < 0)
                {
                    ProgressSlider.gameObject.SetActive(false);
                    ProgressSlider.value = _progress;
                }
                else
                {
                    ProgressSlider.gameObject.SetActive(true);
                    ProgressSlider.value = _progress;
                }
            }
        }

        public Coroutine WaitForFadeIn()
        {
            return StartCoroutine(WaitForFadeInTask());
        }

        /// <summary>
        /// Ends on the first frame the state is not FadingIn, or at once if it was not fading in.
        /// </summary>
        private IEnumerator WaitForFadeInTask()
        {
            while (FadingIn)
            {
                yield return null;
            }
        }

        public Coroutine WaitForFadeOut()
        {
            return StartCoroutine(WaitForFadeOutTask());
        }

        /// <summary>
        /// Waits one frame before the first check, then until FadedOut.
        /// </summary>
        private IEnumerator WaitForFadeOutTask()
        {
            yield return null;

            while (FadedOut == false)
            {
                yield return null;
            }
        }

        private SALocker.LockToken interactionLock;
        protected float delayedBeforeRelease;

        /// <summary>
        /// Takes at most one root interaction lock, which is released on fade-out or destruction.
        /// </summary>
        public void LockInteraction(SARootUI rootUi)
        {
            if (interactionLock == null)
                interactionLock = rootUi.LockInteraction();
        }

        /// <summary>
        /// Releases the root lock even when the object is destroyed before fading out.
        /// </summary>
        protected virtual void OnDestroy()
        {
            UnlockInteraction();
        }

        protected void UnlockInteraction()
        {
            if (interactionLock != null)
            {
                interactionLock.Release();
                interactionLock = null;
            }
        }
    }
}
