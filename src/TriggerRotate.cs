/*
 * Lets the player turn an object about the Z axis by dragging with touch or mouse or with the
 * joystick. The turn stays inside a window of maxAngles centred on spriteAngle + 360 -
 * maxAnglesBase. TriggerDown starts a drag and disables any Rotator. Update adds each frame's
 * change in pointer angle to currentAngle, clamps it and maps it to currentValue, and TriggerUp
 * ends the drag. A quick tap instead wiggles the object through a temporary Rotator.
 */
using System;
using System.Collections;
using MiniatureTools;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

public class TriggerRotate : TriggerBehaviour
{
	/// <summary>
	/// True while the stick is below 0.3 magnitude. Leaving the deadzone resets previousTouchAngle,
	/// so that first frame adds no rotation.
	/// </summary>
	private bool insideJoystickDeadzone = true;

	[Range(0f, 360f)]
	public float spriteAngle;

	[Range(10f, 360f)]
	public float maxAngles = 90f;

	[Range(0f, 360f)]
	public float maxAnglesBase;

	private float currentAngle;

	private bool isDragging = false;

	private bool isWiggling;

	private Vector2 touchStart = Vector2.zero;

	private Vector2 touchDelta = Vector2.zero;

	private float previousTouchAngle;

	public bool centerIsZero;

	public bool sendValueWhileReleased;

	public bool sendValueOnEnable;

	public bool sendValueChange;

	public ValueBehaviour.SendValueEvent OnRotationChange;

	private Rewired.Player input;

	private void Start()
	{
		currentAngle = MathFloat.ClampAngle(currentAngle, 0.5f * -maxAngles, 0.5f * maxAngles, MathFloat.WrapAngle(spriteAngle + (360f - maxAnglesBase)));
		// Into the unwrapped window Update clamps in, so the first drag frame does not jump to a limit.
		currentAngle += 360f * Mathf.Round((spriteAngle + 360f - maxAnglesBase - currentAngle) / 360f);
		transform.rotation = Quaternion.AngleAxis(currentAngle, Vector3.forward);
		SetCurrentValueBasedOnRotation();
		if (sendValueOnEnable)
		{
			OnRotationChange.Invoke(currentValue);
		}
		input = ReInput.players.GetPlayer(0);
	}

	public override bool TriggerUp()
	{
		if (isDragging)
		{
			isDragging = false;
			Rotator rotator = GetComponent<Rotator>();
			if (rotator)
			{
				rotator.enabled = true;
			}
			if (ApplicationManager.currentInputType == InputType.Controller)
			{
				CustomCursor.SetCursorVisible(true);
			}
			return true;
		}
		return false;
	}

	public override bool TriggerDown()
	{
		isDragging = true;
		if (ApplicationManager.currentInputType == InputType.Controller)
		{
			touchDelta = new Vector2(input.GetAxis("Move Horizontal"), input.GetAxis("Move Vertical"));
			previousTouchAngle = -12345f;
			insideJoystickDeadzone = true;
		}
		else
		{
			touchStart = Inp.ut.firstPosition;
			touchDelta = Vector2.zero;
			// The pointer's starting angle around the object, so the first Update step measures
			// from the press point.
			previousTouchAngle = MathVector.ToAngle(Inp.ut.To2DWorld(touchStart, 0f) - transform.position);
		}
		if (ApplicationManager.currentInputType == InputType.Controller)
		{
			CustomCursor.SetCursorVisible(false);
		}
		CameraControls.instance.WaitForInteraction();
		Rotator rotator = GetComponent<Rotator>();
		if (rotator)
		{
			rotator.enabled = false;
		}
		// Returns false although the drag has begun; TriggerUp returns true when it ends.
		return false;
	}

	public override bool TriggerQuickTap()
	{
		if (!isWiggling)
		{
			StartCoroutine("AddDecayingWiggle");
			return true;
		}
		return false;
	}

