/*
 * Deactivates its GameObject in Start, so the object initializes and then hides; ToggleActive
 * flips it afterward.
 */
using UnityEngine;

public class DisableAfterAwake : MonoBehaviour {
	private bool wasDisabledOnce;

	private void Awake() {
		
	}

	private void Start() {
		if (!wasDisabledOnce) {
			gameObject.SetActive(false);
			wasDisabledOnce = true;
		}
	}

	public void ToggleActive () {
		gameObject.SetActive(!gameObject.activeSelf);
	}
}
