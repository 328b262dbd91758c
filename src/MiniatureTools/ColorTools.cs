using UnityEngine;

namespace MiniatureTools
{
	public static class ColorTools
	{
		/// <summary>
		/// The same color with another alpha.
		/// </summary>
		public static Color WithAlpha (Color color, float alpha) {
			color.a = alpha;
			return color;
		}
	}
}
