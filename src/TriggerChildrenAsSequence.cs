using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TriggerChildrenAsSequence : TriggerBehaviour
{
	public UnityEvent onSequenceEnd;

	private List<GameObject> sequence = new List<GameObject>();

	private int startCount = 0;

	/// <summary>
	/// Children's 2D colliders are switched off. Each child is then advanced through this trigger,
	/// in sibling order.
	/// </summary>
	private void Start()
	{
		for (int i = 0; i < base.transform.childCount; i++)
		{
			Collider2D[] componentsInChildren = base.transform.GetChild(i).GetComponentsInChildren<Collider2D>();
			for (int j = 0; j < componentsInChildren.Length; j++)
			{
				componentsInChildren[j].enabled = false;
			}
			this.sequence.Add(base.transform.GetChild(i).gameObject);
		}
		this.startCount = this.sequence.Count;
	}

	public override bool TriggerQuickTap()
	{
		// Taps the first remaining child. It is removed only if one of its triggers reported
		// success. With 4 children and 1 left, currentValue is 0.75. Once the list is empty, taps
		// return false.
		if (this.sequence.Count > 0)
		{
			TriggerBehaviour[] componentsInChildren = this.sequence[0].GetComponentsInChildren<TriggerBehaviour>();
			bool flag = false;
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				if (componentsInChildren[i].TriggerQuickTap())
				{
					flag = true;
				}
			}
			if (flag)
			{
				this.sequence.RemoveAt(0);
				this.currentValue = 1f - (float)this.sequence.Count / (float)this.startCount;
			}
			if (this.sequence.Count == 0)
			{
				this.onSequenceEnd.Invoke();
			}
			return flag;
		}
		return false;
	}
}
