/*
 * Implements a tappable object that players must find in a level, with its found state kept in
 * SaveGame. Awake adds an instance to the shared static targets list only if its set matches the
 * level's active set, and OnDestroy removes it again. A first tap marks it found, shows feedback,
 * updates the targets panel and notifies LevelManager. Static helpers read that list to count
 * found targets and to work out how many more are needed to unlock.
 */
using System.Collections.Generic;
using UnityEngine;

public class Findable : TriggerBehaviour
{
	public enum Set
	{
		One,
		Two,
		Custom
	}

	public Set targetSet;
	public int listOrder = 9999;
	public Sound foundSound = new Sound("Hallo");
	public MonoBehaviour[] componentsToRemoveInInterface;
	public string characterAnimationInInterface = string.Empty;
	[System.NonSerialized]
	public Character character;
	[System.NonSerialized]
	public TargetPreview interfacePreview;
	/// <summary>
	/// Both accessors create the save record on first use, so reading or writing never touches a
	/// missing entry.
	/// </summary>
	public bool wasFound
	{
		get
		{
			if (!SaveGame.HasFindableData(this))
			{
				SaveGame.AddFindableData(this);
			}
			return SaveGame.GetFindableFound(this);
		}
		set
		{
			if (!SaveGame.HasFindableData(this))
			{
				SaveGame.AddFindableData(this);
			}
			SaveGame.SetFindableFound(this, value);
		}
	}

	public Vector3 localCenter
	{
		get
		{
			if(boxCollider == null)
            {
				boxCollider = GetComponent<BoxCollider2D>();
			}
			// Fetches the collider lazily in case this is read before Awake; the Vector2 offset
			// becomes a Vector3 with z of 0.
			return boxCollider.offset;
		}
	}
	static public List<Findable> targets = new List<Findable>();
	BoxCollider2D boxCollider;

	#region Monobehaviours

	void Awake()
    {
		// Instances whose name contains "(Clone)" never join targets, so copies made at runtime
		// are not counted.
		if (LevelManager.targetSet == targetSet && !name.Contains("(Clone)"))
		{
			targets.Add(this);

			if (!SaveGame.HasFindableData(this))
			{
				SaveGame.AddFindableData(this);

				if (SaveGame.HasLevelSessionData(LevelManager.CurrentLevel()))
				{
					// When the level session forces all found, a newly created record starts as
					// found.
					if (SaveGame.GetLevelForceAllFound(LevelManager.CurrentLevel()))
					{
						wasFound = true;
					}
				}
			}
		}

		character = GetComponent<Character>();

        if (character != null)
        {
			character.isFindable = true;
			// AlwaysAnimate keeps a findable character animating even while it is off screen.
			character.animator.cullingMode = AnimatorCullingMode.AlwaysAnimate;
		}

		boxCollider = GetComponent<BoxCollider2D>();
	}

	void Start()
    {
        
    }
	#endregion

	public override bool TriggerQuickTap()
	{
		// Tapping an already found target only replays its sound and vibration, and this happens
		// before the hidden-interface check.
		if(wasFound)
        {
			if (!string.IsNullOrEmpty(foundSound.name))
			{
				SoundManager.PlaySound(foundSound, transform.position, true);
				MobileVibrate.Success();
			}
		}

		// With the interface hidden, a first tap returns without marking the target found.
		if (Sett.ings.hideInterface)
		{
			return true;
		}

		if (wasFound)
		{
			TargetsPanel.instance.FindTarget(this);
			return true;
		}

		wasFound = true;
		FoundFeedback.Show(this);
		TargetsPanel.instance.FindTarget(this);

		LevelManager.TargetFound(this);

		return true;
	}

	public override float GetCurrentValue()
	{
		currentValue = wasFound ? 1f : 0f;
		return currentValue;
	}

	#region Static methods
	static public bool AllFound()
	{
		foreach (Findable c in targets)
		{
			if (!c.wasFound)
			{
				return false;
			}
		}
		return true;
	}

	static public int FoundCount()
	{
		int i = 0;

		foreach (Findable c in targets)
		{
			if (c.wasFound)
			{
				i++;
			}
		}

		return i;
	}

	public static int GetUnlockAmountForTargetCount(int targetCount)
    {
		// Example: 3 gives 3, 6 gives 4, 9 gives 5, 11 gives 6, 20 gives 14.
		if(targetCount <= 4)
        {
			return targetCount;
        }
		else if(targetCount == 5)
        {
			return 4;
        }
		else if (targetCount == 6)
		{
			return 4;
		}
		else if (targetCount == 7)
		{
			return 4;
		}
		else if (targetCount == 8)
		{
			return 5;
		}
		else if (targetCount == 9)
		{
			return 5;
		}
		else if (targetCount == 10)
		{
			return 5;
		}
		else if (targetCount == 11)
		{
			return 6;
		}
		else
        {
			return targetCount - 6;
        }
	}


	static public int TargetsLeftForUnlock()
    {
		int found = FoundCount();
		int needed = GetUnlockAmountForTargetCount(targets.Count);

		if(LevelResources.instance && LevelResources.instance.overrideTargetsToBeFound)
        {
			needed = LevelResources.instance.targetsToBeFound;
        }

		// Reaches zero or goes negative once enough targets are found.
		return needed - found;
	}

	static public int TargetsLeft()
	{
		return targets.Count - FoundCount();
	}

	static public bool LevelHasTargets()
	{
		return targets.Count > 0;
	}

	static public bool HasFindableById(string name)
	{
		foreach (Findable f in targets)
		{
			// Matching uses the GameObject name case-insensitively, and the first match in list
			// order wins.
			if (f.name.ToLower() == name.ToLower())
			{
				return true;
			}
		}

		return false;
	}

	static public Findable GetFindableById(string name)
	{
		foreach (Findable f in targets)
		{
			if (f.name.ToLower() == name.ToLower())
			{
				return f;
			}
		}

		Debug.LogError("Findable with name '" + name + "' doesn't exist!");

		return null;
	}
	#endregion

	public string GetLocalisationKey(string property)
	{
		// Example: level "Park", name "Dog" and property "Title" give "Targets/park-dog-title".
		return "Targets/" + LevelManager.CurrentLevel().ToLower() + "-" + name.ToLower() + "-" + property.ToLower();
	}

    private void OnDestroy()
    {
		if(targets != null)
			if(targets.Contains(this))
				targets.Remove(this);
    }
}
