/*
 * Slides UI overlays off and on by channel. Each OverlayHidable registers itself in a static map
 * as its channel's overlay, and the last one to wake holds the channel. Hiders register in a
 * per-channel set. Adding a hider hides the overlay, and removing one shows it again only if no
 * remaining hider is active and enabled. Update moves slideOnProgress between 0 and 1, places the
 * overlay with SmoothStep between slideOffDistance and 0, and deactivates it once it is fully off.
 */
using System.Collections.Generic;
using pelvotro.pangolin.config;
using pelvotro.pangolin.util;
using UnityEngine;

namespace pelvotro.pangolin.ui
{
	public class OverlayHidable : MonoBehaviour
	{
		/// <summary>
		/// Add a value here, and then add an instance of OverlayHider to the thing you want controlling this overlay.
		/// The channel name is otherwise decoupled from anything else - it's just a key.
		/// </summary>
		public enum OverlayChannel
		{
			Radio,
			Resources,
		}
		
		private const string LogCh = "OverlayHider";

		/// <summary>
		/// These maps are static, so registrations outlive any single overlay; OnDestroy removes a
		/// channel entry only if it still points to this instance.
		/// </summary>
		private static readonly Dictionary<OverlayChannel, OverlayHidable> hidablesByChannel = new Dictionary<OverlayChannel, OverlayHidable>();

		private static readonly Dictionary<OverlayChannel, HashSet<OverlayHider>> hidersByChannel = new Dictionary<OverlayChannel, HashSet<OverlayHider>>();

		[SerializeField] private OverlayChannel channel;
		[SerializeField] private float slideOffDistance = 512;
		[SerializeField] private float slideOffDuration = 0.25f;

		private float slideOnProgress = 0;
		private RectTransform rectTransform;
		private bool wantShowing = true;

		private void Awake()
		{
			hidablesByChannel[channel] = this;
			rectTransform = (RectTransform)transform;
		}

		private void Start()
		{
			// Hiders that registered before this overlay existed had nothing to hide, so Start
			// applies them by placing the overlay off-screen and inactive.
			bool hasActiveHiders = HasActiveHider();
			if (hasActiveHiders)
			{
				wantShowing = false;
				SetY(slideOffDistance);
				gameObject.SetActive(false);
			}
		}

		private bool HasActiveHider()
		{
			bool hasActiveHiders = false;
			if (hidersByChannel.TryGetValue(channel, out HashSet<OverlayHider> hiders))
			{
				hasActiveHiders = HasActiveHider(hiders);
			}

			return hasActiveHiders;
		}

		private static bool HasActiveHider(HashSet<OverlayHider> hiders)
		{
			foreach (OverlayHider hider in hiders)
			{
				if (hider && hider.isActiveAndEnabled)
				{
					return true;
				}
			}

			return false;
		}

		private void OnDestroy()
		{
			if (hidablesByChannel.TryGetValue(channel, out OverlayHidable value) && value == this)
			{
				hidablesByChannel.Remove(channel);
			}
		}

		public static void RegisterHider(OverlayChannel overlayChannel, OverlayHider overlayHider)
		{
			bool added = hidersByChannel.Ensure(overlayChannel).Add(overlayHider);
			// A duplicate registration adds nothing to the set, so the overlay state is left
			// unchanged.
			if (added && hidablesByChannel.TryGetValue(overlayChannel, out OverlayHidable value) && value)
			{
				value.SetWantShowing(false);
			}
		}

		public static void UnregisterHider(OverlayChannel overlayChannel, OverlayHider overlayHider)
		{
			HashSet<OverlayHider> hiders = hidersByChannel.Ensure(overlayChannel);
			bool removed = hiders.Remove(overlayHider);
			if (removed && hidablesByChannel.TryGetValue(overlayChannel, out OverlayHidable value) && value)
			{
				// The overlay is shown again only when none of the remaining hiders is active and
				// enabled.
				bool hasActiveHiders = !HasActiveHider(hiders);
				value.SetWantShowing(hasActiveHiders);
			}
		}

		private void SetWantShowing(bool wantToShow)
		{
			wantShowing = wantToShow;
			if (wantToShow && !gameObject.activeSelf)
			{
				// Update does not run on an inactive object, so the overlay is reactivated here
				// and placed at the off position so the slide-in can start.
				gameObject.SetActive(true);
				SetY(slideOffDistance);
			}
		}

		private void Update()
		{
			if (wantShowing)
			{
				if (slideOnProgress < 1)
				{
					if (slideOnProgress <= 0)
					{
						gameObject.SetActive(true);
					}

					// Progress moves by deltaTime divided by slideOffDuration: at the default 0.25
					// seconds and 60 frames per second, that is about 0.067 per frame, or roughly
					// 15 frames. At progress 0.5 the y offset is 256 of the default 512.
					slideOnProgress += Time.deltaTime / slideOffDuration;
					if (slideOnProgress >= 1)
					{
						slideOnProgress = 1;
						SetY(0);
					}
					else
					{
						SetY(Mathf.SmoothStep(slideOffDistance, 0, slideOnProgress));
					}
				}
			}
			else if (slideOnProgress > 0)
			{
				slideOnProgress -= Time.deltaTime / slideOffDuration;
				if (slideOnProgress <= 0)
				{
					slideOnProgress = 0;
					SetY(slideOffDistance);
					gameObject.SetActive(false);
				}
				else
				{
					SetY(Mathf.SmoothStep(slideOffDistance, 0, slideOnProgress));
				}
			}
		}

		private void SetY(float y)
		{
			Vector2 position = rectTransform.anchoredPosition;
			position.y = y;
			rectTransform.anchoredPosition = position;
		}
	}
}
