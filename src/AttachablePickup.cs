/*
 * Acts as a carrier that collects queued transforms at one spot and delivers them at another.
 * Attach only queues a transform and skips duplicates. Each frame, Update checks whether the
 * carrier is empty and within 0.2 units of the pickup spot; if so, it parents the first waiting
 * transform to itself. When the carrier holds something and is within 0.2 units of the drop spot,
 * Update unparents it and passes it to attachableAfterGreen. Both spots are offsets from the
 * carrier's position at Start and stay fixed in world space from then on.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttachablePickup : Attachable {

	public Vector2 redPickupLocation;
	public Vector2 greenDropLocation;
	public Attachable attachableAfterGreen;

	public Transform carryingObject;
	SpriteRenderer carryingSpriteRenderer;

	public bool sortOnPickup;
	[HideWhenFalse("sortOnPickup")]
	public bool pullOnSort = true;

	public List<Transform> waitingLoad = new List<Transform>();
	public Sound loadSound;

	Vector2 objectPickupWorld;
	Vector2 objectDropWorld;

	SpriteRenderer spriteRenderer;

	void Awake() {
		spriteRenderer = GetComponent<SpriteRenderer>();
	}

	void Start() {
		if (!attachableAfterGreen)
			Debug.LogWarning("Missing attachable after green!", gameObject);
		objectPickupWorld = redPickupLocation + (Vector2)transform.position;
		objectDropWorld = greenDropLocation + (Vector2)transform.position;
		if (carryingObject != null) {
			carryingObject.parent = transform;
			if (sortOnPickup)
				SortLoad();
		}
	}

	void Update() {
		if ((waitingLoad.Count > 0) && 
			(carryingObject == null) && 
			(Vector2.Distance(transform.position, objectPickupWorld) < 0.2f)) {
			carryingObject = waitingLoad[0];
			carryingObject.SetParent(transform);
			loadSound.PlayInWorld(transform.position);
			if (sortOnPickup)
				SortLoad();
			waitingLoad.Remove(waitingLoad[0]);
		}
		if ((carryingObject != null) && (Vector2.Distance(transform.position, objectDropWorld) < 0.2f)) {
			loadSound.PlayInWorld(transform.position);
			Detach();
		}
	}

	public override void Attach(Transform obj) {
		if (!waitingLoad.Contains(obj))
			waitingLoad.Add(obj);
	}

	public void Detach() {
		if (carryingObject != null) {
			carryingObject.parent = null;
			if (attachableAfterGreen != null)
				attachableAfterGreen.Attach(carryingObject);
		}
		carryingObject = null;
		carryingSpriteRenderer = null;
	}

	/// <summary>
	/// Puts the carried sprite one sorting step in front of the carrier when pullOnSort is set,
	/// otherwise one step behind; e.g. carrier order 5 gives 6 or 4.
	/// </summary>
	public void SortLoad() {
		if (carryingObject == null)
			return;
		if (carryingSpriteRenderer == null)
			carryingSpriteRenderer = carryingObject.GetComponent<SpriteRenderer>();
		if (carryingSpriteRenderer != null) {
			if (pullOnSort)
				carryingSpriteRenderer.sortingOrder = spriteRenderer.sortingOrder + 1;
			else
				carryingSpriteRenderer.sortingOrder = spriteRenderer.sortingOrder - 1;
		}
	}
}
