using System.Collections.Generic;
using UnityEngine;

namespace MiniatureTools
{
	/// <summary>
	/// Sorting helpers for the drawn level. Overlaps compare x and y only: the level is flat, and
	/// z says nothing about what is drawn on top.
	/// </summary>
	public static class LevelTools
	{
		/// <summary>
		/// Sort orders per world unit of height: lower on screen is drawn in front.
		/// </summary>
		private const float depthOrdersPerUnit = 100f;

		private static List<SpriteRenderer> tmpRenderers = new List<SpriteRenderer>();

		/// <summary>
		/// Moves the candidates that overlap sprite to the front of the array and returns their
		/// count. The array keeps its length; entries from count on are left over.
		/// </summary>
		public static int GetOverlappingSpritesNonAlloc (SpriteRenderer sprite, ref SpriteRenderer[] renderers) {
			if (sprite == null || renderers == null) {
				return 0;
			}
			Bounds bounds = sprite.bounds;
			int count = 0;
			for (int i = 0; i < renderers.Length; i++) {
				SpriteRenderer candidate = renderers[i];
				if (candidate != sprite && IsDrawn(candidate) && Overlaps(bounds, candidate.bounds)) {
					renderers[i] = renderers[count];
					renderers[count] = candidate;
					count++;
				}
			}
			return count;
		}

		public static SpriteRenderer[] GetOverlappingSprites (SpriteRenderer sprite, SpriteRenderer[] renderers) {
			tmpRenderers.Clear();
			if (sprite != null && renderers != null) {
				Bounds bounds = sprite.bounds;
				for (int i = 0; i < renderers.Length; i++) {
					if (renderers[i] != sprite && IsDrawn(renderers[i]) && Overlaps(bounds, renderers[i].bounds)) {
						tmpRenderers.Add(renderers[i]);
					}
				}
			}
			return tmpRenderers.ToArray();
		}

		/// <summary>
		/// The renderers that overlap any part of the character, its own parts left out.
		/// </summary>
		public static SpriteRenderer[] GetOverlappingSprites (Character character, SpriteRenderer[] renderers) {
			tmpRenderers.Clear();
			if (character != null && renderers != null) {
				SpriteRenderer[] parts = character.GetComponentsInChildren<SpriteRenderer>();
				for (int i = 0; i < renderers.Length; i++) {
					SpriteRenderer candidate = renderers[i];
					if (!IsDrawn(candidate) || candidate.transform.IsChildOf(character.transform)) {
						continue;
					}
					Bounds candidateBounds = candidate.bounds;
					for (int j = 0; j < parts.Length; j++) {
						if (IsDrawn(parts[j]) && Overlaps(parts[j].bounds, candidateBounds)) {
							tmpRenderers.Add(candidate);
							break;
						}
					}
				}
			}
			return tmpRenderers.ToArray();
		}

		/// <summary>
		/// The renderers on the given sorting layer that overlap bounds.
		/// </summary>
		public static SpriteRenderer[] GetOverlappingSpritesByBounds (Bounds bounds, SpriteRenderer[] renderers, int sortingLayerID) {
			tmpRenderers.Clear();
			if (renderers != null) {
				for (int i = 0; i < renderers.Length; i++) {
					if (IsDrawn(renderers[i]) && renderers[i].sortingLayerID == sortingLayerID && Overlaps(bounds, renderers[i].bounds)) {
						tmpRenderers.Add(renderers[i]);
					}
				}
			}
			return tmpRenderers.ToArray();
		}

		/// <summary>
		/// Rebases all of the character's sprites so the back-most part lands on sortOrder; the
		/// parts keep their order among each other.
		/// </summary>
		public static void SetCharacterSortOrder (Character character, int sortOrder) {
			SpriteRenderer[] parts = character.GetComponentsInChildren<SpriteRenderer>(true);
			if (parts.Length == 0) {
				return;
			}
			int lowest = int.MaxValue;
			for (int i = 0; i < parts.Length; i++) {
				lowest = Mathf.Min(lowest, parts[i].sortingOrder);
			}
			for (int i = 0; i < parts.Length; i++) {
				parts[i].sortingOrder = sortOrder + (parts[i].sortingOrder - lowest);
			}
		}

		public static void SortCharacterDepth (Character character) {
			SetCharacterSortOrder(character, DepthOrder(character.transform.position.y));
		}

		public static void SortDepth (SpriteRenderer sprite) {
			sprite.sortingOrder = DepthOrder(sprite.transform.position.y);
		}

		public static void SetSortLayer (SpriteRenderer[] renderers, string sortingLayerName) {
			for (int i = 0; i < renderers.Length; i++) {
				renderers[i].sortingLayerName = sortingLayerName;
			}
		}

		/// <summary>
		/// Shifts all orders so the back-most renderer lands on offset, keeping their relative
		/// order: orders -3, 0 and 2 with offset 1 become 1, 4 and 6.
		/// </summary>
		public static void SortDepthRelativeToOutmost (SpriteRenderer[] renderers, int offset) {
			if (renderers.Length == 0) {
				return;
			}
			int lowest = int.MaxValue;
			for (int i = 0; i < renderers.Length; i++) {
				lowest = Mathf.Min(lowest, renderers[i].sortingOrder);
			}
			for (int i = 0; i < renderers.Length; i++) {
				renderers[i].sortingOrder += offset - lowest;
			}
		}

		/// <summary>
		/// y = 1.5 gives -150, y = -2 gives 200.
		/// </summary>
		private static int DepthOrder (float y) {
			return -Mathf.RoundToInt(y * depthOrdersPerUnit);
		}

		private static bool IsDrawn (SpriteRenderer renderer) {
			return renderer != null && renderer.enabled && renderer.gameObject.activeInHierarchy;
		}

		private static bool Overlaps (Bounds a, Bounds b) {
			return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
		}
	}
}
