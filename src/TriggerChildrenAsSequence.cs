/*
 * Treats each direct child as one step of a sequence. Start disables every collider under the
 * children and queues them in hierarchy order. Each quick tap is forwarded to all
 * TriggerBehaviours under the front child. If any of them reports a trigger, that child leaves the
 * queue and progress updates, and emptying the queue fires onSequenceEnd.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class TriggerChildrenAsSequence : TriggerBehaviour
{
	public UnityEvent onSequenceEnd;

	private List<GameObject> sequence = new List<GameObject>();

	private int startCount = 0;

	private void Start()
	{
		for (int i = 0; i < transform.childCount; i++)
		{
			Collider2D[] childColliders = transform.GetChild(i).GetComponentsInChildren<Collider2D>();
			for (int j = 0; j < childColliders.Length; j++)
			{
				childColliders[j].enabled = false;
			}
			sequence.Add(transform.GetChild(i).gameObject);
		}
		startCount = sequence.Count;
	}

	public override bool TriggerQuickTap()
	{
		if (sequence.Count > 0)
		{
			TriggerBehaviour[] childTriggers = sequence[0].GetComponentsInChildren<TriggerBehaviour>();
			bool triggered = false;
			for (int i = 0; i < childTriggers.Length; i++)
			{
				if (childTriggers[i].TriggerQuickTap())
				{
					triggered = true;
				}
			}
			if (triggered)
			{
				sequence.RemoveAt(0);
				// Example: 4 children with 1 left gives 1 - 1/4 = 0.75.
				currentValue = 1f - (float)sequence.Count / startCount;
			}
			// True only on the tap that removes the last child, because later taps fail the Count
			// > 0 check above.
			if (sequence.Count == 0)
			{
				onSequenceEnd.Invoke();
			}
			return triggered;
		}
		return false;
	}
}
