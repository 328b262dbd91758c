/*
 * A two-state switch driven by a float. While off, it turns on when the value enters valueRangeOn;
 * while on, it turns off when the value enters valueRangeOff. Values between the ranges, such as
 * 0.5 with the defaults, leave the state unchanged. Each toggle can fire onOn or onOff, and it
 * stores 1 or 0 as currentValue.
 */
using UnityEngine;
using UnityEngine.Events;

public class CurrentValueSwitch : ValueBehaviour {
	[Header("Make sure ranges don't overlap:")]
	[MinMax( -1f, 1f )]
	public Vector2 valueRangeOn = new Vector2(0.8f, 1f);
	[MinMax( -1f, 1f )]
	public Vector2 valueRangeOff = new Vector2(0f, 0.2f);
	public UnityEvent onOn;
	public UnityEvent onOff;
	public bool triggerEventsOnToggle = true;

	private bool on;

	public void SetCurrentValue(float val) {
		if (on) {
			if (IsInRange(val,valueRangeOff)) {
				Toggle(false);
			}
		}
		else {
			if (IsInRange(val,valueRangeOn)) {
				Toggle(true);
			}
		}
	}

	public virtual bool IsInRange(float val,Vector2 range) {
		return (val >= range.x && val <= range.y);
	}

	public void Toggle () {
		Toggle(!on);
	}

	public void Toggle(bool on) {
		this.on = on;
		if (triggerEventsOnToggle) {
			TriggerEventsBasedOnCurrentValue ();
		}
		currentValue = on ? 1f : 0f;
	}

	public void TriggerEventsBasedOnCurrentValue () {
		if (on) {
			onOn.Invoke ();
		}
		else {
			onOff.Invoke ();
		}
	}
}
