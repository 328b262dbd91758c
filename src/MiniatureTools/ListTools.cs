using System.Collections.Generic;
using UnityEngine;

namespace MiniatureTools
{
	public static class ListTools
	{
		/// <summary>
		/// Shuffles the list in place (Fisher-Yates), so any entry may end up first.
		/// </summary>
		public static void Shuffle<T> (List<T> list) {
			for (int i = list.Count - 1; i > 0; i--) {
				int j = Random.Range(0, i + 1);
				T swap = list[i];
				list[i] = list[j];
				list[j] = swap;
			}
		}
	}
}
