/*
 * Drives one level button on the level-select screen. Start works out whether the level named
 * after this GameObject is unlocked. It checks built-in unlocks, the settings override, saved
 * flags and the progress of the neighbouring levels in LevelManager.levelSequence. It can write a
 * newly derived unlock back to SaveGame. It then shows either a localized label or a status dot,
 * using sprites from LevelSelectionInterface.instance. Play loads the level when it is unlocked
 * and otherwise reacts to the locked press. Selection and input-type changes feed back into
 * LevelSelectionInterface for scrolling and hover sprites.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LevelSelectionButton : MonoBehaviour, ISelectHandler {

    public RectTransform parentThemeRect;
    /// <summary>
    /// Marks a placeholder area; Start only labels it and leaves it locked.
    /// </summary>
    public bool futureArea;
    /// <summary>
    /// Version in which the area appeared; values above 1 get a New label when the last played
    /// version is lower.
    /// </summary>
    public float newInVersion = 1f;

    public Image dot;
    public PlaySound sound;

    private bool levelUnlocked = false;
    private Button button;
	
    void Awake()
    {
        button = GetComponent<Button>();
        // Runs from Awake, so LevelSelectionInterface.instance must already be assigned at this
        // point.
        OnInputTypeChanged();
        ApplicationManager.onInputTypeChange.AddListener(OnInputTypeChanged);
    }

    void OnDestroy()
    {
        ApplicationManager.onInputTypeChange.RemoveListener(OnInputTypeChanged);
    }

    private void OnInputTypeChanged()
    {
        // Controller and pointer input use different hover sprites; the highlighted and selected
        // states both get the same sprite.
        if (ApplicationManager.currentInputType == InputType.Controller)
        {
            SpriteState newState = new SpriteState();
            newState.highlightedSprite = LevelSelectionInterface.instance.levelButtonControllerHover;
            newState.selectedSprite = LevelSelectionInterface.instance.levelButtonControllerHover;
            button.spriteState = newState;
        }
        else
        {
            SpriteState newState = new SpriteState();
            newState.highlightedSprite = LevelSelectionInterface.instance.levelButtonNormalHover;
            newState.selectedSprite = LevelSelectionInterface.instance.levelButtonNormalHover;
            button.spriteState = newState;
        }
    }

    // Use this for initialization
    void Start ()
    {
        // Future areas stop here, so levelUnlocked stays false and Play takes the subscribe or
        // locked branch.
        if (futureArea)
        {
            AddLabel("Interface/Future");
            return;
        }
        if (LevelManager.IsUnlockedLevel(name))
        {
            levelUnlocked = true;
        }

        // The grey dot marks a level that is open only because of the unlock-all setting.
        if (!levelUnlocked && Sett.ings && Sett.ings.unlockAllLevels)
        {
            levelUnlocked = true;
            dot.color = Color.grey;
        }

        // Each check runs only while the level is still locked, so the first source that unlocks
        // it wins.
        if (!levelUnlocked && SaveGame.HasLevelSessionData(name))
        {
            levelUnlocked = SaveGame.GetLevelUnlocked(name);
        }

        if (!levelUnlocked && SaveGame.HasLevelSessionData(name))
        {
            levelUnlocked = SaveGame.GetLevelForceAllFound(name);
        }

        // Check if level is unlocked because the current level is completed
        if (!levelUnlocked)
        {
            bool shouldBeUnlocked = false;
            if (name != LevelManager.levelSequence[0])
            {
                string previousLevel = LevelManager.PreviousLevel(name);
                bool isPreviousUnlocked = false;
                if(SaveGame.HasLevelSessionData(previousLevel))
                {
                    isPreviousUnlocked = SaveGame.GetLevelUnlocked(previousLevel);
                }
                if (isPreviousUnlocked)
                {
                    if(SaveGame.GetLevelChallengeCompleted(previousLevel) || SaveGame.GetLevelEnoughFound(previousLevel, LevelManager.targetSet))
                    {
                        shouldBeUnlocked = true;
                    }
                }
            }

            string nextLevel = string.Empty;
            if (!shouldBeUnlocked && name != LevelManager.levelSequence[LevelManager.levelSequence.Length-1])
            {
                nextLevel = LevelManager.NextLevel(name);
                // A next level that LevelManager unlocks by itself says nothing about this one, so
                // only a saved unlock of the next level counts.
                if (!LevelManager.IsUnlockedLevel(nextLevel) && SaveGame.HasLevelSessionData(nextLevel))
                {
                    shouldBeUnlocked = SaveGame.GetLevelUnlocked(nextLevel);
                }
            }

            if (shouldBeUnlocked)
            {
                Debug.Log("Found a level that should be unlocked:" + name + ". Unlocking now!");
                // Session data is created first so the unlocked flag has an entry to be stored in.
                if(!SaveGame.HasLevelSessionData(name))
                {
                    SaveGame.AddLevelSessionData(name);
                }
                SaveGame.SetLevelUnlocked(name, true);
                levelUnlocked = true;
            }
        }
        
        
        
        if (levelUnlocked)
        {
            // The badge is chosen in this order: New label, then done from the forced all-found
            // flag, then from the find counts. For example, 3 of 10 found gives in progress and 10
            // of 10 gives done. With 0 found, it gives done only if the challenge was completed,
            // else available.
            if (newInVersion > 1f && LevelSelectionInterface.instance.lastPlayedVersion < newInVersion)
            {
                AddLabel("Interface/New");
            }
            else if (SaveGame.HasLevelSessionData(name) && SaveGame.GetLevelForceAllFound(name))
            {
                dot.sprite = LevelSelectionInterface.instance.levelDone;
            }
            else
            {
                int found = SaveGame.GetFindablesFoundCount(name, LevelManager.targetSet);
                int total = SaveGame.GetFindablesTotalCount(name, LevelManager.targetSet);
                if (found == 0)
                {
                    if (SaveGame.HasLevelSessionData(name) && SaveGame.GetLevelChallengeCompleted(name))
                    {
                        dot.sprite = LevelSelectionInterface.instance.levelDone;
                    }
                    else
                    {
                        dot.sprite = LevelSelectionInterface.instance.levelAvailable;
                    }
                }
                else if (found == total)
                {
                    dot.sprite = LevelSelectionInterface.instance.levelDone;
                }
                else
                {
                    dot.sprite = LevelSelectionInterface.instance.levelInProgress;
                }
            }
            
        }
        else
        {
            dot.sprite = LevelSelectionInterface.instance.levelLock;
        }
        // Resizes the dot to whichever sprite was chosen, the lock sprite included.
        dot.SetNativeSize();
    }

    void AddLabel(string term)
    {
        // The label takes the dot's place; the dot is hidden, not destroyed.
        dot.gameObject.SetActive(false);
        GameObject newLabel = Instantiate(LevelSelectionInterface.instance.labelPrefab);
        // Passing false keeps the label prefab's local offset inside the button.
        newLabel.transform.SetParent(transform, false);
        newLabel.GetComponentInChildren<I2.Loc.Localize>().SetTerm(term);
    }

    public void OnSelect(BaseEventData eventData)
    {
        // Lets the interface remember this button as the level to reselect and scroll to.
        LevelSelectionInterface.instance.OnLevelButtonSelected(this);
    }

    public void Play()
    {
        if (levelUnlocked)
        {
            // A button always starts its level on target set One.
            LevelManager.targetSet = Findable.Set.One;
            LevelManager.LoadLevel(gameObject.name, 0f);
            // The sound plays only when a clip name is set.
            if (!string.IsNullOrEmpty(sound.sound.name))
            {
                sound.Play();
            }
            MobileVibrate.Tap();
        }
        else
        {
            // OpenSubscribeForm stores Subscribed as 1, so after the first press on a future area,
            // later presses play the locked sound instead.
            if(futureArea && PlayerPrefs2.GetInt("Subscribed", 0) == 0)
            {
                LevelSelectionInterface.instance.OpenSubscribeForm();
            }
            else
            {
                LevelSelectionInterface.instance.PlayLevelStillLockedSound();
            }
        }    
    }


}
