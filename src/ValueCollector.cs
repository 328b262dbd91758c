/*
 * Adds up GetCurrentValue from every listed ValueBehaviour, divides the sum by requiredTotal,
 * clamps the result to 0 to 1, stores it and sends it through onValueChange each time
 * UpdateCurrentValue is called.
 */
using UnityEngine;
using UnityEngine.Events;

public class ValueCollector : ValueBehaviour
{

	public SendValueEvent onValueChange;

	public ValueBehaviour[] valueBehaviours;
	public float requiredTotal = 2; //will clamp on 1


	public void UpdateCurrentValue()
	{
		float totalVal = 0;

		for(int i = 0; i < valueBehaviours.Length; i++)
		{
			totalVal += valueBehaviours[i].GetCurrentValue();
		}

		// With requiredTotal 2, values 1 and 0.5 give 0.75. A sum of 3 would give 1.5, which is
		// clamped to 1.
		currentValue = Mathf.Clamp01(totalVal / requiredTotal);
		onValueChange.Invoke(currentValue);
	}
}
