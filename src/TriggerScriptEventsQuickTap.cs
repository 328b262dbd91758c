/*
 * A quick tap fires a UnityEvent, optionally only once, and sets currentValue to 1. ResetTriggered
 * allows it to fire again and sets currentValue back to 0.
 */
using UnityEngine.Events;

public class TriggerScriptEventsQuickTap : TriggerBehaviour
{
	public bool invokeQuickTapOnce;

	protected bool onTriggerQuickTapTriggered;

	public UnityEvent onTriggerQuickTap = new UnityEvent();

	public override bool TriggerQuickTap()
	{
		if (invokeQuickTapOnce && onTriggerQuickTapTriggered)
		{
			return false;
		}
		// If the event has no listeners assigned in the inspector, the tap is not handled and
		// currentValue keeps its old value.
		if (onTriggerQuickTap.GetPersistentEventCount() == 0)
		{
			return false;
		}
		currentValue = 1f;
		onTriggerQuickTapTriggered = true;
		onTriggerQuickTap.Invoke();
		return true;
	}

	public virtual void ResetTriggered()
	{
		onTriggerQuickTapTriggered = false;
		currentValue = 0f;
	}
}
