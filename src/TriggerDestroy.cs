/*
 * Destroys the chosen object at most once per component on a quick tap, either at once or after
 * delayTime seconds through Invoke.
 */
using UnityEngine;

public class TriggerDestroy : TriggerBehaviour
{
	public GameObject objectToDestroy;

	public bool delayed;

	[HideWhenFalse("delayed")]
	public float delayTime = 1f;

	private bool wasInvoked;

	public override bool TriggerQuickTap()
	{
		if (objectToDestroy == null || wasInvoked)
		{
			return false;
		}
		if (delayed)
		{
			Invoke("DestroyTheThing", delayTime);
		}
		else
		{
			DestroyTheThing();
		}
		// This is set in the delayed case too, so taps during the delay do not schedule a second
		// destroy.
		wasInvoked = true;
		return true;
	}

	private void DestroyTheThing()
	{
		Destroy(objectToDestroy);
	}
}
