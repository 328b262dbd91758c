/*
 * Collects triggers through RegisterTrigger and, when one reports being triggered, calls Untrigger
 * on every other registered trigger. The list accepts duplicates and never removes entries.
 */
using System.Collections.Generic;
using UnityEngine;

public class TriggerRoot : MonoBehaviour
{
	private List<TriggerBehaviour> triggers = new List<TriggerBehaviour>();

	public void RegisterTrigger(TriggerBehaviour trigger)
	{
		triggers.Add(trigger);
	}

	public void Triggered(TriggerBehaviour trigger)
	{
		foreach (TriggerBehaviour triggerBehaviour in triggers)
		{
			if (triggerBehaviour != trigger)
			{
				triggerBehaviour.Untrigger();
			}
		}
	}
}
