/*
 * Links this object's position to others in LateUpdate: it can follow meFollowObject and be
 * followed by objectToFollowMe, and both links use one stored offset. SetOffsetToCurrent captures
 * the offset from meFollowObject if set, otherwise from objectToFollowMe. Detach drops both links.
 */
using UnityEngine;
using UnityEngine.Events;

public class PositionFollow : MonoBehaviour {
	private Transform myTransform;
	public Transform meFollowObject;
	public Transform objectToFollowMe;
	public bool maintainOffset;
	private Vector3 offset = Vector3.zero;

	private void Awake () {
		myTransform = transform;
		if (maintainOffset) {
			SetOffsetToCurrent();
		}
	}

	public void SetOffsetToCurrent () {
		if (meFollowObject) {
			offset = meFollowObject.position - myTransform.position;
		}
		else {
			offset = myTransform.position - objectToFollowMe.position;
		}
	}

	private void LateUpdate () {
		if (meFollowObject != null) {
			// Subtracting the offset keeps the captured gap; for example, a target at (3,0) with
			// offset (1,0) places this object at (2,0).
			myTransform.position = meFollowObject.position - offset;
		}
		if (objectToFollowMe != null) {
			objectToFollowMe.position = myTransform.position - offset;
		}
	}

	/// <summary>
	/// Detaches everything
	/// </summary>
	public void Detach () {
		meFollowObject = null;
		objectToFollowMe = null;
	}

	public void SetMeFollowObject (Transform objectToFollow) {
		meFollowObject = objectToFollow;
	}

	public void SetObjectToFollowMe (Transform objectToFollow) {
		objectToFollowMe = objectToFollow;
	}
}
