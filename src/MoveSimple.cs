/*
 * Translates the object every frame along direction at speed per second, in local axes, because
 * Translate defaults to Space.Self.
 */
using UnityEngine;

public class MoveSimple : MonoBehaviour {
	public float speed = 0.5f;
	public Vector3 direction = Vector3.up;

	private Transform myTransform;

	private void Awake() {
		myTransform = transform;
	}

	private void Update() {
		myTransform.Translate (direction * speed * Time.deltaTime);
	}
}
