/*
 * A one-shot trigger: the first value inside valueRange (bounds inclusive) fires onTrigger, and
 * later values are ignored until ResetTriggered clears the flag.
 */
using UnityEngine;
using UnityEngine.Events;

public class CurrentValueTrigger : MonoBehaviour {
	[MinMax( -1f, 1f )]
	public Vector2 valueRange = new Vector2(0.75f,1f);
	public UnityEvent onTrigger;
	public bool wasTriggered;

	public void SetCurrentValue (float val) {
		if (wasTriggered) {
			return;
		}
		if (IsInRange(val)) {
			wasTriggered = true;
			onTrigger.Invoke();
		}
	}

	public virtual bool IsInRange (float val) {
		return (val >= valueRange.x && val <= valueRange.y);
	}

	public void ResetTriggered () {
		wasTriggered = false;
	}
}
