using UnityEngine;

namespace MiniatureTools
{
	public static class VectorExtensions
	{
		/// <summary>
		/// The same vector with another z.
		/// </summary>
		public static Vector3 SetZ (this Vector3 vector, float z) {
			vector.z = z;
			return vector;
		}
	}
}
