/*
 * A walker that reports the end of each path to its current LinePathSelector before the base
 * end-of-path handling runs.
 */
using UnityEngine;

public class CharacterWalkerRedirectable : CharacterWalker {
	public LinePathSelector currentSelector;
	[System.NonSerialized]
	public bool walkingForward = true;

	void Start () {
		if (currentSelector == null) {
			Debug.LogWarning("This Redirectable walker doesn't have a selector!", gameObject);
		}
	}

	protected override void OnPathEnd () {
		if (currentSelector != null) {
			currentSelector.ArrivedAtEnd (this);
		}
		base.OnPathEnd ();
	}
}
