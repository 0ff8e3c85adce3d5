/*
 * Keeps a list of overlay channels and registers this component as a hider on each of them with
 * OverlayHidable while it is enabled, then unregisters it on disable. SetHideChannel can change
 * the channels at runtime and keeps the registry in step with the list while the component is
 * active.
 */
using System.Collections.Generic;
using UnityEngine;

namespace pelvotro.pangolin.ui
{
    public class OverlayHider : MonoBehaviour
    {

        [SerializeField] private List<OverlayHidable.OverlayChannel> channelsToHide;

        /// <summary>
        /// Appends without a duplicate check and without registering, so a channel added while
        /// enabled takes effect only at the next OnEnable.
        /// </summary>
        public void AddChannel(OverlayHidable.OverlayChannel channel)
        {
            if (channelsToHide == null)
            {
                channelsToHide = new List<OverlayHidable.OverlayChannel>();
            }
            channelsToHide.Add(channel);
        }

        private void OnValidate()
        {
            if (channelsToHide != null)
            {
            }
        }

        private void OnEnable()
        {
            if (channelsToHide == null) return;

            foreach (var channel in channelsToHide)
            {
                OverlayHidable.RegisterHider(channel, this);
            }
        }

        private void OnDisable()
        {
            if (channelsToHide == null) return;
            
            foreach (var channel in channelsToHide)
            {
                OverlayHidable.UnregisterHider(channel, this);
            }
        }
        
        public void SetHideChannel(OverlayHidable.OverlayChannel channel, bool hide)
        {
            if (hide)
            {
                AddHideChannel(channel);
            }
            else
            {
                RemoveHideChannel(channel);
            }
        }

        private void AddHideChannel(OverlayHidable.OverlayChannel channel)
        {
            if (channelsToHide == null)
            {
                channelsToHide = new List<OverlayHidable.OverlayChannel>();
            }
            //Don't add duplicates
            for (int i = 0; i < channelsToHide.Count; i++)
            {
                OverlayHidable.OverlayChannel existingChannel = channelsToHide[i];
                if (existingChannel == channel)
                {
                    return;
                }
            }
            channelsToHide.Add(channel);
            // Registering only when active and enabled keeps registrations matched with OnDisable,
            // which unregisters the whole list. A disabled component gets registered later by
            // OnEnable.
            if (isActiveAndEnabled)
            {
                OverlayHidable.RegisterHider(channel, this);
            }
        }

        private void RemoveHideChannel(OverlayHidable.OverlayChannel channel)
        {
            if (channelsToHide == null) return;

            for (int i = 0; i < channelsToHide.Count; i++)
            {
                OverlayHidable.OverlayChannel existingChannel = channelsToHide[i];
                if (existingChannel == channel)
                {
                    // Decrementing i after the removal makes the loop re-check the element that
                    // shifted into this index, so every copy of the channel is removed and
                    // unregistered.
                    channelsToHide.RemoveAt(i--);
                    if (isActiveAndEnabled)
                    {
                        OverlayHidable.UnregisterHider(channel, this);
                    }
                }
            }
        }
    }
}
