/*
 * Defines a straight segment between two points given relative to this object and moves positions
 * along it. Awake caches the world-space endpoints, the lower-to-higher vector and its direction,
 * and whether the segment is mostly horizontal. During play the cached endpoints are used; outside
 * play the endpoints follow the transform live. GetNextPosition steps a position along the
 * direction each frame and reports arrival at the end chosen by the sign of speed.
 */
using UnityEngine;
using MiniatureTools;

public class LinePath : MonoBehaviour {
	public Vector2 lowerPoint = new Vector2(0f,-0.5f);
	public Vector2 higherPoint = new Vector2(0f,0.5f);
	public float speedMultiplier = 1f;
	private float originalSpeedMultiplier = 1f;

	private Vector2 _higherPointWorldSpace;
	public Vector2 higherPointWorldSpace {
		get {
			if (applicationPlaying) {
				return _higherPointWorldSpace;
			}
			return new Vector2(higherPoint.x + transform.position.x,higherPoint.y + transform.position.y);
		}
	}
	private Vector2 _lowerPointWorldSpace;
	public Vector2 lowerPointWorldSpace {
		get {
			if (applicationPlaying) {
				return _lowerPointWorldSpace;
			}
			return new Vector2(lowerPoint.x + transform.position.x,lowerPoint.y + transform.position.y);
		}
	}

	[System.NonSerialized]
	public bool isHorizontal = true;
	private bool applicationPlaying;

	[System.NonSerialized]
	public Vector3 lowerToHigher;
	private Vector3 dirLowerToHigher;

	void Awake () {
		applicationPlaying = true;
		_higherPointWorldSpace = higherPoint + (Vector2)transform.position;
		_lowerPointWorldSpace = lowerPoint + (Vector2)transform.position;
		lowerToHigher = higherPoint - lowerPoint;
		dirLowerToHigher = lowerToHigher.normalized;
		if (Mathf.Abs(lowerToHigher.x) > Mathf.Abs(lowerToHigher.y)) {
			isHorizontal = true;
		}
		else {
			isHorizontal = false;
		}
		originalSpeedMultiplier = speedMultiplier;
	}

	public bool GetNextPosition (ref Vector3 position, float speed) {
		float deltaSpeed = speed * speedMultiplier * Time.deltaTime;
		//Set new Position, make sure it stays at 0 Z axis position
		position = new Vector3 (position.x + dirLowerToHigher.x * deltaSpeed,position.y + dirLowerToHigher.y * deltaSpeed, 0f);
		Vector2 endPoint = speed > 0 ? higherPointWorldSpace : lowerPointWorldSpace;
		// Arrival is detected when projecting the new position onto the segment clamps exactly to
		// the target endpoint, which means the step reached or passed it.
		if (MathVector.ClosestPointOnLineSegment(lowerPointWorldSpace,higherPointWorldSpace,(Vector2)position) == endPoint) {
			return true;
		}
		return false;
	}

	public void SetSpeedMultiplier (float newSpeedMultiplier) {
		speedMultiplier = newSpeedMultiplier;
	}

	public void ResetSpeedMultiplier () {
		speedMultiplier = originalSpeedMultiplier;
	}
}
