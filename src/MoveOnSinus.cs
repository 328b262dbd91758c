/*
 * Oscillates the object's local position along a line at a given angle, following the sine of a
 * phase that cycles from 0 to 1 once per loopTime seconds. Start sets the phase, can randomize it
 * and the loop time, and applies the matching initial displacement. Each Update then adds only the
 * change in sine since the previous frame, which lets moveRelative build on the current position.
 * The sprite can flip for the half cycle between phases 0.25 and 0.75.
 */
using UnityEngine;
using MiniatureTools;
using UnityEngine.Serialization;

/// <summary>
/// Opportunistic lerp using sin. Creates exciting smooth lerping.
/// </summary>
public class MoveOnSinus : ValueBehaviour {
	[FormerlySerializedAs("speed")]
	public float loopTime = 3f;
	[Range(0f,360f)]
	public float angle;
	public float height = .02f;
	private Vector3 dir;
	[Range(0f,1f)]
	public float startOffset;
	public bool addRandomOffset = true;
	public bool flipSpriteOnEnds;
	public bool moveRelative;
	//cache to flip
	private SpriteRenderer sr;
	private bool flippedOnStart;
	private Vector3 up;
	private Vector3 down;
	private Transform myTransform;
	private Vector3 localPosition;
	private float speedMultiplier = 1f;


	private void Awake () {
		myTransform = transform;
	}

	private void Start () {
		localPosition = myTransform.localPosition;
		currentValue += startOffset;
		// The displacement is dir times the sine, so it swings between +dir and -dir, the same
		// ends the gizmo draws.
		dir = MathVector.ToVector3 (angle) * (height / 2f);
		if (addRandomOffset) {
			currentValue = Random.value;
			loopTime *= Random.Range(0.8f,1.2f);
		}
		float result = Mathf.Sin(currentValue * Mathf.PI * 2f);
		// Offsets the start to match the start or random phase, because Update applies only changes
		// in the sine.
		localPosition = new Vector3(localPosition.x + dir.x * result,localPosition.y + dir.y * result,0f);
		myTransform.localPosition = localPosition;
		if (flipSpriteOnEnds) {
			sr = GetComponent<SpriteRenderer>();
			flippedOnStart = sr.flipX;
		}
	}

	private void Update () {
		if (speedMultiplier == 0f) {
			return;
		}
		float current = currentValue;
		float end = currentValue;
		end += Time.deltaTime * (1f / loopTime) * speedMultiplier;
		if (end > 1f) {
			// Wraps the phase; for example, 0.98 plus 0.05 becomes 0.03. The sine difference stays
			// correct because sine repeats every full cycle.
			end--;
		}
		if (flipSpriteOnEnds) {
			if (end > 0.25f && end < 0.75f && sr.flipX == flippedOnStart) {
				sr.flipX = !flippedOnStart;
			}
			else if ((end < 0.25f || end > 0.75f) && sr.flipX != flippedOnStart){
				sr.flipX = flippedOnStart;
			}
		}
		float deltaVal = Mathf.Sin(end * Mathf.PI * 2f) - Mathf.Sin(current * Mathf.PI * 2f);
		//sometimes we want to move relative as parent moves
		if (moveRelative) {
			localPosition = myTransform.localPosition;
		}
		localPosition = new Vector3(localPosition.x + dir.x * deltaVal,localPosition.y + dir.y * deltaVal,0f);
		myTransform.localPosition = localPosition;
		currentValue = end;
	}

	public void SetSpeedMultiplier (float mult) {
		speedMultiplier = Mathf.Clamp01(mult);
	}
	public void SetSpeedMultiplierInverted (float mult) {
		speedMultiplier = 1f - Mathf.Clamp01(mult);
	}

	private void OnDrawGizmosSelected () {
		Gizmos.color = Color.blue;
		Gizmos.DrawLine (transform.position + MathVector.ToVector3 (angle) * (height / 2f), transform.position - MathVector.ToVector3 (angle) * (height / 2f));
	}
}
