using UnityEngine;

namespace MiniatureTools
{
	public static class MathVector
	{
		/// <summary>
		/// Projects point onto the segment a-b. Past either end it returns exactly a or b, so
		/// callers can detect the end with ==.
		/// </summary>
		public static Vector2 ClosestPointOnLineSegment (Vector2 a, Vector2 b, Vector2 point) {
			float t = Projection(a, b, point);
			return t <= 0f ? a : t >= 1f ? b : Lerp(a, b, t);
		}

		/// <summary>
		/// Projects point onto the infinite line through a and b.
		/// </summary>
		public static Vector2 ClosestPointOnLine (Vector2 a, Vector2 b, Vector2 point) {
			return Lerp(a, b, Projection(a, b, point));
		}

		/// <summary>
		/// Where point projects onto the line through a and b: 0 at a, 1 at b; 0 when a is b.
		/// </summary>
		private static float Projection (Vector2 a, Vector2 b, Vector2 point) {
			Vector2 ab = b - a;
			float lengthSqrd = ab.x * ab.x + ab.y * ab.y;
			return lengthSqrd == 0f ? 0f : ((point.x - a.x) * ab.x + (point.y - a.y) * ab.y) / lengthSqrd;
		}

		private static Vector2 Lerp (Vector2 a, Vector2 b, float t) {
			return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
		}

		/// <summary>
		/// Degrees counter-clockwise from +X, the convention of Quaternion.AngleAxis around
		/// Vector3.forward. (0,1) gives 90.
		/// </summary>
		public static float ToAngle (Vector2 direction) {
			return Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
		}

		/// <summary>
		/// Unit vector for an angle in degrees, the inverse of ToAngle.
		/// </summary>
		public static Vector3 ToVector3 (float angleDegrees) {
			float radians = angleDegrees * Mathf.Deg2Rad;
			return new Vector3(Mathf.Cos(radians), Mathf.Sin(radians), 0f);
		}

		public static Vector3 ToVector3 (Vector2 v) {
			return new Vector3(v.x, v.y, 0f);
		}
	}
}
