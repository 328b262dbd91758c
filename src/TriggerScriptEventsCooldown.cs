using UnityEngine;
using UnityEngine.Events;

public class TriggerScriptEventsCooldown : TriggerBehaviour
{
	public float cooldown = 1f;

	public UnityEvent onTriggerQuickTap = new UnityEvent();

	private float lastTriggerTime = -100f;

	private void OnEnable()
	{
		// Backdated by one cooldown, so the first tap after enabling passes at once.
		this.lastTriggerTime = Time.time - this.cooldown;
		this.currentValue = 0f;
	}

	public override bool TriggerQuickTap()
	{
		if (Time.time < this.lastTriggerTime + this.cooldown)
		{
			return false;
		}
		this.lastTriggerTime = Time.time;
		this.currentValue = 1f;
		this.onTriggerQuickTap.Invoke();
		return true;
	}

	public virtual void ResetTriggered()
	{
		// Puts the last trigger far in the past, so the next tap passes.
		this.lastTriggerTime = -100f;
		this.currentValue = 0f;
	}
}
