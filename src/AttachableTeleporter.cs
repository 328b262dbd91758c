/*
 * Moves each attached transform to an offset from this object's current position, then forwards it
 * to nextObjectToAttachTo.
 */
using UnityEngine;

using System.Collections;

public class AttachableTeleporter : Attachable {
	public bool teleportAfterRandomDelay = true;
	[HideWhenFalse("teleportAfterRandomDelay")]
	public float randomDelayMax = 10f;
	public Vector2 positionToTeleportTo;
	public Attachable nextObjectToAttachTo;

	void Start() {
		if (!nextObjectToAttachTo)
			Debug.LogWarning("no nextObjectToAttachTo!", gameObject);
	}
	
	/// <summary>
	/// With teleportAfterRandomDelay set, the move happens after a coroutine waits a random time
	/// between 0 and randomDelayMax seconds, e.g. 10 × 0.3 gives 3 seconds; otherwise it happens
	/// immediately.
	/// </summary>
	public void Teleport(Transform obj) {
		if (teleportAfterRandomDelay)
			StartCoroutine(WaitAndTeleport(randomDelayMax * Random.value, obj));
		else
			DoTeleport(obj);
	}
	
	void DoTeleport(Transform obj) {
		obj.transform.position = transform.position + (Vector3)positionToTeleportTo;
		if (nextObjectToAttachTo != null) {
			nextObjectToAttachTo.Attach(obj);
		}
	}
	
	public override void Attach(Transform obj) {
		Teleport(obj);
	}
	
	IEnumerator WaitAndTeleport(float wait, Transform obj) {
		yield return new WaitForSeconds(wait);
		DoTeleport(obj); 
	}
}
