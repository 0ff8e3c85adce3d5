/*
 * Moves a target transform along curves over a fixed duration, writing its local position, scale
 * and rotation each frame while the component is enabled. Enabling resets the clock. Update
 * advances the clock and disables the component when the duration is reached. RunAsSequence uses
 * that self-disable as its finish signal, so a coroutine can yield on it until the path completes.
 */
using System.Collections;
using UnityEngine;

namespace pelvotro.pangolin.ui.holiday
{
	public partial class PathAnimation : MonoBehaviour
	{
		[SerializeField]
		private Transform target;

		[SerializeField]
		private AnimationCurve positionX;

		[SerializeField]
		private AnimationCurve positionY;

		[SerializeField]
		private AnimationCurve positionZ;

		[SerializeField]
		private AnimationCurve rotationX;

		[SerializeField]
		private AnimationCurve rotationY;

		[SerializeField]
		private AnimationCurve rotationZ;

		[SerializeField]
		private AnimationCurve scaleX;

		[SerializeField]
		private AnimationCurve scaleY;

		[SerializeField]
		private AnimationCurve scaleZ;

		private float elapsed;

		[SerializeField]
		private float duration;

		private void Awake()
		{
			// When no target is assigned, this object's own transform is used.
			if (!target)
			{
				target = transform;
			}
		}

		public IEnumerator RunAsSequence()
		{
			// Setting enabled triggers OnEnable, which resets elapsed, so every run starts from
			// time zero; the loop then waits one frame at a time until Update turns the component
			// off.
			enabled = true;
			while (enabled)
			{
				yield return null;
			}
		}

		private void OnEnable()
		{
			elapsed = 0;
		}

		private void Update()
		{
			elapsed += Time.deltaTime;
			if (elapsed >= duration)
			{
				// Clamping makes the last frame apply the pose at exactly the duration before the
				// component stops.
				elapsed = duration;
				this.enabled = false;
			}
			Vector3 position = new Vector3(0, 0, 0);
			Vector3 scale = new Vector3(1, 1, 1);
			Vector3 rotation = new Vector3(0, 0, 0);
			Evaluate(elapsed, out position, out scale, out rotation);

			if (DoPosition())
			{
				target.localPosition = position;
			}
			if (DoScale())
			{
				target.localScale = scale;
			}
			if (DoRotation())
			{
				// Rotation curve values are read as Euler angles in degrees.
				target.localRotation = Quaternion.Euler(rotation);
			}
		}

		private void OnDrawGizmos()
		{
			Vector3 from = new Vector3(0, 0, 0);
			Vector3 scale = new Vector3(1, 1, 1);
			Vector3 rotation = new Vector3(0, 0, 0);
			Evaluate(0, out from, out scale, out rotation);
			// Samples the path in steps of duration/32: with a duration of 2, each step is 0.0625
			// and the samples run up to 1.9375. A duration of zero or less draws nothing.
			for (float time = duration / 32; time < duration; time += duration / 32)
			{
				Vector3 oldFrom = from;
				Vector3 oldScale = scale;
				Vector3 oldRotation = rotation;
				Evaluate(time, out from, out scale, out rotation);
				if (DoPosition())
				{
					Gizmos.DrawLine(oldFrom, from);
				}
				if (DoScale())
				{
					Gizmos.DrawCube(from, scale);
				}
				if (DoRotation())
				{
				}
			}
		}

		private bool DoRotation()
		{
			return rotationX != null || rotationY != null || rotationZ != null;
		}

		private bool DoScale()
		{
			return scaleX != null || scaleY != null || scaleZ != null;
		}

		private bool DoPosition()
		{
			return positionX != null || positionY != null || positionZ != null;
		}
	};
}
