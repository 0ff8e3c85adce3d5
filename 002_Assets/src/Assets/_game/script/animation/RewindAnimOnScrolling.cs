/*
 * Hides a UI animation while its scroll view is being dragged or is still moving, and shows it
 * again once scrolling settles. The drag callbacks set a flag, and Update combines that flag with
 * the scroll velocity. It plays the sequence backwards to hide and forwards to show, and only when
 * the wanted state changes.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace pelvotro.pangolin.ui.holiday
{
	public class RewindAnimOnScrolling : MonoBehaviour, IBeginDragHandler,
		IInitializePotentialDragHandler, IEndDragHandler
	{
		[SerializeField] private UIAnimSequence sequence;
		[SerializeField] private ScrollRect scrollRect;
		[SerializeField] private float velocityThreshold = 0.1f;

		private bool dragging;

		private bool shown = true;

		public void OnInitializePotentialDrag(PointerEventData eventData)
		{
			if (sequence)
			{
				dragging = false;
			}
		}

		public void OnBeginDrag(PointerEventData eventData)
		{
			if (sequence)
			{
				dragging = true;
			}
		}

		public void OnEndDrag(PointerEventData eventData)
		{
			if (sequence)
			{
				dragging = false;
			}
		}

		private void Update()
		{
			if (scrollRect && sequence)
			{
				// Comparing squared values avoids a square root: with the default threshold of
				// 0.1, the scroll must slow below a sqrMagnitude of 0.01.
				bool show = !dragging && scrollRect.velocity.sqrMagnitude < velocityThreshold * velocityThreshold;

				if (show != this.shown)
				{
					if (show)
					{
						sequence.Sequence.PlayForward();
					}
					else
					{
						sequence.Sequence.PlayBackwards();
					}
					this.shown = show;
				}
			}
		}
	}
}
