/*
 * Swaps a group of characters between their starting animation and replacement animations on each
 * quick tap. Start checks the replacement list and disables the component if the list is empty or
 * any entry still reads "None". Otherwise Start snapshots each character's animator flag,
 * animation and arm sprites. SetNextAnimation advances currentState, where -1 means "original",
 * and either restores that snapshot or plays a replacement, swapping arm sprites when the arm
 * curve differs. In sequence mode the replacements play in order; otherwise each character gets a
 * random one.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class TriggerCharacterAnimation : TriggerBehaviour
{
	public bool loop = true;

	/// <summary>
	/// -1 means the original animation. In sequence mode, 0 and up index into animations. In random
	/// mode only 0 is used, meaning "replaced".
	/// </summary>
	private int currentState = -1;

	public Character[] characters;

	/// <summary>
	/// One snapshot per character, at the same index as characters. It is built only when Start's
	/// check passes, which also leaves the component enabled.
	/// </summary>
	private CharacterAnimationState[] originalCharacterState;

	public bool animationsAreASequence;

	public ReplacementAnimation[] animations;

	[FormerlySerializedAs("onTriggerForward")]
	public UnityEvent onAnimationSwap;

	private void Start()
	{
		bool notFilledIn = animations == null || animations.Length == 0;
		if (!notFilledIn)
		{
			foreach (ReplacementAnimation replacementAnimation in animations)
			{
				if (replacementAnimation.animationName.Equals("None"))
				{
					notFilledIn = true;
				}
			}
		}
		if (notFilledIn)
		{
			Debug.LogWarning("This character animation trigger hasn't been filled in properly.", gameObject);
			enabled = false;
		}
		else
		{
			originalCharacterState = new CharacterAnimationState[characters.Length];
			for (int j = 0; j < characters.Length; j++)
			{
				originalCharacterState[j] = new CharacterAnimationState();
				originalCharacterState[j].animatorEnabled = characters[j].GetComponent<Animator>().enabled;
				originalCharacterState[j].animation = characters[j].currentAnimation;
				originalCharacterState[j].leftArm = characters[j].armL.sprite;
				originalCharacterState[j].rightArm = characters[j].armR.sprite;
			}
		}
	}

	public override bool TriggerQuickTap()
	{
		// Without loop, random mode refuses once it has swapped (state 0), and sequence mode
		// refuses once the last replacement is showing. Returning false reports that nothing
		// triggered.
		if (!loop && ((!animationsAreASequence && currentState > -1) || (animationsAreASequence && currentState >= animations.Length - 1)))
		{
			return false;
		}
		SetNextAnimation();
		return true;
	}

	public void SetNextAnimation()
	{
		currentState++;
		if (animationsAreASequence)
		{
			if (currentState >= animations.Length)
			{
				currentState = -1;
			}
			// Progress fraction: with 3 animations, states -1, 0, 1 and 2 give 0, 1/3, 2/3 and 1.
			currentValue = (float)(currentState + 1) / animations.Length;
		}
		else
		{
			// Random mode toggles: -1 goes to 0 and plays replacements, and the next tap reaches
			// 1, wraps to -1 and restores the originals.
			if (currentState > 0)
			{
				currentState = -1;
			}
			currentValue = 1f;
		}
		if (currentState == -1)
		{
			SetOriginalAnimation();
		}
		else
		{
			SetAnimation(currentState);
		}
		onAnimationSwap.Invoke();
	}

	private void SetAnimation(int animationId)
	{
		for (int i = 0; i < characters.Length; i++)
		{
			if (!animationsAreASequence)
			{
				// Drawn again for each character, so characters in one tap can get different
				// replacements.
				animationId = UnityEngine.Random.Range(0, animations.Length);
			}
			// A character already playing the chosen state is left untouched, including its arms.
			if (characters[i].currentAnimation.stateName != animations[animationId].animationName)
			{
				if (characters[i].currentAnimation.armCurve != animations[animationId].armCurve)
				{
					// Flags the arms so SetOriginalAnimation puts the saved sprites back. The flag
					// is never cleared, so later restores also reset the arms.
					originalCharacterState[i].armsSwapped = true;
					Sprite sprite = animations[animationId].replacementArms[UnityEngine.Random.Range(0, animations[animationId].replacementArms.Length)];
					characters[i].armL.sprite = sprite;
					characters[i].armR.sprite = sprite;
					float differentArmsChance = 0.3f;
					if (CharacterRandomizer.instance != null)
					{
						differentArmsChance = CharacterRandomizer.instance.differentArmsChance;
					}
					// With the fallback of 0.3, about 30% of swaps redraw one arm, chosen by a
					// coin flip. The redraw can land on the same sprite.
					if (UnityEngine.Random.value < differentArmsChance)
					{
						if (UnityEngine.Random.value < 0.5f)
						{
							characters[i].armL.sprite = animations[animationId].replacementArms[UnityEngine.Random.Range(0, animations[animationId].replacementArms.Length)];
						}
						else
						{
							characters[i].armR.sprite = animations[animationId].replacementArms[UnityEngine.Random.Range(0, animations[animationId].replacementArms.Length)];
						}
					}
					characters[i].currentAnimation.armCurve = animations[animationId].armCurve;
				}
				// Kept animating while replaced; the restore path switches culling back to
				// CullCompletely.
				characters[i].animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
				characters[i].PlayAnimation(animations[animationId].animationName);
			}
		}
	}

	public void SetOriginalAnimation()
	{
		currentState = -1;
		for (int i = 0; i < characters.Length; i++)
		{
			// Only characters whose current state differs from their snapshot are touched.
			if (characters[i].currentAnimation.stateName != originalCharacterState[i].animation.stateName)
			{
				if (originalCharacterState[i].armsSwapped)
				{
					characters[i].currentAnimation.armCurve = originalCharacterState[i].animation.armCurve;
					characters[i].armL.sprite = originalCharacterState[i].leftArm;
					characters[i].armR.sprite = originalCharacterState[i].rightArm;
				}
				characters[i].animator.cullingMode = AnimatorCullingMode.CullCompletely;
				if (originalCharacterState[i].animatorEnabled)
				{
					characters[i].PlayAnimation(originalCharacterState[i].animation, -1f);
				}
				else
				{
					characters[i].DisableAnimator(originalCharacterState[i].animation.stateName);
				}
			}
		}
	}

	private class CharacterAnimationState
	{
		public Sprite leftArm;

		public Sprite rightArm;

		public bool armsSwapped;

		public bool animatorEnabled = true;

		public Character.CharacterAnimation animation = new Character.CharacterAnimation("Idle", Character.ArmCurve.Down);
	}

	[Serializable]
	public class ReplacementAnimation
	{
		private bool animationFound;

		public string animationName = "None";

		private Character.ArmCurve _armCurve = Character.ArmCurve.Down;

		public Sprite[] replacementArms;

		/// <summary>
		/// Resolves the curve from animationName on the first read and caches it. Changing
		/// animationName afterwards does not update the cached curve.
		/// </summary>
		public Character.ArmCurve armCurve
		{
			get
			{
				if (!animationFound)
				{
					_armCurve = Character.GetArmCurveForAnimationName(animationName);
					animationFound = true;
				}
				return _armCurve;
			}
		}
	}
}
