/*
 * Plays the named Animator state in Awake unless the name is empty.
 */
using UnityEngine;

public class PlayAnimatorState : MonoBehaviour {
	public string animationState = "";

	private void Awake() {
		if (animationState != "") {
			GetComponent<Animator>().Play(animationState);
		}
	}
}
