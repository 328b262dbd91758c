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

	/// <summary>
	/// One-shot. Later taps return false.
	/// </summary>
	public override bool TriggerQuickTap()
	{
		if (this.wasSorted)
		{
			return false;
		}
		if (this.spriteRenderer == null)
		{
			this.spriteRenderer = base.GetComponent<SpriteRenderer>();
		}
		if (this.relative)
		{
			foreach (SpriteRenderer spriteRenderer in this.renderersToSort)
			{
				// Each renderer goes one order in front of (push) or behind this object's own
				// SpriteRenderer: own order 5 gives 6 or 4.
				spriteRenderer.sortingOrder = this.spriteRenderer.sortingOrder + ((!this.push) ? -1 : 1);
			}
		}
		else
		{
			foreach (SpriteRenderer spriteRenderer2 in this.renderersToSort)
			{
				spriteRenderer2.sortingOrder = this.sortOrder;
			}
		}
		this.wasSorted = true;
		return true;
	}
}
