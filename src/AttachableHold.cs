/*
 * Queues attached transforms and passes them on one at a time, oldest first, to nextAttachable,
 * either at once when pushOnAttach is set or whenever Push is called.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttachableHold : Attachable {

	public Attachable nextAttachable;
	public bool pushOnAttach;
	public Transform[] load;

	List<Transform> heldTransforms = new List<Transform>(2);

	void Awake() {
		heldTransforms.AddRange(load);
		load = null;
	}

	public override void Attach(Transform obj) {
		heldTransforms.Add(obj);
		if (pushOnAttach) {
			Push();
		}
	}
	
	public void Push() {
		if (heldTransforms.Count > 0) {
			nextAttachable.Attach(heldTransforms[0]);
			heldTransforms.RemoveAt(0);
		}
	}

}
