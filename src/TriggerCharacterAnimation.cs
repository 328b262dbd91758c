using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

/// <summary>
/// Swaps the characters to a replacement animation on tap, and back to the state captured in Start.
/// A currentState of -1 means the original animations are showing.
/// </summary>
public class TriggerCharacterAnimation : TriggerBehaviour
{
	public bool loop = true;

	private int currentState = -1;

	public Character[] characters;

	private TriggerCharacterAnimation.CharacterAnimationState[] originalCharacterState;

	public bool animationsAreASequence;

	public TriggerCharacterAnimation.ReplacementAnimation[] animations;

	[FormerlySerializedAs("onTriggerForward")]
	public UnityEvent onAnimationSwap;

	private void Start()
	{
		// The trigger switches itself off if the list is empty or any entry still has the default
		// "None" name.
		bool flag = this.animations == null || this.animations.Length == 0;
		if (!flag)
		{
			foreach (TriggerCharacterAnimation.ReplacementAnimation replacementAnimation in this.animations)
			{
				if (replacementAnimation.animationName.Equals("None"))
				{
					flag = true;
				}
			}
		}
		if (flag)
		{
			UnityEngine.Debug.LogWarning("This character animation trigger hasn't been filled in properly.", base.gameObject);
			base.enabled = false;
		}
		else
		{
			// Snapshot of each character's animator state, animation and arm sprites.
			// SetOriginalAnimation restores from it, so it must be taken before any swap.
			this.originalCharacterState = new TriggerCharacterAnimation.CharacterAnimationState[this.characters.Length];
			for (int j = 0; j < this.characters.Length; j++)
			{
				this.originalCharacterState[j] = new TriggerCharacterAnimation.CharacterAnimationState();
				this.originalCharacterState[j].animatorEnabled = this.characters[j].GetComponent<Animator>().enabled;
				this.originalCharacterState[j].animation = this.characters[j].currentAnimation;
				this.originalCharacterState[j].leftArm = this.characters[j].armL.sprite;
				this.originalCharacterState[j].rightArm = this.characters[j].armR.sprite;
			}
		}
	}

	public override bool TriggerQuickTap()
	{
		// Without loop, the non-sequence mode fires once (-1 to 0). Sequence mode stops after the
		// last animation. Either way the tap returns false.
		if (!this.loop && ((!this.animationsAreASequence && this.currentState > -1) || (this.animationsAreASequence && this.currentState >= this.animations.Length - 1)))
		{
			return false;
		}
		this.SetNextAnimation();
		return true;
	}

	public void SetNextAnimation()
	{
		// Sequence mode cycles -1, 0 … n-1, -1. With 3 animations currentValue goes 1/3, 2/3, 1,
		// then 0 back at the original. Non-sequence mode toggles between 0 and -1 and always
		// reports 1.
		this.currentState++;
		if (this.animationsAreASequence)
		{
			if (this.currentState >= this.animations.Length)
			{
				this.currentState = -1;
			}
			this.currentValue = (float)(this.currentState + 1) / (float)this.animations.Length;
		}
		else
		{
			if (this.currentState > 0)
			{
				this.currentState = -1;
			}
			this.currentValue = 1f;
		}
		if (this.currentState == -1)
		{
			this.SetOriginalAnimation();
		}
		else
		{
			this.SetAnimation(this.currentState);
		}
		this.onAnimationSwap.Invoke();
	}

	private void SetAnimation(int animationId)
	{
		for (int i = 0; i < this.characters.Length; i++)
		{
			if (!this.animationsAreASequence)
			{
				// Outside a sequence each character gets its own random pick, so characters can
				// end up on different animations.
				animationId = UnityEngine.Random.Range(0, this.animations.Length);
			}
			// Characters already playing the target animation are left untouched.
			if (!(this.characters[i].currentAnimation.stateName == this.animations[animationId].animationName))
			{
				// Arm sprites change only when the arm curve differs. armsSwapped tells the
				// restore to put the original sprites back.
				if (this.characters[i].currentAnimation.armCurve != this.animations[animationId].armCurve)
				{
					this.originalCharacterState[i].armsSwapped = true;
					Sprite sprite = this.animations[animationId].replacementArms[UnityEngine.Random.Range(0, this.animations[animationId].replacementArms.Length)];
					this.characters[i].armL.sprite = sprite;
					this.characters[i].armR.sprite = sprite;
					// When no CharacterRandomizer exists, there is a 0.3 chance that one arm,
					// picked at even odds, gets a separately drawn sprite.
					float num = 0.3f;
					if (CharacterRandomizer.instance != null)
					{
						num = CharacterRandomizer.instance.differentArmsChance;
					}
					if (UnityEngine.Random.value < num)
					{
						if (UnityEngine.Random.value < 0.5f)
						{
							this.characters[i].armL.sprite = this.animations[animationId].replacementArms[UnityEngine.Random.Range(0, this.animations[animationId].replacementArms.Length)];
						}
						else
						{
							this.characters[i].armR.sprite = this.animations[animationId].replacementArms[UnityEngine.Random.Range(0, this.animations[animationId].replacementArms.Length)];
						}
					}
					this.characters[i].currentAnimation.armCurve = this.animations[animationId].armCurve;
				}
				// Swapped characters always animate. Restoring sets CullCompletely again.
				this.characters[i].animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
				this.characters[i].PlayAnimation(this.animations[animationId].animationName);
			}
		}
	}

	public void SetOriginalAnimation()
	{
		this.currentState = -1;
		for (int i = 0; i < this.characters.Length; i++)
		{
			if (!(this.characters[i].currentAnimation.stateName == this.originalCharacterState[i].animation.stateName))
			{
				if (this.originalCharacterState[i].armsSwapped)
				{
					this.characters[i].currentAnimation.armCurve = this.originalCharacterState[i].animation.armCurve;
					this.characters[i].armL.sprite = this.originalCharacterState[i].leftArm;
					this.characters[i].armR.sprite = this.originalCharacterState[i].rightArm;
				}
				this.characters[i].animator.cullingMode = AnimatorCullingMode.CullCompletely;
				// A character whose animator was disabled at start is disabled again instead of
				// replaying its animation.
				if (this.originalCharacterState[i].animatorEnabled)
				{
					this.characters[i].PlayAnimation(this.originalCharacterState[i].animation, -1f);
				}
				else
				{
					this.characters[i].DisableAnimator(this.originalCharacterState[i].animation.stateName);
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
		/// Looked up from animationName on first read and then cached. Later changes to
		/// animationName don't update it.
		/// </summary>
		public Character.ArmCurve armCurve
		{
			get
			{
				if (!this.animationFound)
				{
					this._armCurve = Character.GetArmCurveForAnimationName(this.animationName);
					this.animationFound = true;
				}
				return this._armCurve;
			}
		}
	}
}
