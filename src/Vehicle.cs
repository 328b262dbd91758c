/*
 * Drives a transform along a LinePath each frame, and the sign of speed sets the direction. When
 * GetNextPosition reports an end, the vehicle either reverses (backAndForth) or jumps back by the
 * path's lowerToHigher vector. Either can wait first for a random pause of up to maxPauseTime,
 * with speed held at 0. With backAndForthOnce, the first end reverses and the second end stops
 * driving, and onEnd fires only at that second end.
 */
using UnityEngine;
using UnityEngine.Events;

using System.Collections;

public class Vehicle : MonoBehaviour
{

	public LinePath path;
	public bool isDriving = true;
	public float speed = 1f;
	float multiplier = 1f;

	public bool pauseAtEnd;
	[HideWhenFalse("pauseAtEnd")]
	public float maxPauseTime = 10f;

	public bool backAndForth;
	[HideWhenFalse("backAndForth")]
	public bool backAndForthOnce;
	bool wentForth;

	public UnityEvent onEnd;

	Transform myTransform;

	void Awake()
	{
		myTransform = transform;
	}

	void Start()
	{
		if(path == null)
		{
			Debug.LogError("This Vehicle doesn't have a path!", gameObject);
			enabled = false;
			return;
		}
	}

	void Update()
	{
		// During a pause the coroutines hold speed at 0, so this early return also skips the pause
		// frames.
		if(!isDriving || speed == 0 || multiplier == 0)
			return;

		Vector3 newPos = myTransform.position;

		float moveValue = speed * multiplier;
		// newPos is updated in place on every call, and a true result is treated as reaching an
		// end of the path.
		if(path.GetNextPosition(ref newPos, moveValue))
		{
			myTransform.position = newPos;

			if(backAndForth)
			{
				if(backAndForthOnce && wentForth)
				{
					isDriving = false;
					wentForth = false;

					// The speed is reversed even though driving stops, so a restart heads back the
					// other way. wentForth is already cleared for the next trip.
					speed = -speed;
					onEnd.Invoke();
					return;
				}
				else
				{
					if(pauseAtEnd)
						StartCoroutine(WaitAndGoBack(Random.value * maxPauseTime));
					else
						speed = -speed;
				}

				if(backAndForthOnce)
					wentForth = true;
				else
					onEnd.Invoke();

			}
			else
			{
				if(pauseAtEnd)
					StartCoroutine(WaitAndTeleport(Random.value * maxPauseTime));
				else
					TeleportToStart();

				onEnd.Invoke();
			}
		}
		else
		{
			myTransform.position = newPos;
		}
	}

	void TeleportToStart()
	{
		if(speed > 0)
		{
			// Moves in local space against the direction of travel by one path length. Positive
			// speed moves by -lowerToHigher.
			myTransform.Translate(-path.lowerToHigher, Space.Self);
		}
		else
		{
			myTransform.Translate(path.lowerToHigher, Space.Self);
		}
	}

	public void ToggleDriving(bool drive)
	{
		isDriving = drive;
	}

	public void SetSpeedMultiplier(float m)
	{
		multiplier = m;
	}


	IEnumerator WaitAndTeleport(float waitTime)
	{
		float origSpeed = speed;
		speed = 0;
		yield return new WaitForSeconds(waitTime);
		speed = origSpeed;

		TeleportToStart();
	}

	IEnumerator WaitAndGoBack(float waitTime)
	{
		float origSpeed = speed;
		speed = 0;
		yield return new WaitForSeconds(waitTime);
		// Negated after the wait, so the vehicle drives back along the path.
		speed = -origSpeed;
	}

	public void FlipSprite()
	{
		SpriteRenderer sr = GetComponent<SpriteRenderer>();
		sr.flipX = !sr.flipX;
	}

	public void ResetBackAndForth()
	{
		wentForth = false;
	}

}