	private void Update()
	{
		if (isDragging)
		{
			float touchAngle = 0f;
			if (ApplicationManager.currentInputType == InputType.Controller)
			{
				touchDelta = new Vector2(input.GetAxis("Move Horizontal"), input.GetAxis("Move Vertical"));
				if (touchDelta.magnitude > 0.3f)
				{
					// The position terms cancel, so this is the angle of the stick vector itself.
					touchAngle = MathVector.ToAngle((Vector2)transform.position + touchDelta - (Vector2)transform.position);
					if (insideJoystickDeadzone)
					{
						insideJoystickDeadzone = false;
						previousTouchAngle = touchAngle;
					}
				}
				else
				{
					// Inside the deadzone both angles are 0, so the step is 0 and the rotation
					// holds.
					insideJoystickDeadzone = true;
					previousTouchAngle = 0f;
					touchAngle = 0f;
				}
			}
			else
			{
				// Screen deltas build up from touchStart, rebuilding the current pointer position
				// each frame.
				touchDelta += Inp.ut.firstDeltaPosition;
				touchAngle = MathVector.ToAngle(Inp.ut.To2DWorld(touchStart + touchDelta, 0f) - transform.position);
			}
			// DeltaAngle gives the shortest signed difference, from -180 to 180, so crossing 0/360
			// does not jump the rotation.
			float angleStep = Mathf.DeltaAngle(previousTouchAngle, touchAngle);
			previousTouchAngle = touchAngle;
			currentAngle += angleStep;
			// Example: spriteAngle 0, maxAnglesBase 0, maxAngles 90 give a centre of 360 and
			// limits 315 to 405.
			float upperLimit = spriteAngle + (360f - maxAnglesBase) + 0.5f * maxAngles;
			float lowerLimit = spriteAngle + (360f - maxAnglesBase) + -0.5f * maxAngles;
			if (currentAngle > upperLimit)
			{
				currentAngle = upperLimit;
			}
			if (currentAngle < lowerLimit)
			{
				currentAngle = lowerLimit;
			}
			currentAngle = MathFloat.ClampAngle(currentAngle, 0.5f * -maxAngles, 0.5f * maxAngles, MathFloat.WrapAngle(spriteAngle + (360f - maxAnglesBase)));
			transform.rotation = Quaternion.AngleAxis(currentAngle, Vector3.forward);
			SetCurrentValueBasedOnRotation();
		}
		if (isDragging || sendValueWhileReleased)
		{
			// With sendValueChange this sends the change from lastCurrentValue instead of the
			// absolute value.
			OnRotationChange.Invoke(sendValueChange ? currentValue - lastCurrentValue : currentValue);
		}
	}

	private void SetCurrentValueBasedOnRotation()
	{
		// Full-circle example: base 0, so rangeStart is 180. currentAngle 360 gives
		// (720-180)/360*2-1 = 2, and 2 - 2 = 0. currentAngle 540 gives 3 - 2 = 1.
		if (maxAngles == 360f)
		{
			float unwrappedBase = maxAnglesBase + 360f;
			float unwrappedAngle = currentAngle + 360f;
			float rangeStart = unwrappedBase - maxAngles * 0.5f;
			currentValue = (unwrappedAngle - rangeStart) / maxAngles * 2f - 1f;
			currentValue = Mathf.Clamp(currentValue - 2f, -1f, 1f);
		}
		else
		{
			// Example: centre 360, maxAngles 90. At currentAngle 405 the offset is 45, giving
			// 45/90*2 = 1. At 315 it gives -1, which becomes 0 without centerIsZero.
			currentValue = Mathf.DeltaAngle(MathFloat.WrapAngle(spriteAngle + (360f - maxAnglesBase)), currentAngle) / maxAngles * 2f;
			if (!centerIsZero)
			{
				currentValue = (currentValue + 1f) * 0.5f;
			}
		}
	}

	private IEnumerator AddDecayingWiggle()
	{
		isWiggling = true;
		Quaternion orgRot = gameObject.transform.rotation;
		Rotator rotator = gameObject.AddComponent<Rotator>();
		// The Rotator starts at the current angle, so the wiggle swings about the present
		// rotation.
		rotator.spriteAngle = currentAngle % 360f;
		rotator.baseAngle = rotator.spriteAngle;
		rotator.sineAngle = 10f;
		rotator.loopTime = 0.15f;
		rotator.clockwise = false;
		float wiggleLength = 0.25f;
		// Runs about 0.25 s, or stops at once when a drag begins. The stored rotation is then
		// restored and the Rotator removed.
		while (wiggleLength > 0f && !isDragging)
		{
			wiggleLength -= Time.deltaTime;
			yield return new WaitForSeconds(Time.deltaTime);
		}
		gameObject.transform.rotation = orgRot;
		Destroy(rotator);
		isWiggling = false;
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.blue;
		// Blue shows spriteAngle in local space. Red shows maxAnglesBase and, below a full circle,
		// the two limits in world space.
		Gizmos.DrawLine(transform.position, transform.TransformPoint(MathVector.ToVector3(spriteAngle) * 0.5f));
		Gizmos.color = Color.red;
		Gizmos.DrawLine(transform.position, transform.position + MathVector.ToVector3(maxAnglesBase) * 0.25f);
		if (maxAngles < 360f)
		{
			Gizmos.DrawLine(transform.position, transform.position + MathVector.ToVector3(maxAnglesBase + 0.5f * maxAngles) * 0.5f);
			Gizmos.DrawLine(transform.position, transform.position + MathVector.ToVector3(maxAnglesBase - 0.5f * maxAngles) * 0.5f);
		}
		else
		{
			Gizmos.DrawWireSphere(transform.position, 0.25f);
		}
	}
}
