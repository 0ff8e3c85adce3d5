/*
 * Shared base for stereo inputs. It holds the SAStereo given by Setup, an active flag set by
 * Activate and cleared by PrepareToDeactivate, and a single slot for a pending display event.
 * Subclasses fill the slot with UpdateUIDisplays, and Tick forwards it to the stereo and then
 * empties it. A later event overwrites one not yet sent, so only the newest is shown.
 */
using System;
using System.Collections;

namespace SAStereoNS
{
    public abstract class SAStereoInputBase : iSAStereoInput
    {
        protected SAStereo stereo;
        protected bool isActive = false;
        
        /// <summary>
        /// Unlike displayEventToShow, this is not cleared after forwarding, so it keeps the most
        /// recent event.
        /// </summary>
        protected SAStereoDisplayUpdateEventBase lastDisplayUpdateEvent;
        protected SAStereoDisplayUpdateEventBase displayEventToShow;
        
        public event Action<bool> OnPlaybackStateChanged;
        public virtual IEnumerator Setup(SAStereo stereo)
        {
            this.stereo = stereo;
            // Yields once, so Setup can be driven as a coroutine.
            yield return null;
        }
        
        public virtual void UpdateUIDisplays(SAStereoDisplayUpdateEventBase displayUpdateEvent)
        {
            lastDisplayUpdateEvent = displayUpdateEvent;
            displayEventToShow = displayUpdateEvent;
        }

        protected void TriggerPlaybackStateChanged(bool isPlaying)
        {
            OnPlaybackStateChanged?.Invoke(isPlaying);
        }

        public virtual bool IsAvailable() { return true; }
        public virtual string InputNameId() { return null; }
        
        public virtual void Prepare() { }
        
        public virtual void Activate()
        {
            isActive = true;
        }

        /// <summary>
        /// Clears the flag ahead of Deactivate, so Tick stops forwarding queued events from then
        /// on.
        /// </summary>
        public virtual void PrepareToDeactivate()
        {
            isActive = false;
        }
        
        public virtual void Deactivate() { }
        
        public virtual void PlayPauseButtonPressed() { }
        public virtual void SkipBackButtonPressed() { }
        public virtual void SkipNextButtonPressed() { }
        public virtual void Tick(float deltaTime)
        {
            // Events queued while the input is inactive or before Setup remain pending until both
            // conditions hold.
            if (isActive && stereo != null && displayEventToShow != null)
            {
                stereo.UpdateUIDisplays(displayEventToShow);
                displayEventToShow = null;
            }
        }

        public virtual void DisplayButtonPressed() {}

        public virtual void ApplicationPaused() { }
        public virtual void ApplicationResumed() { }

        public abstract bool IsPlaying();
        public virtual bool RemoveAfterChange()
        {
            return false;
        }

        public virtual bool SupportsControls() { return true; }
    }
}
