/*
 * Fires onTriggerQuickTap on a quick tap and sets currentValue to 1, unless the previous accepted
 * tap was under cooldown seconds ago. Enabling the component or calling ResetTriggered sets the
 * value back to 0 and allows an immediate tap.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerScriptEventsCooldown : TriggerBehaviour
{
	public float cooldown = 1f;

	public UnityEvent onTriggerQuickTap = new UnityEvent();

	private float lastTriggerTime = -100f;

	private void OnEnable()
	{
		// Backdated by one cooldown so the first tap after enabling passes.
		lastTriggerTime = Time.time - cooldown;
		currentValue = 0f;
	}

	public override bool TriggerQuickTap()
	{
		if (Time.time < lastTriggerTime + cooldown)
		{
			return false;
		}
		lastTriggerTime = Time.time;
		currentValue = 1f;
		onTriggerQuickTap.Invoke();
		return true;
	}

	public virtual void ResetTriggered()
	{
		lastTriggerTime = -100f;
		currentValue = 0f;
	}
}
