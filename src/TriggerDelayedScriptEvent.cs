/*
 * Invokes scriptEvent after delay seconds when the trigger goes down, goes up or is quick-tapped,
 * each path gated by its own flag. DoTrigger rejects a repeat within delay seconds of the last
 * accepted trigger, and rejects every repeat when triggerOnce is set. An accepted trigger starts a
 * coroutine that waits and then fires.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class TriggerDelayedScriptEvent : TriggerBehaviour
{
	public bool triggerOnDown;

	public bool triggerOnUp;

	public bool triggerOnQuickTap = true;

	public bool triggerOnce;

	public UnityEvent scriptEvent;

	public float delay = 1f;

	private float lastTrigger;

	public override bool TriggerDown()
	{
		return triggerOnDown && DoTrigger();
	}

	public override bool TriggerUp()
	{
		return triggerOnUp && DoTrigger();
	}

	public override bool TriggerQuickTap()
	{
		return triggerOnQuickTap && DoTrigger();
	}

	private bool DoTrigger()
	{
		// lastTrigger of 0 stands for "never triggered", so a trigger accepted at Time.time 0
		// would not count as a previous one.
		if (lastTrigger != 0f && triggerOnce)
		{
			return false;
		}
		if (lastTrigger != 0f && Time.time < lastTrigger + delay)
		{
			return false;
		}
		lastTrigger = Time.time;
		StartCoroutine(DelayedEvent());
		return true;
	}

	private IEnumerator DelayedEvent()
	{
		// Waits delay minus the current frame's deltaTime.
		yield return new WaitForSeconds(delay - Time.deltaTime);
		scriptEvent.Invoke();
	}
}
