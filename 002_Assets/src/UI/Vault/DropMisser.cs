/*
 * Animates a batch of pooled particles falling from a source toward a target; hits land there,
 * while misses bounce off partway and fade. Start fills the pool from the prefabs. RunDrops, run
 * as a coroutine, takes one particle per start interval, advances every live drop each frame,
 * plays a sound on each landing or bounce and returns finished particles to the pool.
 */
using System.Collections;
using System.Collections.Generic;
using TorviNex.Linq;
using UnityEngine;

namespace UI.Vault
{
	public class DropMisser : MonoBehaviour
	{
		[SerializeField] private RectTransform container;
		[SerializeField] private RectTransform dropSource;
		[SerializeField] private RectTransform dropTarget;
		[SerializeField] private RectTransform dropBounceOff;
		[SerializeField] private float startInterval = 0.25f;
		[SerializeField] private float hitDuration = 0.25f;
		[SerializeField] private float missDuration = 0.5f;
		[SerializeField] private float randomRotation = 20;
		[SerializeField] private float bounceHeightProportion = 0.5f;
		[SerializeField] private float bounceXDistance = 30;
		[SerializeField] private string dropHitSfxEvent = "vault_drophit";
		[SerializeField] private string dropMissSfxEvent = "vault_dropmiss";
		[SerializeField] private CanvasGroup[] prefabs = new CanvasGroup[0];

		[System.NonSerialized] private int hitsFinished;
		[System.NonSerialized] private int hitsProcessing;
		private readonly List<CanvasGroup> pool = new List<CanvasGroup>(30);
		private readonly List<DropState> states = new List<DropState>();

		[System.NonSerialized] public float TimeMultiplier = 1;

		public int HitsProcessing => hitsProcessing;
		public float HitsProgress => hitsProcessing > 0 ? (float)hitsFinished / hitsProcessing : 1;

		private void Start()
		{
			// Whole rounds of prefabs are added until at least 30 particles exist, so four prefabs
			// give 32. With no prefabs the pool stays empty.
			int targetCount = pool.Capacity;
			while (prefabs.Length > 0 && pool.Count < targetCount)
			{
				for (int i = 0; i < prefabs.Length; i++)
				{
					CanvasGroup particle = Instantiate(prefabs[i], container);
					particle.gameObject.SetActive(false);
					pool.Add(particle);
				}
			}

			pool.Shuffle();
		}

