/*
 * Each quick tap invokes the next UnityEvent in eventSequence and sets currentValue to the
 * fraction done. Without loop, the first tapsBeforeStart taps are ignored, and taps past the end
 * return false. With loop the sequence wraps to the first event.
 */
using UnityEngine;
using UnityEngine.Events;

public class TriggerSequence : TriggerBehaviour
{
	private int currentEvent = -1;

	public bool loop;

	[HideWhenTrue("loop")]
	public int tapsBeforeStart;

	public UnityEvent[] eventSequence;

	private void Start()
	{
		if (!loop && tapsBeforeStart > 0)
		{
			// Example: tapsBeforeStart 2 gives -3. Taps reach -2 and -1, which are ignored, and
			// the third tap plays event 0.
			currentEvent = -1 - tapsBeforeStart;
		}
	}

	public override bool TriggerQuickTap()
	{
		currentEvent++;
		if (currentEvent < 0)
		{
			return false;
		}
		// Without loop, currentEvent keeps counting up on each later tap.
		if (currentEvent >= eventSequence.Length)
		{
			if (loop)
			{
				currentEvent = 0;
			}
			else
			{
				return false;
			}
		}
		currentValue = (float)(currentEvent + 1) / eventSequence.Length;
		eventSequence[currentEvent].Invoke();
		return true;
	}
}
