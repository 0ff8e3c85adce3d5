using System.Collections;
using DG.Tweening;
using UnityEngine;
using View;

namespace pelvotro.pangolin.ui
{
	public class CardStackAnimator : MonoBehaviour
	{
		[SerializeField]
		private Vector3 fromLocation;
		[SerializeField]
		private UIAnimSequence cardToClone;
		private UIAnimSequence[] otherCards;
		[SerializeField]
		private UIAnimSequence endSequence;

		[SerializeField]
		private float totalDuration = 3f;
		[SerializeField]
		private float animDuration = 1f;
		[SerializeField]
		private float minStartRotation = 700;
		[SerializeField]
		private float maxStartRotation = 740;

		[SerializeField]
		private float minEndRotation = -2;
		[SerializeField]
		private float maxEndRotation = 2;

		[SerializeField]
		private int maxToFly = 20;
		[SerializeField]
		private int maxClones = 10;

		[SerializeField]
		private float pileRandomOffset = 10;

		[SerializeField]
		private string cardCollateSound = "card_collate";
		
		[SerializeField]
		private string cardEndSound = "card_flyoff";

		/// <summary>
		/// Moves this object back by fromLocation, then flies up to maxToFly cards using at most
		/// maxClones clones. With 20 to fly and 10 clones, each clone flies twice.
		/// </summary>
		public IEnumerator RunAnimator (int numToFly)
		{
			transform.localPosition -= fromLocation;

			int numClones = Mathf.Min(maxClones, numToFly);
			numToFly = Mathf.Min(maxToFly, numToFly);
			otherCards = new UIAnimSequence[numClones];
			// Generate our clones which will do a bit of butterfly magic.
			for (int c = 0; c < numClones; c++) {
				UIAnimSequence card = Instantiate(cardToClone.gameObject, cardToClone.transform.parent).GetComponent<UIAnimSequence>();
				card.name = cardToClone.name + " Clone " + c;
				// Temp hack to remove spines
				IStackAnimatedCard stackAnimatedCard = card.GetComponent<IStackAnimatedCard>();
				if (stackAnimatedCard != null) {
					stackAnimatedCard.SetAsClone();
				}
				card.gameObject.SetActive(false);
				otherCards[c] = card;
			}
			cardToClone.gameObject.SetActive(false);

			// The 0 guard avoids dividing by zero. With 3s total and 1s per card, 20 cards give
			// 2/20 = 0.1s, and 5 cards give 0.4s, clamped to 0.3s.
			float startInterval = numToFly > 0 ? Mathf.Clamp((totalDuration - animDuration) / numToFly, .1f, .3f) : 0;
			// A hack to get a 'start' position local to the animator parent's parent.
			Vector3 fromLocalPosition = cardToClone.transform.localPosition + fromLocation;
			Vector3 toLocalPosition = cardToClone.transform.localPosition;

			// cardToClone flies first, with no delay, and lands at exactly 0 degrees.
			Coroutine lastCoroutine = StartCoroutine(FlyCard(0, animDuration, cardToClone, fromLocalPosition, toLocalPosition,
				Random.Range(minStartRotation, maxStartRotation), 0));
			for (int i = 0; i < numToFly; i++) {
				Vector3 offset = new Vector3( Random.Range(-pileRandomOffset, pileRandomOffset), Random.Range(-pileRandomOffset, pileRandomOffset), 0);
				// Clones are reused round-robin. A reused clone's later FlyCard snaps it back to
				// the start position.
				lastCoroutine = StartCoroutine(FlyCard(startInterval * (i + 1), animDuration, otherCards[i % numClones], fromLocalPosition, toLocalPosition + offset,
					Random.Range(minStartRotation, maxStartRotation), Random.Range(minEndRotation, maxEndRotation)));
			}
			// Every flight lasts animDuration and the last one started has the largest delay, so
			// waiting on it waits for them all.
			yield return lastCoroutine;

			// temp hack to trigger animation completion on cards
			// this will not be required once IStackAnimatedCard implements FlyCard behaviour itself.
			IStackAnimatedCard animatedCard = GetComponent<IStackAnimatedCard>();
			if (animatedCard != null) {
				animatedCard.AnimationComplete();
			}

			App.Instance.Sound.Play(cardCollateSound);

			// prototype: Do the 'confirm' animation and track its duration.
			if (endSequence) {
				var seq = endSequence.OnTriggerSequence();
				float duration = seq.Duration(true);
				// Straightening takes at most 0.4s, or the whole end sequence if that is shorter.
				var straightenDuration = Mathf.Min(.4f, duration);

				// Special case: Straighten the cards so that hitting 'unity' is predictable.
				for (int i = 0; i < numClones; i++) {
					StartCoroutine(StraightenCard(straightenDuration, otherCards[i].gameObject, toLocalPosition));
				}
				StartCoroutine(StraightenCard(straightenDuration, cardToClone.gameObject, toLocalPosition));
				while (endSequence.IsPlaying()) {
					yield return null;
				}
			}


			// Cleanup step
			foreach (UIAnimSequence otherCard in otherCards) {
				Destroy(otherCard.gameObject);
			}
		}

