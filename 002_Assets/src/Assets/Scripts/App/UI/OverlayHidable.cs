/*
 * Hides UI elements per channel by counting hiders. Each OverlayHidable registers itself as its
 * channel's element, and OverlayHider components register and unregister against channels through
 * the static methods. The first hider on a channel hides the element, and removing the last one
 * shows it again. Hiding and showing play the assigned animation, or toggle the GameObject when
 * none is assigned. Both registries are static and shared by every instance.
 */
using System.Collections.Generic;
using UnityEngine;

namespace pelvotro.pangolin.ui
{
    public class OverlayHidable : MonoBehaviour
    {
        public enum OverlayChannel
        {
            Radio,
            Resources
        }

        private const string LogCh = "OverlayHider";

        /// <summary>
        /// One hidable per channel; a later Awake on the same channel replaces the earlier entry.
        /// </summary>
        private static readonly Dictionary<OverlayChannel, OverlayHidable> hidablesByChannel = new Dictionary<OverlayChannel, OverlayHidable>();
        /// <summary>
        /// Hiders currently hiding each channel, kept in a set so the same hider counts only once.
        /// </summary>
        private static readonly Dictionary<OverlayChannel, HashSet<OverlayHider>> hidersByChannel = new Dictionary<OverlayChannel, HashSet<OverlayHider>>();

        [SerializeField]
        private UIAnimSequence hideAnim;
        [SerializeField]
        private UIAnimSequence showAnim;
        [SerializeField]
        private OverlayChannel channel;

        /// <summary>
        /// Starts true, so the first hide request counts as a change of state.
        /// </summary>
        private bool isShowing = true;

        private void Awake()
        {
            hidablesByChannel[channel] = this;
        }

        private void OnDestroy()
        {
            // Removes the entry only if it still points here, so destroying a replaced hidable
            // leaves the newer one registered.
            if (hidablesByChannel.TryGetValue(channel, out OverlayHidable hidable) && hidable == this)
            {
                hidablesByChannel.Remove(channel);
            }
        }

        public static void RegisterHider(OverlayChannel overlayChannel, OverlayHider overlayHider)
        {
            // Add returns false for a hider already in the set, so repeated registration does
            // nothing. Any newly added hider hides the element.
            if (hidersByChannel.Ensure(overlayChannel).Add(overlayHider))
            {
                if (hidablesByChannel.TryGetValue(overlayChannel, out OverlayHidable hidable))
                {
                    // Unity's bool check also rejects a destroyed hidable still held in the
                    // dictionary.
                    if (hidable)
                    {
                        hidable.UpdateStatus(false);
                        hidable.LogStatus();
                    }
                }
            }
        }

        public static void UnregisterHider(OverlayChannel overlayChannel, OverlayHider overlayHider)
        {
            var hidersForChannel = hidersByChannel.Ensure(overlayChannel);
            if (hidersForChannel.Remove(overlayHider))
            {
                if (hidablesByChannel.TryGetValue(overlayChannel, out OverlayHidable hidable))
                {
                    if (hidable)
                    {
                        // Shows the element only once the last hider leaves. E.g. with two hiders,
                        // removing one keeps it hidden.
                        hidable.UpdateStatus(hidersForChannel.Count == 0);
                        hidable.LogStatus();
                    }
                }
            }
        }

        private void UpdateStatus(bool show)
        {
            if (isShowing != show)
            {
                if (show)
                {
                    // A still-running opposite animation is skipped before the new one starts, so
                    // the two don't overlap.
                    if (hideAnim.IsPlaying())
                    {
                        hideAnim.Skip(true);
                    }

                    if (showAnim)
                    {
                        showAnim.OnTriggerSequence();
                    }
                    else
                    {
                        gameObject.SetActive(true);
                    }
                }
                else
                {
                    if (showAnim.IsPlaying())
                    {
                        showAnim.Skip(true);
                    }

                    if (hideAnim)
                    {
                        hideAnim.OnTriggerSequence();
                    }
                    else
                    {
                        gameObject.SetActive(false);
                    }
                }
                isShowing = show;
                LogStatus();
            }
        }

        /// <summary>
        /// Builds one log line listing the channel's hiders and the object's active and animation
        /// state.
        /// </summary>
        private void LogStatus()
        {
            var logger = Logger.Start();
            var hiders = hidersByChannel[channel];

            logger.Write(name);
            if (hiders.Count > 0)
            {
                logger.Write(" hidden by ");
                bool once = true;
                foreach (var hider in hiders)
                {
                    if (once)
                    {
                        once = false;
                    }
                    else
                    {
                        logger.Write(" & ");
                    }
                    logger.Write(hider.name);
                }
            }
            else
            {
                logger.Write(" shouldn't be hidden");
            }
            logger.Write(gameObject.activeSelf
                ? (gameObject.activeInHierarchy ? ", so is active" : ", so is activeSelf, but not activeInHierarchy")
                : ", so is not active");
            if (showAnim.IsPlaying())
            {
                logger.Write(" and showAnim is playing");
            }

            if (hideAnim.IsPlaying())
            {
                logger.Write(" and hideAnim is playing");
            }

            Logger.Info(logger, LogCh);
        }
    }
}
