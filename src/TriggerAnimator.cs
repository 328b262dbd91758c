using UnityEngine;
using System.Collections;

/// <summary>
/// Plays one Animator state on tap and blocks new taps while it is playing.
/// </summary>
public class TriggerAnimator : TriggerBehaviour
{
	public Animator animator;
	public string animationStateToPlay = "";
	public bool playOnce = true;
	[HideWhenTrue ("playOnce")] public bool disableAnimatorOnStop = false;

	private bool isPlaying = false;
	private float animationLength = 0f;


	public override bool TriggerQuickTap()
	{
		if (isPlaying)
			return false;

		PlayAnimation ();
		return true;
	}

	public void PlayAnimation()
	{
		if (isPlaying)
			return;

		if (animator == null)
			return;

		//first active the animator gameobject. Important, otherwise we run into yield exceptions when trying to start coroutine on an inactive object!
		if (!animator.gameObject.activeSelf)
			animator.gameObject.SetActive (true);

		animator.Play (animationStateToPlay);
		isPlaying = true;

		currentValue = 1f;

		//start coroutine to update isPlaying to false when the animation is done
		if (!playOnce) {
			// The clip length is looked up once and cached.
			if (animationLength == 0f) {
				animationLength = MiniatureTools.AnimationTools.GetAnimationLength (animator, animationStateToPlay);
			}
			StartCoroutine ("ResetIsPlaying");
		}
	}

	IEnumerator ResetIsPlaying()
	{
		yield return new WaitForSeconds (animationLength);
		isPlaying = false;
		currentValue = 0f;

		//for repetitive animations we can disable the entire animator object to get some extra performance
		if (disableAnimatorOnStop)
			animator.gameObject.SetActive (false);
	}
}
