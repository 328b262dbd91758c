/*
 * Hands each attached transform to the onAttach listeners; ParentObjectToThisTransform is a
 * ready-made listener that reparents it here.
 */
using UnityEngine;
using UnityEngine.Events;

public class AttachableEvent : Attachable {
	[System.Serializable]
	public class SendTransformEvent : UnityEvent<Transform> { }
	public SendTransformEvent onAttach;
	public override void Attach(Transform obj) {
		onAttach.Invoke(obj);
	}
	public void ParentObjectToThisTransform(Transform obj) {
		obj.SetParent(this.transform);
	}
}
