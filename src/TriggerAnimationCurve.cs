using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Plays curveForward on the first tap and curveBackward on the next, sending each evaluated value
/// (or its change) through sendValue.
/// </summary>
public class TriggerAnimationCurve : TriggerBehaviour
{	
	public AnimationCurve curveForward = AnimationCurve.EaseInOut (0f, 0f, 1f, 1f);
	public AnimationCurve curveBackward = AnimationCurve.EaseInOut (0f, 1f, 1f, 0f);

	public ValueBehaviour.SendValueEvent sendValue;
	public bool overrideLength = true;
	[HideWhenFalse ("overrideLength")] public float animationLength = 1f;
	[HideWhenFalse ("overrideLength")] public float maxRandomLengthOffset = 0f;

	public bool interactForwardOnly = false;

	public bool autoAnimateBack = false;
	[HideWhenFalse ("autoAnimateBack")] public float autoAnimateTime = 5f;

	public bool sendValueChange = false;

	private bool played = false;
	private bool isPlaying = false;

	public bool playOnAwake = false;

	public UnityEvent onForwardEnd;
	public UnityEvent onBackwardEnd;


	void Awake()
	{
		if (maxRandomLengthOffset > 0f) {
			// Randomises the length within [length - offset, length). For example, 1 s with an
			// offset of 0.2 gives 0.8 to 1.0 s.
			animationLength = animationLength - maxRandomLengthOffset + (Random.value * maxRandomLengthOffset);
		}
	}

	void Start()
	{
		// Listeners start at the forward curve's start value before anything plays.
		sendValue.Invoke (curveForward.Evaluate (0f));

		if (playOnAwake)
			Trigger ();
	}

	public override bool TriggerQuickTap()
	{
		if (interactForwardOnly && played)
			return false;

		if (isPlaying)
			return false;		//don't try to animate back or forward if we are already animating

		//animate
		if (played)	//reverse animation
		{
			played = false;
			// This also cancels a pending automatic backward play.
			StopAllCoroutines ();
			StartCoroutine (Animate (false));
		}
		else 		//forward animation
		{
			played = true;
			StartCoroutine (Animate (true, autoAnimateBack));
		}

		return true;
	}

	//can be used in an UnityEvent
	public void Trigger()
	{
		TriggerQuickTap ();
	}

	//can be used in an UnityEvent
	public void ReEnable()
	{
		played = false;
	}

	IEnumerator Animate(bool forward, bool enableAutoAnimateBack = false)
	{
		isPlaying = true;
		AnimationCurve curve = forward ? curveForward : curveBackward;
		currentValue = 0f;

		float t = 0f;
		float v = curve.Evaluate (0f);
		float lastV = v;

		//initial send of value
		if (!sendValueChange)
			sendValue.Invoke (v);

		// t always runs from 0 to 1. With overrideLength, a curve whose last key is at 1 and a
		// length of 2 s gives a scale of 0.5, so t reaches 1 after 2 s. Without it, t takes 1 s.
		float stepScale = (overrideLength ? curve [curve.length - 1].time / animationLength : 1f);

		//wait one frame
		yield return new WaitForEndOfFrame ();

		//animate the value
		while (t < 1f) {
			t += Time.deltaTime * stepScale;
			if (t > 1f)
				t = 1f;
			
			//get current value
			lastV = v;
			v = curve.Evaluate (t);
			// In sendValueChange mode only the difference since the previous frame is sent, so
			// receivers add it up.
			sendValue.Invoke (sendValueChange ? v - lastV : v);

			//fill in currentValue
			currentValue = forward ? t : 1f - t;
			
			//wait one frame
			yield return new WaitForEndOfFrame ();
		}

		//final send of value
		if (!sendValueChange)
			sendValue.Invoke (v);
		isPlaying = false;

		if (forward)
			onForwardEnd.Invoke ();
		else
			onBackwardEnd.Invoke ();

		//play back at a later time?
		if (autoAnimateBack & enableAutoAnimateBack) {
			// Only a forward play started with autoAnimateBack returns on its own. A tap during
			// the wait stops this coroutine.
			yield return new WaitForSeconds (autoAnimateTime);
			played = false;
			StartCoroutine (Animate (false));
		}
	}
}
