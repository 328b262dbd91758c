/*
 * Moves along a BezierPath by stepping the inherited currentValue as a 0 to 1 parameter at
 * 1/pathDuration per second. It places the transform at path.GetPoint and can turn it to follow
 * the path direction. At either end the value is clamped, the direction reverses and onPointPass
 * fires; without backAndForth the vehicle also stops and onEnd fires. Crossing a segment boundary
 * between the ends also fires onPointPass, found by comparing lastCurrentValue with currentValue.
 */
using UnityEngine;
using UnityEngine.Events;
using MiniatureTools;

public class VehicleBezier : ValueBehaviour
{

	public BezierPath path;
	public bool isDriving = false;
	public float pathDuration = 2; //time in s

	public bool followRotation;
	
	bool goingForward = true;
	public bool backAndForth;

	[HideWhenTrue("backAndForth")]
	public bool increaseSpeedEveryPoint;

	public UnityEvent onPointPass;
	public UnityEvent onEnd;
	Transform myTransform;
	float startAngleRight;

	void Awake()
	{
		myTransform = transform;
	}

	void Start()
	{
		if(followRotation)
			startAngleRight = MiniatureTools.MathVector.ToAngle(myTransform.right);
	}

	// Update is called once per frame
	void Update()
	{
		if(!isDriving)
			return;

		float moveValue = Time.deltaTime / pathDuration;

		if(!backAndForth && increaseSpeedEveryPoint)
		{
			// The speed grows by 1.5 for each segment already passed. With 4 curves at 0.6,
			// floor(2.4) = 2, so the step is 2.25 times larger.
			moveValue *= Mathf.Pow(1.5f, Mathf.Floor(currentValue * path.CurveCount));
		}

		if(goingForward)
		{
			currentValue += moveValue;
		}
		else
		{
			currentValue -= moveValue;
		}

		if(currentValue >= 1f)
		{
			// Without backAndForth, goingForward stays false after stopping here, so restarting
			// drives backward unless SetPositionOnBezier resets it.
			goingForward = false;
			currentValue = 1;
			onPointPass.Invoke();

			if(!backAndForth)
			{
				isDriving = false;
				onEnd.Invoke();
			}
		}
		else if(currentValue <= 0)
		{
			goingForward = true;
			currentValue = 0;
			onPointPass.Invoke();

			if(!backAndForth)
			{
				isDriving = false;
				onEnd.Invoke();
			}
		}

		else if(lastCurrentValue > 0 && lastCurrentValue < 1 && Mathf.FloorToInt(lastCurrentValue * path.CurveCount) != Mathf.FloorToInt(currentValue * path.CurveCount))
		{
			onPointPass.Invoke();
		}

		myTransform.position = path.GetPoint(currentValue);
		if(followRotation)
		{
			float angle = startAngleRight + MiniatureTools.MathVector.ToAngle(path.GetDirection(currentValue));
			myTransform.rotation = Quaternion.AngleAxis(angle + 270, Vector3.forward);
		}
	}

	public void ToggleDriving(bool drive)
	{
		isDriving = drive;
	}

	public void SetPositionOnBezier(float position)
	{
		currentValue = Mathf.Clamp01(position);
		myTransform.position = path.GetPoint(currentValue);
		// Only without backAndForth is the direction reset to forward. In back-and-forth mode the
		// current direction is kept.
		if(!backAndForth)
			goingForward = true;
		
		if(followRotation)
		{
			float angle = startAngleRight + MiniatureTools.MathVector.ToAngle(path.GetDirection(currentValue));
			myTransform.rotation = Quaternion.AngleAxis(angle + 270, Vector3.forward);
		}
	}

	public void SetGoingForward(bool forward)
	{
		goingForward = forward;
	}

	public Vector2 GetMoveDirection()
	{
		// Returns the path tangent at the current value whatever goingForward is, so it does not
		// flip when driving backward.
		return (Vector2) path.GetDirection(currentValue);
	}
}