		public IEnumerator RunDrops(int numHits, int numMisses)
		{
			float timeToDrop = 0;
			hitsFinished = 0;
			hitsProcessing = numHits;
			yield return null;

			Vector2 sourceToBounceOff = dropBounceOff.anchoredPosition - dropSource.anchoredPosition;
			Vector2 sourceToDropTarget = dropTarget.anchoredPosition - dropSource.anchoredPosition;
			// This is the time a drop moving at hit speed takes to reach the bounce-off point. A
			// bounce-off distance of 100 against a target distance of 200, with hitDuration 0.25,
			// gives 0.125.
			float bounceTime = hitDuration * sourceToBounceOff.magnitude / sourceToDropTarget.magnitude;

			do
			{
				float deltaTime = Time.deltaTime * TimeMultiplier;
				// Starts one drop per elapsed startInterval, sending all hits before any misses.
				// With the default 0.25, a 0.6 second frame leaves timeToDrop at -0.35, so the
				// next frame starts two drops.
				while (timeToDrop <= 0)
				{
					if (numHits > 0)
					{
						states.Push(new DropState(GetParticle(), true, randomRotation, UnityEngine.Random.Range(-dropSource.sizeDelta.x, dropSource.sizeDelta.x)));
						numHits--;
					}
					else if (numMisses > 0)
					{
						states.Push(new DropState(GetParticle(), false, randomRotation, UnityEngine.Random.Range(-dropSource.sizeDelta.x, dropSource.sizeDelta.x)));
						numMisses--;
					}
					timeToDrop += startInterval;
				}

				timeToDrop -= deltaTime;

				// Survivors are copied down to stateIndexOut in their original order and the
				// leftover tail is cut afterwards, removing finished drops in one pass.
				int stateIndexOut = 0;
				for(int i = 0; i < states.Count; i++)
				{
					DropState state = states[i];
					float timeBefore = state.timeAlive;
					state.timeAlive += deltaTime;

					if(state.timeAlive < (state.hit ? hitDuration : missDuration))
					{
						// Hits, and misses before bounceTime, follow the straight source-to-target
						// line; after bounceTime a miss switches to its bounce arc until
						// missDuration.
						if (state.hit || state.timeAlive < bounceTime)
						{
							state.transform.anchoredPosition = Vector2.Lerp(dropSource.anchoredPosition, dropTarget.anchoredPosition, state.timeAlive / hitDuration) + new Vector2(state.xoffset, 0);
						}
						else
						{
							// Only the frame that crosses bounceTime plays the miss sound and
							// reverses the spin.
							if(timeBefore < bounceTime)
							{
								App.Instance.Sound.Play(dropMissSfxEvent);
								state.rotationSpeed = -state.rotationSpeed;
							}
							

							// missTime runs from 0 to 1 over the bounce. At 0.5, BounceFunc gives
							// 0.75, so with a proportion of 0.5 the particle sits 0.375 of the way
							// back up toward the source height, at alpha 0.5.
							float missTime = (state.timeAlive - bounceTime) / (missDuration - bounceTime);
							float bounce = bounceHeightProportion * (BounceFunc(missTime));
							// Maps the scaled spin speed into a sideways drift between
							// -bounceXDistance and bounceXDistance, reached in full at missTime 1.
							float xMove = Mathf.Abs((state.rotationSpeed * 0x1000) % (2 * bounceXDistance)) - bounceXDistance;
							state.transform.anchoredPosition = dropBounceOff.anchoredPosition + new Vector2(state.xoffset + missTime * xMove, (dropSource.anchoredPosition.y - dropBounceOff.anchoredPosition.y) * bounce);
							state.particle.alpha = 1 - missTime;
						}

						Quaternion localRotation = state.transform.localRotation;
						localRotation *= Quaternion.AngleAxis(state.rotationSpeed * deltaTime, new Vector3(0, 0, 1));
						state.transform.localRotation = localRotation;

						// DropState is a struct, so the updated copy has to be written back or its
						// new time and spin would be lost.
						states[stateIndexOut++] = state;
					}
					else
					{
						// Each landed hit plays the hit sound and counts toward HitsProgress
						// before its particle returns to the pool.
						if (state.hit)
						{
							App.Instance.Sound.Play(dropHitSfxEvent);
							hitsFinished++;
						}
						ReleaseParticle(state.particle);
					}
				}
				if (stateIndexOut < states.Count)
				{
					states.RemoveRange(stateIndexOut, states.Count - stateIndexOut);
				}

				yield return null;
			} while (states.Count > 0 || numHits > 0 || numMisses > 0);
		}

		private static float BounceFunc(float x)
		{
			return 1 - (x-1) * (x-1);
		}

		[ContextMenu("Drop 5 Hits")] private void TestDropHits() { StartCoroutine(RunDrops(5, 0)); }
		[ContextMenu("Drop 5 Misses")] private void TestDropMisses() { StartCoroutine(RunDrops(0, 5)); }
		[ContextMenu("Drop 5 Hits, 5 Misses")] private void TestDropHitsAndMisses() { StartCoroutine(RunDrops(5, 5)); }

		[ContextMenu("Drop 100 Hits")] private void TestDropHits100() { StartCoroutine(RunDrops(100, 0)); }
		[ContextMenu("Drop 100 Misses")] private void TestDropMisses100() { StartCoroutine(RunDrops(0, 100)); }
		[ContextMenu("Drop 100 Hits, 100 Misses")] private void TestDropHitsAndMisses100() { StartCoroutine(RunDrops(100, 100)); }


		private CanvasGroup GetParticle()
		{
			CanvasGroup particle = pool.Pop();
			particle.gameObject.SetActive(true);
			particle.alpha = 1;
			return particle;
		}
		private void ReleaseParticle(CanvasGroup particle)
		{
			particle.gameObject.SetActive(false);
			pool.Push(particle);
		}

		private struct DropState
		{
			public bool hit;
			public CanvasGroup particle;
			public RectTransform transform;
			public float timeAlive;
			public float rotationSpeed;
			public float xoffset;

			/// <summary>
			/// Gives the particle a random starting angle right away, and a spin speed between
			/// -randomRotation and randomRotation degrees per second.
			/// </summary>
			public DropState(CanvasGroup particle, bool hit, float randomRotation, float xoffset)
			{
				this.particle = particle;
				this.hit = hit;
				this.transform = (RectTransform)particle.transform;
				this.timeAlive = 0;
				this.transform.localRotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0f, 360f), new Vector3(0, 0, 1));
				this.rotationSpeed = UnityEngine.Random.Range(-randomRotation, randomRotation);
				this.xoffset = xoffset;
			}
		}
	}
}
