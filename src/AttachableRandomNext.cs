/*
 * Forwards each attached transform to one entry of objectsToAttachTo picked uniformly at random,
 * or drops it while disabled.
 */
using UnityEngine;

public class AttachableRandomNext : Attachable {

	public Attachable[] objectsToAttachTo;

	void Start() {
		if (objectsToAttachTo.Length == 0)
			Debug.LogWarning("Missing any attachable!", gameObject);
	}

	public override void Attach(Transform obj) {
		if (enabled)
			objectsToAttachTo[Random.Range(0, objectsToAttachTo.Length)].Attach(obj);
	}
}
