/*
 * Hides the overlay channels in channelsToHide while this component is enabled. OnEnable registers
 * it with OverlayHidable for each channel, and OnDisable unregisters it. SetHideChannel edits the
 * list at runtime and registers or unregisters straight away only when the component is active and
 * enabled, leaving other cases to OnEnable and OnDisable.
 */
using System.Collections.Generic;
using UnityEngine;

namespace pelvotro.pangolin.UI
{
    public class OverlayHider : MonoBehaviour
    {
        [SerializeField]
        private List<OverlayHidable.OverlayChannel> channelsToHide;

        private void OnValidate()
        {
        }

        private void OnEnable()
        {
            if (channelsToHide == null)
            {
                return;
            }

            foreach (var channel in channelsToHide)
            {
                OverlayHidable.RegisterHider(channel, this);
            }
        }

        private void OnDisable()
        {
            if (channelsToHide == null)
            {
                return;
            }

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

            // Channels already listed return early, so each channel is added here only once.
            for (var i = 0; i < channelsToHide.Count; i++)
            {
                var hidableChannel = channelsToHide[i];
                if (hidableChannel == channel)
                {
                    // Already added
                    return;
                }
            }

            channelsToHide.Add(channel);

            // When inactive, OnEnable registers the new channel later.
            if (isActiveAndEnabled)
            {
                OverlayHidable.RegisterHider(channel, this);
            }
        }

        private void RemoveHideChannel(OverlayHidable.OverlayChannel channel)
        {
            if (channelsToHide == null)
            {
                return;
            }

            for (var i = 0; i < channelsToHide.Count; i++)
            {
                var hidableChannel = channelsToHide[i];
                if (hidableChannel == channel)
                {
                    // The i-- re-examines the element shifted into this slot, so duplicate
                    // inspector entries are all removed. Repeated UnregisterHider calls for the
                    // same channel find nothing left to remove.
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
