/*
 * Moves the object in a straight line at an angle until it has covered travelDistance, then jumps
 * back to where it began and repeats; currentValue gives progress from 0 to 1. onStart fires when
 * a run begins from zero distance, and onEnd fires when a run completes. A random pause drawn from
 * timeAfterLoop can come before the first run, and it follows each run when its upper bound is
 * positive.
 */
using MiniatureTools;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.Serialization;

public class MovementLoop : ValueBehaviour {
	public float speed = 0.5f;
	private float speedMultiplier = 1f;
	[Range(0f,360f)]
	public float direction;
	[FormerlySerializedAs("dieDistance")]
	public float travelDistance = 1f;
	private float currentDistance;
	[MinMax( 0f, 30f )]
	public Vector2 timeAfterLoop = Vector2.zero;
	/// <summary>
	/// adds a delay on start
	/// </summary>
	public bool randomOffsetOnStart;
	private float startTime;
	private Transform myTransform;

	public UnityEvent onStart = new UnityEvent();
	public UnityEvent onEnd = new UnityEvent();

	private void Awake() {
		myTransform = transform;
	}

	private void Start () {
		if (randomOffsetOnStart) {
			startTime = Time.time + timeAfterLoop.x + ((timeAfterLoop.y - timeAfterLoop.x) * Random.value);
		}
	}

	private void Update() {
		if (Time.time < startTime || currentDistance >= travelDistance || speed == 0f || speedMultiplier == 0f) {
			return;
		}
		if (currentDistance == 0f) {
			onStart.Invoke();
		}
		float deltaDist = Time.deltaTime * speed * speedMultiplier;
		currentDistance += deltaDist;

		currentValue = currentDistance / travelDistance;

		myTransform.Translate(deltaDist * MathVector.ToVector3(direction));
		if (currentDistance >= travelDistance) {
			onEnd.Invoke();
			// Undoing the whole covered distance, including the last frame's overshoot, returns
			// the object exactly to the start of the run.
			myTransform.Translate(-currentDistance * MathVector.ToVector3(direction));
			currentDistance = 0f;
			currentValue = 0f;
			if (timeAfterLoop.y > 0f) {
				startTime = Time.time + timeAfterLoop.x + ((timeAfterLoop.y - timeAfterLoop.x) * Random.value);
			}
		}
	}

	public void SetSpeedMultiplier (float m) {
		speedMultiplier = m;
	}

	public void SelfDestruct () {
		Destroy(gameObject);
	}

	private void OnDrawGizmosSelected () {
		Gizmos.color = Color.blue;
		Gizmos.DrawLine (transform.position, transform.position + transform.TransformDirection(MathVector.ToVector3 (direction)) * travelDistance);
	}
}
