using UnityEngine;

namespace MiniatureTools
{
	public static class AnimationTools
	{
		/// <summary>
		/// The length in seconds of the animator's clip named stateName; 0 when there is none.
		/// </summary>
		public static float GetAnimationLength (Animator animator, string stateName) {
			if (animator == null || animator.runtimeAnimatorController == null) {
				return 0f;
			}
			foreach (AnimationClip clip in animator.runtimeAnimatorController.animationClips) {
				if (clip != null && clip.name == stateName) {
					return clip.length;
				}
			}
			return 0f;
		}
	}
}
