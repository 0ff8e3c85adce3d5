/*
 * Quadratic ease-out: with t = time/duration, t*(2-t) maps 0.5 to 0.75.
 */
using UnityEngine;

namespace View
{
	public class Easing
	{
		public static float OutQuad(float time, float duration)
		{
			time /= duration;
			return time * (2 - time);
		}
	}
}
