/*
 * Decides what the level's progress area shows: a count of targets left, a challenge hint, or a
 * next-area button. ShowTheCorrectStuff runs on input type changes and on resolution or
 * orientation changes. It refreshes the unlock and completion flags and picks the view. Each view
 * sets progressTerm, a localization key read through GetProgressTerm. LoadLevel later picks
 * credits, the next level or level select from the same flags.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;
using I2.Loc;

public class LevelProgressPanel : MonoBehaviour
{
    public static LevelProgressPanel instance;

    public GameObject progressPanel;
    public GameObject progressTargetsPanel;
    public GameObject progressChallengePanel;

    public GameObject nextAreaButton;
    public GameObject nextAreaForControllers;
    public GameObject nextAreaController;
    public GameObject nextAreaTvOS;

    public Text targetsLeftToUnlockLabel;

    /// <summary>
    /// Empty until a Show method runs.
    /// </summary>
    private string progressTerm = "";

    /// <summary>
    /// Only ever set to true, so once unlocked or completed these stay true for the panel's
    /// lifetime.
    /// </summary>
    private bool nextAreaUnlocked;
    private bool nextAreaCompleted;

    /// <summary>
    /// Set by ShowCreditsNext. It takes priority in LoadLevel and picks the FindOutWhatsNext term.
    /// </summary>
    private bool loadCredits;

    void Awake()
    {
        instance = this;
    }

    private void OnEnable() {
        CanvasHelper.OnResolutionOrOrientationChanged.AddListener(ShowTheCorrectStuff);
    }

    private void OnDisable() {
        CanvasHelper.OnResolutionOrOrientationChanged.RemoveListener(ShowTheCorrectStuff);
    }

    private void Start()
    {
        // Session data is created only when none exists yet for this level.
        if (!SaveGame.HasLevelSessionData(LevelManager.CurrentLevel()))
        {
            SaveGame.AddLevelSessionData(LevelManager.CurrentLevel());
        }
    }

    public void ShowTheCorrectStuff()
    {
        CheckCompletionAndLocks();

        if (Findable.LevelHasTargets()) {
            if (Findable.TargetsLeftForUnlock() <= 0) {
                ShowLoadLevelButton();
            }
            else
            {
                ShowTargetsLeft();
            }
        }
        else
        {
            if (SaveGame.GetLevelChallengeCompleted(LevelManager.CurrentLevel()))
            {
                ShowLoadLevelButton();
            }
            else
            {
                ShowChallenge();
            }
        }
    }

    public string GetProgressTerm()
    {
        return progressTerm;
    }

    private void CheckCompletionAndLocks()
    {
        // The last level counts as both unlocked and completed, so its button leads to the menu or
        // to credits.
        if (LevelManager.CurrentLevelIsLastLevel()) {
            nextAreaUnlocked = true;
            nextAreaCompleted = true;

            return;
        }

        string nextLevel = LevelManager.NextLevel();

        //check if unlocked now 
        if (LevelManager.IsUnlockedLevel(nextLevel))
        {
            nextAreaUnlocked = true;
        }
        else
        {
            //check if unlocked in the past
            if (SaveGame.HasLevelSessionData(nextLevel))
            {
                if (SaveGame.GetLevelUnlocked(nextLevel))
                {
                    nextAreaUnlocked = true;
                }
            }
        }

        if (SaveGame.GetLevelCompleted(nextLevel, LevelManager.targetSet))
        {
            nextAreaCompleted = true;
        }
    }

    public bool IsNextAreaUnlocked()
    {
        return nextAreaUnlocked;
    }

    public void ShowTargetsLeft()
    {


        ShowProgressPanel(true);
        ShowTargetsPanel(true);

        int targetsLeft = Findable.TargetsLeftForUnlock();

        targetsLeftToUnlockLabel.text = targetsLeft.ToString();

        if (nextAreaUnlocked)
        {
            // One target left picks the singular key, and 0 or 3 pick the plural. The EndGame
            // variants apply once the next area is already unlocked.
            progressTerm = (targetsLeft == 1) ? "Interface/FindOneMoreTargetEndGame" : "Interface/FindXMoreTargetsEndGame";
        }
        else
        {
            progressTerm = (targetsLeft == 1) ? "Interface/FindOneMoreTarget" : "Interface/FindXMoreTargets";
        }
    }

    public void ShowChallenge()
    {
        ShowProgressPanel(true);
        ShowTargetsPanel(false);

        // The hint key is built from the current level's name.
        progressTerm = "Interface/NoTargetsHint-" + LevelManager.CurrentLevel();
    }

    public void ShowLoadLevelButton()
    {
        // Flags are rechecked because ShowCreditsNext reaches here without ShowTheCorrectStuff.
        CheckCompletionAndLocks();

        ShowProgressPanel(false);

        // An uncompleted next area gets a "<next level>-goto" key. A completed one gets credits or
        // back-to-menu. On the last level nextAreaCompleted is true, so NextLevel is not used for
        // the key.
        if (!nextAreaCompleted)
        {
            progressTerm = "Interface/" + LevelManager.NextLevel() + "-goto";
        }
        else
        {
            if (loadCredits)
            {
                progressTerm = "Interface/FindOutWhatsNext";
            }
            else {
                progressTerm = "Interface/BackToMenu";
            }
        }

        InGameControllerInterface.ShowNextAreaControlsHint();

        // A controller with an unlocked area swaps the clickable button for the controller
        // variant, tvOS or general. In every other case the clickable button shows.
        if(ApplicationManager.currentInputType == InputType.Controller && nextAreaUnlocked) {
            nextAreaButton.SetActive(false);
            nextAreaForControllers.SetActive(true);

            nextAreaController.SetActive(Application.platform != RuntimePlatform.tvOS);
            nextAreaTvOS.SetActive(Application.platform == RuntimePlatform.tvOS);
        } else {
            nextAreaButton.SetActive(true);
            nextAreaForControllers.SetActive(false);
        }
    }

    private void ShowProgressPanel(bool show)
    {
        // The progress panel and both next-area buttons are shown mutually exclusively.
        progressPanel.SetActive(show);
        nextAreaButton.SetActive(!show);
        nextAreaForControllers.SetActive(!show);
    }

    private void ShowTargetsPanel(bool show)
    {
        progressTargetsPanel.SetActive(show);
        progressChallengePanel.SetActive(!show);
    }

    public void ShowCreditsNext() {
        loadCredits = true;

        ShowLoadLevelButton();
    }

    public void LoadLevel()
    {
        // Credits win first, then the next level if it is not completed, otherwise level select.
        // Target info closes in every case.
        if (loadCredits) {
            InGameInterface.instance.GoToCredits();
        }
        else if (!nextAreaCompleted)
        {
            InGameInterface.instance.GoToNextLevel();
        }
        else
        {
            InGameInterface.instance.GoToLevelSelect();
        }

        TargetInfo.instance.Close(false);
    }
}
