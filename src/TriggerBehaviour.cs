using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base for tappable objects. The required 2D collider and rigidbody are added along with it.
/// </summary>
[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(Rigidbody2D))]
public abstract class TriggerBehaviour : ValueBehaviour
{
	/// <summary>
	/// Not serialized, so requirements are added only from code.
	/// </summary>
	[System.NonSerialized] public List<InteractionRequirement> requirements = new List<InteractionRequirement>();	//all requirements must be met before this event can be triggered. Don't use the Inspector for this.

	public bool RequirementsMet()
	{
		if (requirements.Count == 0)
			return true;
		// Walks backwards so RemoveAt does not skip entries. Null requirements are pruned instead
		// of blocking.
		for (int i = requirements.Count - 1; i >= 0; i--)
		{
			if (requirements [i] == null)
				requirements.RemoveAt (i);
			else if (!requirements[i].IsMet ())
				return false;
		}
		return true;
	}





	/// <summary>
	/// InteractionButton is released.
	/// 
	/// should return true if we actually triggered from the button release
	/// </summary>
	public virtual bool TriggerUp()
	{
		// Default overrides return false, meaning "not triggered".
		return false;
	}
	/// <summary>
	/// InteractionButton is pressed.
	/// 
	/// should return true if we actually triggered from the button press
	/// </summary>
	public virtual bool TriggerDown()
	{
		return false;
	}

	/// <summary>
	/// The quick tap.
	/// 
	/// should return true if we actually triggered from the pressing
	/// </summary>
	public virtual bool TriggerQuickTap()
	{
		return false;
	}
	/// <summary>
	/// Untrigger.
	/// 
	/// should return true if we actually untriggered from the pressing
	/// </summary>
	public virtual bool Untrigger()
	{
		return false;
	}





	public void SimulateTriggerUp()
	{
		TriggerUp ();
	}
	public void SimulateTriggerDown()
	{
		TriggerDown ();
	}
	public void SimulateTriggerQuickTap()
	{
		TriggerQuickTap ();
	}

	/// <summary>
	/// The change is deferred through Invoke instead of being applied during the current call.
	/// </summary>
	public void EnableAfterUpdate()
	{
		Invoke ("DoEnable", 0f);
	}
	public void DisableAfterUpdate()
	{
		Invoke ("DoDisable", 0f);
	}

	private void DoEnable()
	{
		enabled = true;
	}
	private void DoDisable()
	{
		enabled = false;
	}


	public virtual bool ShouldBeOnlyObjectTriggered()
	{
		return false;
	}
}
