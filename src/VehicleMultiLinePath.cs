/*
 * Drives a transform across a chain of LinePaths. It keeps a fixed offset between the transform
 * and the nearest point on the line it started closest to. Each frame the offset position is
 * advanced on the current line. When that line reports its end, the index moves down for positive
 * speed or up for negative speed, and running past the last line in that direction counts as the
 * end. At the end the vehicle stops, or with loop it jumps back by the summed line vectors, after
 * a random pause if maxPauseTime is positive. onPass fires between lines and onEnd at the end.
 */
using UnityEngine;
using UnityEngine.Events;
using MiniatureTools;

using System.Collections;

public class VehicleMultiLinePath : MonoBehaviour
{

	public MultiLinePath multiLinePath;
	public bool drive = true;
	public float speed = 1f;
	float multiplier = 1f;

	int currentPathId;
	Vector3 offsetToLine = Vector3.zero;
	public bool loop;
	[HideWhenFalse("loop")]
	public float maxPauseTime;


	public UnityEvent onPass, onEnd;

	Transform myTransform;

	void Awake()
	{
		myTransform = transform;
	}

	void Start()
	{
		if(multiLinePath == null || multiLinePath.linePaths.Count == 0)
		{
			Debug.LogError("This VehicleMultiLinePath doesn't have any paths!", gameObject);
			enabled = false;
			return;
		}

		DetermineOffsetToLine();
	}

	void Update()
	{
		// multiLinePath can be swapped through SetPathAndTeleport, so it is checked again every
		// frame.
		if(!drive || speed == 0 || multiplier == 0 || multiLinePath == null || multiLinePath.linePaths.Count == 0)
			return;

		// Shifts the position onto the line. The same offset is removed after the move, so the
		// transform keeps its starting distance from the lines.
		Vector3 newPos = myTransform.position + offsetToLine;

		float moveValue = speed * multiplier;
		if(multiLinePath.linePaths[currentPathId].GetNextPosition(ref newPos, moveValue))
		{
			myTransform.position = newPos - offsetToLine;

			bool end = false;
			// Positive speed walks the index downward. With three lines, starting at 2 goes 2, 1,
			// 0, then ends and resets the index to 2.
			if(speed > 0)
			{
				if(currentPathId > 0)
					currentPathId --;
				else
				{
					currentPathId = multiLinePath.linePaths.Count - 1;
					end = true;
				}
			}
			else
			{
				if(currentPathId + 1 < multiLinePath.linePaths.Count)
					currentPathId ++;
				else
				{
					currentPathId = 0;
					end = true;
				}
			}

			if(end)
			{
				if(loop)
				{
					// A maxPauseTime of 0 or less jumps back at once with no pause.
					if(maxPauseTime > 0)
						StartCoroutine(WaitAndTeleport(Random.value * maxPauseTime));
					else
						TeleportToStart();
				}
				else
				{
					drive = false;
				}

				onEnd.Invoke();
			}
			else
			{
				onPass.Invoke();
			}
		}
		else
		{
			myTransform.position = newPos - offsetToLine;
		}
	}

	void DetermineOffsetToLine()
	{
		float closestDist = Mathf.Infinity;
		for(int i = 0; i < multiLinePath.linePaths.Count; i++)
		{
			// The nearest point over every segment decides both the starting line and the offset.
			// When two distances are equal, the earlier line is kept.
			Vector3 offset = MathVector.ToVector3(MathVector.ClosestPointOnLineSegment(multiLinePath.linePaths[i].lowerPointWorldSpace, multiLinePath.linePaths[i].higherPointWorldSpace, (Vector2) myTransform.position)) - myTransform.position;
			float m = offset.magnitude;
			if(m < closestDist)
			{
				closestDist = m;
				offsetToLine = offset;
				currentPathId = i;
			}
		}
	}

	void TeleportToStart()
	{
		Vector3 add = Vector3.zero;
		for(int i = 0; i < multiLinePath.linePaths.Count; i++)
		{
			add += multiLinePath.linePaths[i].lowerToHigher;
		}

		if(speed > 0)
			add *= -1f;

		myTransform.Translate(add, Space.Self);

		if(speed > 0)
		{
			// The index goes back to the first line for the current direction of travel.
			currentPathId = multiLinePath.linePaths.Count - 1;
		}
		else
		{
			currentPathId = 0;
		}
	}

	IEnumerator WaitAndTeleport(float waitTime)
	{
		float origSpeed = speed;
		speed = 0;
		yield return new WaitForSeconds(waitTime);
		speed = origSpeed;

		TeleportToStart();
	}

	public void SetDrive(bool d)
	{
		drive = d;
	}

	public void SetSpeedMultiplier(float m)
	{
		multiplier = m;
	}

	public void FlipSprite()
	{
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		sr.flipX = !sr.flipX;
	}

	public void SetPathAndTeleport(MultiLinePath newPath)
	{
		multiLinePath = newPath;

		if(speed > 0)
		{
			myTransform.position = multiLinePath.linePaths[0].lowerPointWorldSpace;
		}
		else
		{
			myTransform.position = multiLinePath.linePaths[0].higherPointWorldSpace;
		}
		currentPathId = 0;
		offsetToLine = Vector3.zero;
	}

	public Vector2 GetMoveDirection()
	{
		// The sign of speed turns the current line's unit vector into the direction of travel.
		return (Vector2) (Mathf.Sign (speed) * multiLinePath.linePaths[currentPathId].lowerToHigher.normalized);
	}
}
