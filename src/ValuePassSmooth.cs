/*
 * Eases currentValue toward a target value with SmoothDamp each frame and sends every step through
 * onPass. SetValue jumps to the target without easing.
 */
using UnityEngine;

public class ValuePassSmooth : ValueBehaviour
{

	public SendValueEvent onPass;

	float targetValue;
	const float threshold = 0.003f;
	float velocity;
	public float smoothTime = 1; //in seconds


	void Start()
	{
		// Sends targetValue, which is 0 unless SmoothToValue or SetValue ran before Start.
		onPass.Invoke(targetValue);
	}

	public void SmoothToValue(float val)
	{
		targetValue = val;
	}

	public void SetValue(float val)
	{
		targetValue = val;
		currentValue = val;
	}

	void Update()
	{
		if(currentValue != targetValue)
		{
			currentValue = Mathf.SmoothDamp(currentValue, targetValue, ref velocity, smoothTime);

			// The snap inside 0.003 makes the value exactly equal to the target, which the
			// equality test above needs in order to stop calling SmoothDamp.
			if(Mathf.Abs(currentValue - targetValue) < threshold)
			{
				currentValue = targetValue;
			}
			onPass.Invoke(currentValue);
		}
	}

}