		/// <summary>
		/// The pose is set before the delay, so the card appears already in place at the start
		/// position. First sibling draws it behind the cards that are already stacked.
		/// </summary>
		private IEnumerator FlyCard (float delay, float duration, UIAnimSequence card, Vector3 startPosition, Vector3 endPosition,
			float startRotation, float endRotation)
		{
			// Phew! This is insanely complex to deal with what is effectively an overlay so we can instantiate clones without
			// effecting the rest of the stack.
			// [LayoutGroups are real jerks.]
			// We can test animations and trigger the next action etc without causing sibling index changes, leading to card-ups-manship.

			Transform cardTransform = card.transform;
			cardTransform.localPosition = startPosition;
			cardTransform.localRotation = Quaternion.Euler(0, 0, startRotation);
			yield return new WaitForSeconds(delay);
			card.gameObject.SetActive(true);
			cardTransform.SetAsFirstSibling();
			card.OnTriggerSequence();

			float time = 0;
			// Checking this stops the loop once the animator has been destroyed.
			while (this && time < duration) {
				float progress = Easing.OutQuad(time, duration);
				cardTransform.localPosition = Vector3.Lerp(startPosition, endPosition, progress);
				cardTransform.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(startRotation, endRotation, progress));
				yield return null;
				time += Time.deltaTime;
			}

			// Ensure that we reach the end / reset the card (may have changed scene)
			if (this && cardTransform) {
				cardTransform.localPosition = endPosition;
				cardTransform.localRotation = Quaternion.Euler(0, 0, endRotation);
			}
		}

		private IEnumerator StraightenCard (float duration, GameObject card, Vector3 endPosition)
		{
			Transform cardTransform = card.transform;
			float startRotation = cardTransform.localRotation.eulerAngles.z % 360f;
			// Maps the angle into -180..180 so the card turns the short way. 350 becomes (530 %
			// 360) - 180 = -10, so it turns 10 degrees instead of 350.
			startRotation = (startRotation + 180) % 360f - 180f; // Shortest to nearest 360'
			int endRotation = 0;
			Vector3 startPosition = cardTransform.localPosition;

			float time = 0;
			while (this && time < duration) {
				float progressEased = Easing.OutQuad(time, duration);
				float rotation = Mathf.Lerp(startRotation, endRotation, progressEased);
				Debug.Log(Time.time.ToString("F3") + " FlyCard " + card.name + " progress=" + progressEased.ToString("P0") + " rotation=" + rotation.ToString("F1") +
					" start=" + startRotation.ToString("F1") +  " to " + endRotation.ToString("F1"), card);
				cardTransform.localPosition = Vector3.Lerp(startPosition, endPosition, progressEased);
				cardTransform.localRotation = Quaternion.Euler(0, 0, rotation);
				yield return null;
				time += Time.deltaTime;
			}

			if (this && cardTransform) {
				cardTransform.localPosition = endPosition;
				cardTransform.localRotation = Quaternion.Euler(0, 0, endRotation);
			}
		}
	}
}
