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
		// Starts negative, so with tapsBeforeStart 2 the first two taps return false and the third
		// runs event 0.
		if (!this.loop && this.tapsBeforeStart > 0)
		{
			this.currentEvent = -1 - this.tapsBeforeStart;
		}
	}

	public override bool TriggerQuickTap()
	{
		this.currentEvent++;
		if (this.currentEvent < 0)
		{
			return false;
		}
		// Without loop, taps past the end return false. currentValue is (index+1)/length.
		if (this.currentEvent >= this.eventSequence.Length)
		{
			if (this.loop)
			{
				this.currentEvent = 0;
			}
			else
			{
				return false;
			}
		}
		this.currentValue = (float)(this.currentEvent + 1) / (float)this.eventSequence.Length;
		this.eventSequence[this.currentEvent].Invoke();
		return true;
	}
}
