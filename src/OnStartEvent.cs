/*
 * Fires onStart once, when the component's Start runs.
 */
using UnityEngine.Events;
using UnityEngine;

public class OnStartEvent : MonoBehaviour {
	public UnityEvent onStart;

	private void Start() {
		onStart.Invoke();
	}
}
