/*
 * A credits entry that, when quick-tapped, shows credits feedback for itself unless a circle is
 * already assigned. Its name is the GameObject's name and its role comes from the creditsType enum
 * value.
 */
using System;
using UnityEngine;

public class TriggerCredits : TriggerBehaviour
{
	public enum CreditsType
	{
		Undefined,
		GameDesigner,
		Illustrator,
		ProducerFilmmaker,
		SoundDesigner,
		Writer,
		AssistantProgrammer,
		QualityAssurance,
		AwesomeSoftware,
		FantasticAdvice,
		OurHero,
		Family,
		SpecialThanks,
		Translator,
		Playtester
	}

	public CreditsType creditsType;

	private BoxCollider2D boxCollider;

	[NonSerialized]
	public MonoBehaviour[] componentsToRemoveInInterface;

	[NonSerialized]
	public Character character;

	[NonSerialized]
	public CreditsCircle circle;

	/// <summary>
	/// Looks up the BoxCollider2D on the first read and caches it, then returns the collider's
	/// offset as the center in local space.
	/// </summary>
	public Vector3 localCenter
	{
		get
		{
			if (boxCollider == null)
			{
				boxCollider = GetComponent<BoxCollider2D>();
			}
			return boxCollider.offset;
		}
	}

	private void Awake()
	{
		character = GetComponent<Character>();
		componentsToRemoveInInterface = new MonoBehaviour[1]
		{
			GetComponent<TriggerSoundQuickTap>()
		};
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	/// <summary>
	/// While circle is set, the tap is reported as not handled and no feedback is shown.
	/// </summary>
	public override bool TriggerQuickTap()
	{
		if (circle != null)
		{
			return false;
		}
		CreditsFeedback.Show(this);
		return true;
	}

	public string GetName()
	{
		return name;
	}

	public string GetRole()
	{
		// The role is the bare enum member name, for example "SoundDesigner", without spaces.
		return creditsType.ToString();
	}
}
