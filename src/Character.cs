using System;
using UnityEngine;

/// <summary>
/// A drawn person in the level: an Animator that plays its states, and two arm sprites that have
/// to match the pose (arm curve) of the state that is playing.
/// </summary>
public class Character : MonoBehaviour {
	/// <summary>
	/// The way the arms bend in an animation. Arm sprites are drawn for one curve each.
	/// </summary>
	public enum ArmCurve {
		Down,		// hanging along the body: idle, walking, standing
		Forward,	// reaching ahead: pointing, holding, carrying, playing
		Up			// raised above the shoulders: waving, cheering, dancing
	}

	[Serializable]
	public struct CharacterAnimation {
		public string stateName;
		public ArmCurve armCurve;

		public CharacterAnimation (string stateName, ArmCurve armCurve) {
			this.stateName = stateName;
			this.armCurve = armCurve;
		}
	}

	// Words in a state name that give its arm curve; anything else hangs down.
	private static readonly string[] armsUpWords = { "wave", "waving", "cheer", "dance", "jump", "armsup", "handsup", "celebrate", "hooray" };
	private static readonly string[] armsForwardWords = { "point", "hold", "carry", "push", "drive", "play", "clap", "drink", "phone", "photo", "reach" };

	[NonSerialized]
	public bool isFindable;
	public Animator animator;
	public SpriteRenderer armL;
	public SpriteRenderer armR;
	/// <summary>
	/// The state the animator plays. A value: copies taken of it don't change with it.
	/// </summary>
	public CharacterAnimation currentAnimation = new CharacterAnimation("Idle", ArmCurve.Down);

	void Awake () {
		if (animator == null) {
			animator = GetComponent<Animator>();
		}
	}

	void Start () {
		if (animator != null && animator.enabled) {
			PlayAnimation(currentAnimation, -1f);
		}
	}

	public void PlayAnimation (string stateName) {
		PlayAnimation(Named(stateName), -1f);
	}

	/// <summary>
	/// Plays the animation from normalized time (switching a stopped animator on); a negative time
	/// uses the state's default start.
	/// </summary>
	public void PlayAnimation (CharacterAnimation animation, float time) {
		currentAnimation = animation;
		if (animator == null) {
			return;
		}
		animator.enabled = true;
		if (time < 0f) {
			animator.Play(animation.stateName);
		}
		else {
			animator.Play(animation.stateName, -1, time);
		}
	}

	/// <summary>
	/// Poses the character at the start of the state and stops the animator there.
	/// </summary>
	public void DisableAnimator (string stateName) {
		PlayAnimation(Named(stateName), 0f);
		if (animator != null) {
			animator.enabled = false;
		}
	}

	private static CharacterAnimation Named (string stateName) {
		return new CharacterAnimation(stateName, GetArmCurveForAnimationName(stateName));
	}

	/// <summary>
	/// "Wave" and "Cheering" give Up, "PointLeft" gives Forward, "Idle" and unknown names give Down.
	/// </summary>
	public static ArmCurve GetArmCurveForAnimationName (string animationName) {
		if (string.IsNullOrEmpty(animationName)) {
			return ArmCurve.Down;
		}
		string name = animationName.ToLowerInvariant().Replace(" ", "").Replace("_", "").Replace("-", "");
		if (ContainsAny(name, armsUpWords)) {
			return ArmCurve.Up;
		}
		if (ContainsAny(name, armsForwardWords)) {
			return ArmCurve.Forward;
		}
		return ArmCurve.Down;
	}

	private static bool ContainsAny (string name, string[] words) {
		for (int i = 0; i < words.Length; i++) {
			if (name.Contains(words[i])) {
				return true;
			}
		}
		return false;
	}
}
