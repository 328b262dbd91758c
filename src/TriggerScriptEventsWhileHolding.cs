/*
 * Fires the down and up events on press and release, and fires the holding event once per frame
 * from Update while held.
 */
using UnityEngine.Events;

public class TriggerScriptEventsWhileHolding : TriggerBehaviour
{
	public UnityEvent onTriggerDown;

	public UnityEvent onTriggerHolding;

	public UnityEvent onTriggerUp;

	private bool isHeld;

	public override bool TriggerDown()
	{
		isHeld = true;
		if (onTriggerDown.GetPersistentEventCount() > 0)
		{
			onTriggerDown.Invoke();
		}
		// Returns true even when there are no listeners, so every press and release is claimed.
		return true;
	}

	public override bool TriggerUp()
	{
		isHeld = false;
		if (onTriggerUp.GetPersistentEventCount() > 0)
		{
			onTriggerUp.Invoke();
		}
		return true;
	}

	private void Update()
	{
		if (isHeld)
		{
			onTriggerHolding.Invoke();
		}
	}
}
