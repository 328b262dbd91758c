/*
 * Plays a sound each time a TriggerAnimationCurve's current value reaches one of the key times
 * where its forward curve sits at or near its lowest value. Each trigger fires once until
 * ResetSoundTriggers rebuilds the list.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(TriggerAnimationCurve))]
public class PlaySoundForAnimationCurve : MonoBehaviour 
{
	public Sound sound;
	public TriggerAnimationCurve curve;

	List<float> soundTriggers = new List<float>();

	void Awake()
	{
		if(curve == null) 
		{
			Debug.LogWarning("this curve is missing reference to trigger animation curve", gameObject);
			enabled = false;
		}
	}

	// Use this for initialization
	void Start ()
	{
		ResetSoundTriggers();
	}
	
	/// <summary>
	/// Keys whose value lies within 0.1 of the curve's minimum become triggers. For example, keys
	/// valued 0, 1 and 0.05 at times 0, 0.5 and 1 give triggers at 0 and 1.
	/// </summary>
	public void ResetSoundTriggers()
	{
		soundTriggers.Clear();
		float lowestValue = 1000;
		float animationLength;
		for(int i=0; i<curve.curveForward.length; i+=1) 
		{
			if(curve.curveForward[i].value < lowestValue)
			{
				lowestValue = curve.curveForward[i].value;
			}
		}
		animationLength = curve.overrideLength ? curve.animationLength : 1;
		for(int i=0; i<curve.curveForward.length; i+=1)
		{
			if(Mathf.Abs(curve.curveForward[i].value - lowestValue) < 0.1f)
			{
				soundTriggers.Add(curve.curveForward[i].time * animationLength/animationLength);
			}
		}
	}

	public void ValueChanged()
	{
		if(soundTriggers.Count == 0)
		{
			return;
		}
		if(curve.currentValue >= soundTriggers[0])
		{
			SoundManager.PlaySound(sound, transform.position, true);
			soundTriggers.RemoveAt(0);
		}	
	}
}
