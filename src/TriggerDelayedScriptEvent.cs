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
		return this.triggerOnDown && this.DoTrigger();
	}

	public override bool TriggerUp()
	{
		return this.triggerOnUp && this.DoTrigger();
	}

	public override bool TriggerQuickTap()
	{
		return this.triggerOnQuickTap && this.DoTrigger();
	}

	/// <summary>
	/// The delay doubles as a cooldown: a new trigger is refused until delay seconds after the last
	/// one. triggerOnce refuses any trigger after the first.
	/// </summary>
	private bool DoTrigger()
	{
		if (this.lastTrigger != 0f && this.triggerOnce)
		{
			return false;
		}
		if (this.lastTrigger != 0f && Time.time < this.lastTrigger + this.delay)
		{
			return false;
		}
		this.lastTrigger = Time.time;
		base.StartCoroutine(this.DelayedEvent());
		return true;
	}

	private IEnumerator DelayedEvent()
	{
		// The wait is shortened by the current frame time. With delay 1 at 60 fps it is about
		// 0.983 s.
		yield return new WaitForSeconds(this.delay - Time.deltaTime);
		this.scriptEvent.Invoke();
		yield break;
	}
}
