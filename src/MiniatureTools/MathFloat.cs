using UnityEngine;

namespace MiniatureTools
{
	public static class MathFloat
	{
		/// <summary>
		/// Clamps angle to [center + min, center + max], measured the short way round from center.
		/// The result keeps the input's winding: 770 with center 0 and limits ±45 gives 765.
		/// </summary>
		public static float ClampAngle (float angle, float min, float max, float center) {
			float offset = Mathf.DeltaAngle(center, angle);
			float clamped = Mathf.Clamp(offset, min, max);
			return angle + (clamped - offset);
		}

		/// <summary>
		/// Wraps an angle into [0, 360).
		/// </summary>
		public static float WrapAngle (float angle) {
			angle %= 360f;
			if (angle < 0f) {
				angle += 360f;
			}
			return angle;
		}
	}
}
