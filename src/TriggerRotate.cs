using System;
using System.Collections;
using MiniatureTools;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Dial turned around Z by touch drag or gamepad stick. The angle is mapped to currentValue within
/// maxAngles around a centre.
/// </summary>
public class TriggerRotate : TriggerBehaviour
{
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
		// The range is centred on spriteAngle + 360 - maxAnglesBase and spans ±maxAngles/2.
		this.currentAngle = MathFloat.ClampAngle(this.currentAngle, 0.5f * -this.maxAngles, 0.5f * this.maxAngles, MathFloat.WrapAngle(this.spriteAngle + (360f - this.maxAnglesBase)));
		// Into the unwrapped window Update clamps in, so the first drag frame does not jump to a limit.
		this.currentAngle += 360f * Mathf.Round((this.spriteAngle + 360f - this.maxAnglesBase - this.currentAngle) / 360f);
		base.transform.rotation = Quaternion.AngleAxis(this.currentAngle, Vector3.forward);
		this.SetCurrentValueBasedOnRotation();
		if (this.sendValueOnEnable)
		{
			this.OnRotationChange.Invoke(this.currentValue);
		}
		this.input = ReInput.players.GetPlayer(0);
	}

	public override bool TriggerUp()
	{
		if (this.isDragging)
		{
			this.isDragging = false;
			// The Rotator is paused while dragging so the two don't both set the rotation.
			Rotator component = base.GetComponent<Rotator>();
			if (component)
			{
				component.enabled = true;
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
		this.isDragging = true;
		if (ApplicationManager.currentInputType == InputType.Controller)
		{
			this.touchDelta = new Vector2(this.input.GetAxis("Move Horizontal"), this.input.GetAxis("Move Vertical"));
			// Placeholder angle. Update overwrites it with the stick angle when the stick leaves
			// the dead zone.
			this.previousTouchAngle = -12345f;
			this.insideJoystickDeadzone = true;
		}
		else
		{
			this.touchStart = Inp.ut.firstPosition;
			this.touchDelta = Vector2.zero;
			// Angle from the dial centre to the touch point in world space, used as the baseline
			// for the drag.
			this.previousTouchAngle = MathVector.ToAngle(Inp.ut.To2DWorld(this.touchStart, 0f) - base.transform.position);
		}
		if (ApplicationManager.currentInputType == InputType.Controller)
		{
			CustomCursor.SetCursorVisible(false);
		}
		CameraControls.instance.WaitForInteraction();
		Rotator component = base.GetComponent<Rotator>();
		if (component)
		{
			component.enabled = false;
		}
		return false;
	}

	public override bool TriggerQuickTap()
	{
		if (!this.isWiggling)
		{
			base.StartCoroutine("AddDecayingWiggle");
			return true;
		}
		return false;
	}

	private void Update()
	{
		if (this.isDragging)
		{
			float num = 0f;
			if (ApplicationManager.currentInputType == InputType.Controller)
			{
				this.touchDelta = new Vector2(this.input.GetAxis("Move Horizontal"), this.input.GetAxis("Move Vertical"));
				// Stick dead zone of 0.3. Inside it both angles are 0, so the dial doesn't move.
				// On leaving it, the previous angle is set to the current one so the first frame
				// adds no jump.
				if (this.touchDelta.magnitude > 0.3f)
				{
					num = MathVector.ToAngle((Vector2)base.transform.position + this.touchDelta - (Vector2)base.transform.position);
					if (this.insideJoystickDeadzone)
					{
						this.insideJoystickDeadzone = false;
						this.previousTouchAngle = num;
					}
				}
				else
				{
					this.insideJoystickDeadzone = true;
					num = (this.previousTouchAngle = 0f);
				}
			}
			else
			{
				// Deltas accumulate, so the tracked point is always the start plus the total
				// movement.
				this.touchDelta += Inp.ut.firstDeltaPosition;
				num = MathVector.ToAngle(Inp.ut.To2DWorld(this.touchStart + this.touchDelta, 0f) - base.transform.position);
			}
			// Shortest signed step, so crossing 0/360 doesn't spin the dial: 350 to 10 gives +20.
			float num2 = Mathf.DeltaAngle(this.previousTouchAngle, num);
			this.previousTouchAngle = num;
			this.currentAngle += num2;
			// Limits in unwrapped degrees. With spriteAngle 0, maxAnglesBase 0 and maxAngles 90,
			// the centre is 360 and the limits are 315 and 405.
			float num3 = this.spriteAngle + (360f - this.maxAnglesBase) + 0.5f * this.maxAngles;
			float num4 = this.spriteAngle + (360f - this.maxAnglesBase) + -0.5f * this.maxAngles;
			if (this.currentAngle > num3)
			{
				this.currentAngle = num3;
			}
			if (this.currentAngle < num4)
			{
				this.currentAngle = num4;
			}
			this.currentAngle = MathFloat.ClampAngle(this.currentAngle, 0.5f * -this.maxAngles, 0.5f * this.maxAngles, MathFloat.WrapAngle(this.spriteAngle + (360f - this.maxAnglesBase)));
			base.transform.rotation = Quaternion.AngleAxis(this.currentAngle, Vector3.forward);
			this.SetCurrentValueBasedOnRotation();
		}
		if (this.isDragging || this.sendValueWhileReleased)
		{
			// sendValueChange sends the change against lastCurrentValue instead of the value.
			// sendValueWhileReleased sends every frame, even without a drag.
			this.OnRotationChange.Invoke((!this.sendValueChange) ? this.currentValue : (this.currentValue - this.lastCurrentValue));
		}
	}

	private void SetCurrentValueBasedOnRotation()
	{
		// Full circle: maxAnglesBase 0 with currentAngle 360 gives (720-180)/360*2-1-2 = 0. The
		// result is clamped to -1..1 and ignores centerIsZero.
		if (this.maxAngles == 360f)
		{
			float num = this.maxAnglesBase + 360f;
			float num2 = this.currentAngle + 360f;
			float num3 = num - this.maxAngles * 0.5f;
			this.currentValue = (num2 - num3) / this.maxAngles * 2f - 1f;
			this.currentValue = Mathf.Clamp(this.currentValue - 2f, -1f, 1f);
		}
		else
		{
			// Offset from the centre over half the range: with maxAngles 90, 45° past centre gives
			// 1. Without centerIsZero it is remapped to 0..1, with 0.5 at centre.
			this.currentValue = Mathf.DeltaAngle(MathFloat.WrapAngle(this.spriteAngle + (360f - this.maxAnglesBase)), this.currentAngle) / this.maxAngles * 2f;
			if (!this.centerIsZero)
			{
				this.currentValue = (this.currentValue + 1f) * 0.5f;
			}
		}
	}

	/// <summary>
	/// Tap wiggle: a temporary Rotator swings 10° over 0.15 s loops for 0.25 s, or until a drag
	/// starts. The rotation is then restored. isWiggling blocks overlapping wiggles.
	/// </summary>
	private IEnumerator AddDecayingWiggle()
	{
		this.isWiggling = true;
		Quaternion orgRot = base.gameObject.transform.rotation;
		Rotator rotator = base.gameObject.AddComponent<Rotator>();
		rotator.baseAngle = (rotator.spriteAngle = this.currentAngle % 360f);
		rotator.sineAngle = 10f;
		rotator.loopTime = 0.15f;
		rotator.clockwise = false;
		float wiggleLength = 0.25f;
		while (wiggleLength > 0f && !this.isDragging)
		{
			wiggleLength -= Time.deltaTime;
			yield return new WaitForSeconds(Time.deltaTime);
		}
		base.gameObject.transform.rotation = orgRot;
		UnityEngine.Object.Destroy(rotator);
		this.isWiggling = false;
		yield break;
	}

	private void OnDrawGizmosSelected()
	{
		Gizmos.color = Color.blue;
		Gizmos.DrawLine(base.transform.position, base.transform.TransformPoint(MathVector.ToVector3(this.spriteAngle) * 0.5f));
		Gizmos.color = Color.red;
		Gizmos.DrawLine(base.transform.position, base.transform.position + MathVector.ToVector3(this.maxAnglesBase) * 0.25f);
		if (this.maxAngles < 360f)
		{
			Gizmos.DrawLine(base.transform.position, base.transform.position + MathVector.ToVector3(this.maxAnglesBase + 0.5f * this.maxAngles) * 0.5f);
			Gizmos.DrawLine(base.transform.position, base.transform.position + MathVector.ToVector3(this.maxAnglesBase - 0.5f * this.maxAngles) * 0.5f);
		}
		else
		{
			Gizmos.DrawWireSphere(base.transform.position, 0.25f);
		}
	}
}
