/*
 * Reports 1 when none of the renderers in renderersToCheck overlaps a small box around this
 * transform, and 0 when one does. The box is centred at the transform position plus
 * localBounds.center. Destroyed renderers are removed from the array on each query, and a null or
 * empty array reports 1. The sorting layer of the first remaining renderer is passed to the
 * overlap query.
 */
using UnityEngine;

using MiniatureTools;

public class VisibilityCheck : ValueBehaviour
{

	[Header("VisibilityCheck will return 1 when none of the renderers overlaps.")]
	public SpriteRenderer[] renderersToCheck;
	public Bounds localBounds = new Bounds(Vector3.zero, Vector3.one * 0.05f);

	void Awake()
	{

	}


	public override float GetCurrentValue()
	{
		// Pruning comes first so that renderersToCheck[0] below is never a destroyed renderer.
		CheckSpritesStillExist();

		if(renderersToCheck == null || renderersToCheck.Length == 0)
			return 1f;

		Bounds checkBounds = localBounds;
		// Only the centre follows the transform. The box size ignores its scale and rotation.
		checkBounds.center = transform.position + localBounds.center;
			
		SpriteRenderer[] intersectors = LevelTools.GetOverlappingSpritesByBounds(checkBounds, renderersToCheck, renderersToCheck[0].sortingLayerID);
			
		if(intersectors == null || intersectors.Length == 0)
		{
			return 1f;
		}

		return 0;
	}

	/// <summary>
	/// Drops destroyed renderers from the array, counting them in destroyedCount first. Five
	/// entries with two destroyed leave an array of three.
	/// </summary>
	void CheckSpritesStillExist()
	{
		if(renderersToCheck == null || renderersToCheck.Length == 0)
			return;

		int destroyedCount = 0;
		for(int i = 0; i < renderersToCheck.Length; i++)
		{
			// Unity's == treats destroyed objects as null, so destroyed renderers are counted
			// here.
			if(renderersToCheck[i] == null)
				destroyedCount ++;
		}

		if(destroyedCount > 0)
		{
			SpriteRenderer[] newArray = new SpriteRenderer[renderersToCheck.Length - destroyedCount];
			int index = 0;
			for(int i = 0; i < renderersToCheck.Length; i++)
			{
				if(renderersToCheck[i] != null)
				{
					newArray[index] = renderersToCheck[i];
					index ++;
				}
			}

			renderersToCheck = newArray;
		}
	}


	void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.green;
		// Draws the same box that GetCurrentValue tests.
		Gizmos.DrawWireCube(transform.position + localBounds.center, localBounds.size);
	}
}
