/*
 * Base component that holds a float value for subclasses and other components to read and set.
 * Each assignment through currentValue first copies the old value into lastCurrentValue. The value
 * can also be set after the current frame has rendered, and a newer request cancels one still
 * waiting.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;


public class ValueBehaviour : MonoBehaviour
{

	float _currentValue;

	/// <summary>
	/// Kept out of serialization. It changes only through the currentValue setter.
	/// </summary>
	[System.NonSerialized]
	public float lastCurrentValue; //for the bezier event at the starts and ends

	[System.Serializable]
	public class SendValueEvent : UnityEvent<float>
	{
		/// <summary>
		/// Checks only listeners saved in the inspector. className is a substring match against the
		/// target's ToString text, so a shorter name can also match a target whose text contains
		/// it.
		/// </summary>
		public bool HasListener(string className, string methodName)
		{
			for(int i= 0; i < GetPersistentEventCount(); i++)
			{
				if(GetPersistentTarget(i).ToString().Contains(className) && GetPersistentMethodName(i) == methodName)
					return true;
			}
			return false;
		}
	}


	public float currentValue
	{
		get
		{
			return _currentValue;
		}
		set
		{
			lastCurrentValue = _currentValue;
			_currentValue = value;
		}
	}

	public virtual float GetCurrentValue()
	{
		return currentValue;
	}

	public void SetCurrentValueOnEndOfFrame(float val)
	{
		// StopAllCoroutines also stops every other coroutine running on this component, including
		// ones a subclass started.
		StopAllCoroutines();
		StartCoroutine(SetCurrentValOnEndOfFrame(val));
	}

	IEnumerator SetCurrentValOnEndOfFrame(float val)
	{
		yield return new WaitForEndOfFrame();
		currentValue = val;
	}

}
