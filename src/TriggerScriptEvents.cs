/*
 * Adds down and up UnityEvents on top of the quick-tap trigger. Each can fire only once until
 * ResetTriggered clears all three flags.
 */
using UnityEngine.Events;

public class TriggerScriptEvents : TriggerScriptEventsQuickTap
{
	public bool invokeDownOnce = true;

	public bool invokeUpOnce = true;

	private bool onTriggerDownTriggered;

	public UnityEvent onTriggerDown;

	private bool onTriggerUpTriggered;

	public UnityEvent onTriggerUp;

	public override bool TriggerDown()
	{
		if (invokeDownOnce && onTriggerDownTriggered)
		{
			return false;
		}
		// Only listeners assigned in the inspector are counted, so an event with only runtime
		// listeners reports the press as not handled.
		if (onTriggerDown.GetPersistentEventCount() == 0)
		{
			return false;
		}
		// The flag is set before Invoke, so a listener that calls TriggerDown again is already
		// blocked when invokeDownOnce is on.
		onTriggerDownTriggered = true;
		onTriggerDown.Invoke();
		return true;
	}

	public override bool TriggerUp()
	{
		if (invokeUpOnce && onTriggerUpTriggered)
		{
			return false;
		}
		if (onTriggerUp.GetPersistentEventCount() == 0)
		{
			return false;
		}
		onTriggerUpTriggered = true;
		onTriggerUp.Invoke();
		return true;
	}

	public override void ResetTriggered()
	{
		onTriggerQuickTapTriggered = false;
		onTriggerDownTriggered = false;
		onTriggerUpTriggered = false;
	}
}
