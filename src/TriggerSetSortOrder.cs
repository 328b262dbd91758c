/*
 * The first quick tap sets the sorting order of every listed renderer, and later taps return
 * false. In relative mode each renderer goes one above this object's SpriteRenderer when push is
 * set, otherwise one below. Outside relative mode each renderer gets the fixed sortOrder.
 */
using UnityEngine;

public class TriggerSetSortOrder : TriggerBehaviour
{
	public SpriteRenderer[] renderersToSort;

	public bool relative = true;

	[HideWhenFalse("relative")]
	public bool push;

	[HideWhenTrue("relative")]
	public int sortOrder;

	private SpriteRenderer spriteRenderer;

	private bool wasSorted;

	public override bool TriggerQuickTap()
	{
		if (wasSorted)
		{
			return false;
		}
		if (spriteRenderer == null)
		{
			// Fetched on the first tap and cached; only the relative branch reads it.
			spriteRenderer = GetComponent<SpriteRenderer>();
		}
		if (relative)
		{
			foreach (SpriteRenderer rendererToSort in renderersToSort)
			{
				rendererToSort.sortingOrder = spriteRenderer.sortingOrder + (push ? 1 : -1);
			}
		}
		else
		{
			foreach (SpriteRenderer rendererToSort in renderersToSort)
			{
				rendererToSort.sortingOrder = sortOrder;
			}
		}
		wasSorted = true;
		return true;
	}
}
