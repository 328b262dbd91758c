/*
 * Fires scriptEvent once after a delay that is checked in Update. Scheduling again replaces the
 * pending time, and CancelEvents drops it.
 */
using UnityEngine;
using UnityEngine.Events;

public class DelayedEvent : MonoBehaviour {
	public UnityEvent scriptEvent;

	private float invokeTime = float.MaxValue;
	private bool update;

	private void Update () {
		if (!update) {
			return;
		}
		if (Time.time >= invokeTime) {
			update = false;
			scriptEvent.Invoke ();
		}
	}

	public void InvokeInOneFrame () {
		// A zero delay fires at the next Update this component runs, never inside this call.
		InvokeInSeconds(0f);
	}

	public void InvokeInSeconds (float seconds) {
		update = true;
		invokeTime = Time.time + seconds;
	}

	public void CancelEvents () {
		update = false;
		invokeTime = float.MaxValue;
	}
}
