/*
 * Spawns active copies of a template object at a fixed offset from this object and attaches each
 * copy to an Attachable. Spawning is limited by a cap on live copies and a minimum time between
 * spawns. The template can be hidden on Awake. Copies are counted in a list, and NotifyDestroy
 * removes entries from it to make room for new copies.
 */
using UnityEngine;
using System.Collections.Generic;
using MiniatureTools;

/// <summary>
/// Creates clones of an object at a set offset
/// </summary>
public class Creator : MonoBehaviour {
	public bool hideObjectToCreate = true;
	public GameObject objectToCreate;
	public int maxObjectCount = 3;
	public float cooldown = 1f;
	public Vector2 createPosition;
	public Attachable objectToAttachTo;

	private List<Transform> createdObjects = new List<Transform>();
	private float lastCreateTime;

	private void Awake() {
		if (!objectToAttachTo) {
			Debug.LogWarning("Missing attachable - " + name, gameObject);
			return;
		}
		if (!objectToCreate) {
			Debug.LogWarning("Missing the original object!", gameObject);
			return;
		}
		if (hideObjectToCreate) {
			objectToCreate.SetActive(false);
		}
	}

	/// <summary>
	/// Creates an object at the set position.
	/// </summary>
	public void CreateObject() {
		if (createdObjects.Count >= maxObjectCount) {
			return;
		}
		// lastCreateTime starts at 0, so with a cooldown of 1 no spawn succeeds before Time.time
		// reaches 1.
		if (Time.time < lastCreateTime + cooldown) {
			return;
		}
		lastCreateTime = Time.time;
		GameObject createObject = Instantiate(objectToCreate, transform.position + (Vector3)createPosition, Quaternion.identity);
		createObject.SetActive(true);
		createdObjects.Add(createObject.transform);
		objectToAttachTo.Attach(createObject.transform);
	}

	public void NotifyDestroy (Transform obj) {
		if (createdObjects.Contains(obj)) {
			createdObjects.Remove(obj);
		}
	}
}
