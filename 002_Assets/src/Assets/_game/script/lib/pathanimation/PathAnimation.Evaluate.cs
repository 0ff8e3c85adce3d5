using UnityEngine;

namespace pelvotro.pangolin.ui.holiday
{
	public partial class PathAnimation
	{
		/// <summary>
		/// The path's position, scale and rotation (Euler degrees) at the given time: each curve drives one
		/// axis, and an axis without a curve keeps its rest value.
		/// </summary>
		private void Evaluate(float time, out Vector3 position, out Vector3 scale, out Vector3 rotation)
		{
			position = new Vector3(Axis(positionX, time, 0), Axis(positionY, time, 0), Axis(positionZ, time, 0));
			scale = new Vector3(Axis(scaleX, time, 1), Axis(scaleY, time, 1), Axis(scaleZ, time, 1));
			rotation = new Vector3(Axis(rotationX, time, 0), Axis(rotationY, time, 0), Axis(rotationZ, time, 0));
		}

		private static float Axis(AnimationCurve curve, float time, float rest)
		{
			return curve != null && curve.length > 0 ? curve.Evaluate(time) : rest;
		}
	}
}
