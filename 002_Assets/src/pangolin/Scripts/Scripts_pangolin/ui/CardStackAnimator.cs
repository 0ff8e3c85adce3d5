/*
 * Plays a card-collecting animation in which one template card and a pool of hidden clones fly
 * from an offset position into a loosely scattered pile, spinning down to a small tilt.
 * RunAnimator is the coroutine to start. It launches one FlyCard coroutine per card with staggered
 * delays, waits for the last one, notifies any IStackAnimatedCard on this object and plays a
 * sound. If an end sequence is set, it runs StraightenCard on every card while that sequence
 * plays. It then destroys the clones and leaves the template card in place.
 */
using System;
using System.Collections;
using UnityEngine;
using DG.Tweening;

namespace pelvotro.pangolin.ui
{
	public class CardStackAnimator : MonoBehaviour
	{
		[SerializeField] Vector3 fromLocation;
		[SerializeField] UIAnimSequence cardToClone;
		/// <summary>
		/// Clone pool built by RunAnimator, sized min(maxClones, numToFly) and destroyed at the end
		/// of each run.
		/// </summary>
		UIAnimSequence[] otherCards;
		[SerializeField] UIAnimSequence endSequence;

		[SerializeField] float totalDuration = 3;
		[SerializeField] float animDuration = 1;
		[SerializeField] float minStartRotation = 700;
		[SerializeField] float maxStartRotation = 740;
		[SerializeField] float minEndRotation = -2;
		[SerializeField] float maxEndRotation = 2;
		[SerializeField] int maxToFly = 20;
		[SerializeField] int maxClones = 10;
		[SerializeField] float pileRandomOffset = 10;

		[SerializeField] string cardCollateSound = "card_collate";

		public System.Collections.IEnumerator RunAnimator(int numToFly)
		{
			transform.localPosition -= fromLocation;

			// Clones are capped separately from flights, and when more cards fly than clones
			// exist, the loop below reuses clones in turn through i % numClones. With numToFly 0
			// no clones are made and that loop does not run.
			var numClones = Mathf.Min(maxClones, numToFly);
			numToFly = Mathf.Min(maxToFly, numToFly);
			otherCards = new UIAnimSequence[numClones];
			for (int i = 0; i < numClones; i++)
			{
				var clone = Instantiate(cardToClone.gameObject, cardToClone.transform.parent).GetComponent<UIAnimSequence>();
				clone.name = cardToClone.name + " Clone " + i;
				var cloneCard = clone.GetComponent<IStackAnimatedCard>();
				if (cloneCard != null)
				{
					cloneCard.SetAsClone();
				}
				clone.gameObject.SetActive(false);
				otherCards[i] = clone;
			}
			cardToClone.gameObject.SetActive(false);

			// Spreads launches over totalDuration minus one flight, clamped to 0.1–0.3 s. With 3
			// and 1, 20 cards give 2/20 = 0.1, and 5 cards give 0.4, which is clamped to 0.3.
			var startInterval = numToFly > 0 ? Mathf.Clamp((totalDuration - animDuration) / numToFly, 0.1f, 0.3f) : 0;

			var fromLocalPosition = cardToClone.transform.localPosition + fromLocation;
			var toLocalPosition = cardToClone.transform.localPosition;
			// The template card lands first with no delay and a final rotation of 0.
			var lastCoroutine = StartCoroutine(FlyCard(0, animDuration, cardToClone, fromLocalPosition, toLocalPosition, UnityEngine.Random.Range(minStartRotation, maxStartRotation), 0));
			for (int i = 0; i < numToFly; i++)
			{
				var cardPosOffset = new Vector3(UnityEngine.Random.Range(-pileRandomOffset, pileRandomOffset), UnityEngine.Random.Range(-pileRandomOffset, pileRandomOffset), 0);
				lastCoroutine = StartCoroutine(FlyCard(startInterval * (i + 1), animDuration, otherCards[i % numClones], fromLocalPosition, toLocalPosition + cardPosOffset, UnityEngine.Random.Range(minStartRotation, maxStartRotation), UnityEngine.Random.Range(minEndRotation, maxEndRotation)));
			}

			// All flights share animDuration, so the one started last, with the largest delay,
			// finishes last.
			yield return lastCoroutine;

			var card = GetComponent<IStackAnimatedCard>();
			if (card != null)
			{
				card.AnimationComplete();
			}

			App.Instance.Sound.Play(cardCollateSound);

			if (endSequence)
			{
				Sequence seq = endSequence.OnTriggerSequence();
				float duration = seq.Duration();
				float straightenDuration = Mathf.Min(.4f, duration);
				for (int i = 0; i < numClones; i++)
					StartCoroutine(StraightenCard(straightenDuration, otherCards[i].gameObject, toLocalPosition));
				StartCoroutine(StraightenCard(straightenDuration, cardToClone.gameObject, toLocalPosition));

				while (endSequence.IsPlaying())
					yield return null;
			}

			foreach (var other in otherCards)
				Destroy(other.gameObject);
		}


		/// <summary>
		/// The pose is set before the delay while the card is still inactive, so it appears already
		/// at its start pose.
		/// </summary>
		IEnumerator FlyCard(float delay, float duration, UIAnimSequence card, Vector3 startPosition, Vector3 endPosition, float startRotation, float endRotation)
		{
			var cardTransform = card.transform;
			cardTransform.localPosition = startPosition;
			cardTransform.localRotation = Quaternion.Euler(0, 0, startRotation);

			yield return new WaitForSeconds(delay);

			card.gameObject.SetActive(true);
			// Moving to first sibling draws each new card behind those already in the pile.
			cardTransform.SetAsFirstSibling();
			card.OnTriggerSequence();

			float time = 0;
			// Checking this stops the loop if the animator is destroyed mid-flight. The assignment
			// after the loop snaps to the exact end pose because elapsed time rarely lands exactly
			// on duration.
			while (this && time < duration)
			{
				float progress = View.Easing.OutQuad(time, duration);
				cardTransform.localPosition = Vector3.Lerp(startPosition, endPosition, progress);
				cardTransform.localRotation = Quaternion.Euler(0, 0, Mathf.Lerp(startRotation, endRotation, progress));
				yield return null;
				time += Time.deltaTime;
			}

			if (this && cardTransform)
			{
				cardTransform.localPosition = endPosition;
				cardTransform.localRotation = Quaternion.Euler(0, 0, endRotation); 
			}
		}

		IEnumerator StraightenCard(float duration, GameObject card, Vector3 endPosition)
		{
			var cardTransform = card.transform;
			float startRotation = cardTransform.localRotation.eulerAngles.z % 360;
			// Maps the angle into [-180, 180) so the lerp to 0 takes the short way, for example
			// 358 becomes (538 % 360) - 180 = -2.
			startRotation = (startRotation + 180) % 360 - 180;
			int endRotation = 0;
			var startPosition = cardTransform.localPosition;

			float time = 0;
			while (this && time < duration)
			{
				float progressEased = View.Easing.OutQuad(time, duration);
				var rotation = Mathf.Lerp(startRotation, endRotation, progressEased);
				cardTransform.localPosition = Vector3.Lerp(startPosition, endPosition, progressEased);
				cardTransform.localRotation = Quaternion.Euler(0, 0, rotation);
				yield return null;
				time += Time.deltaTime;
			}

			if (this && cardTransform)
			{
				cardTransform.localPosition = endPosition;
				cardTransform.localRotation = Quaternion.Euler(0, 0, endRotation);
			}
		}
	}
}
