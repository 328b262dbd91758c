using System;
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

		/// <summary>
		/// Moves the candidates that overlap sprite to the front of the array, in their order, and
		/// returns their count. The array keeps its length; entries from count on are left over.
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

		/// <summary>
		/// A new array of the renderers that overlap sprite, in their order; never null.
		/// </summary>
		public static SpriteRenderer[] GetOverlappingSprites (SpriteRenderer sprite, SpriteRenderer[] renderers) {
			SpriteRenderer[] overlapping = renderers == null ? null : (SpriteRenderer[])renderers.Clone();
			Array.Resize(ref overlapping, GetOverlappingSpritesNonAlloc(sprite, ref overlapping));
			return overlapping;
		}

		/// <summary>
		/// The renderers that overlap any part of the character, its own parts left out.
		/// </summary>
		public static SpriteRenderer[] GetOverlappingSprites (Character character, SpriteRenderer[] renderers) {
			if (character == null) {
				return new SpriteRenderer[0];
			}
			SpriteRenderer[] parts = character.GetComponentsInChildren<SpriteRenderer>();
			return DrawnWhere(renderers, candidate => !candidate.transform.IsChildOf(character.transform)
				&& Array.Exists(parts, part => IsDrawn(part) && Overlaps(part.bounds, candidate.bounds)));
		}

		/// <summary>
		/// The renderers on the given sorting layer that overlap bounds.
		/// </summary>
		public static SpriteRenderer[] GetOverlappingSpritesByBounds (Bounds bounds, SpriteRenderer[] renderers, int sortingLayerID) {
			return DrawnWhere(renderers, candidate => candidate.sortingLayerID == sortingLayerID && Overlaps(bounds, candidate.bounds));
		}

		/// <summary>
		/// Rebases all of the character's sprites so the back-most part lands on sortOrder; the
		/// parts keep their order among each other.
		/// </summary>
		public static void SetCharacterSortOrder (Character character, int sortOrder) {
			SortDepthRelativeToOutmost(character.GetComponentsInChildren<SpriteRenderer>(true), sortOrder);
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

		/// <summary>
		/// A new array of the drawn renderers that match; never null.
		/// </summary>
		private static SpriteRenderer[] DrawnWhere (SpriteRenderer[] renderers, Predicate<SpriteRenderer> match) {
			return renderers == null ? new SpriteRenderer[0] : Array.FindAll(renderers, candidate => IsDrawn(candidate) && match(candidate));
		}

		private static bool IsDrawn (SpriteRenderer renderer) {
			return renderer != null && renderer.enabled && renderer.gameObject.activeInHierarchy;
		}

		private static bool Overlaps (Bounds a, Bounds b) {
			return a.min.x <= b.max.x && a.max.x >= b.min.x && a.min.y <= b.max.y && a.max.y >= b.min.y;
		}
	}
}
