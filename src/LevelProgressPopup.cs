/*
 * Shows the end-of-level popup that offers moving on or staying. Open or OpenForGameCompleted
 * picks which of three sub-panels is visible and fills the localized header and button labels.
 * When the destination is a next level, Open also instantiates a preview prefab under the locator.
 * WaitAndAnimateIn then animates the panel in after one second. The flags set when the popup opens
 * decide where LoadLevel sends the player, and OnClosed destroys the preview and hides the panel.
 * The panel's rest position is recomputed whenever the canvas resolution or orientation changes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class LevelProgressPopup : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; the component that runs Awake last becomes the one other code reaches
    /// through this reference.
    /// </summary>
    public static LevelProgressPopup instance;
    public GameObject[] levelPreviewPrefabs;
    public AnimatableInterfacePanel panel;
    public Localize headerLabel;
    public GameObject levelPreviewPanel;
    public RectTransform levelPreviewLocator;
    /// <summary>
    /// Preview of the next level, instantiated in Open and destroyed in OnClosed.
    /// </summary>
    private GameObject levelPreview;
    public Localize nextLevelNameLabel;
    public GameObject menuPreviewPanel;
    public GameObject gameCompletedPanel;
    public Localize nextLevelButtonLabel;
    public Localize stayHereButtonLabel;
    /// <summary>
    /// Together with loadCredits, this decides the LoadLevel destination; loadCredits takes
    /// precedence over it.
    /// </summary>
    private bool loadNextLevel = true;
    private bool loadCredits;

    void Awake()
    {
        instance = this;
        panel.gameObject.SetActive(false);
        // With no arguments all three sub-panels are switched off until Open or
        // OpenForGameCompleted enables one.
        EnablePanel();
        CanvasHelper.OnResolutionOrOrientationChanged.AddListener(OnResolutionChanged);
        // Called once directly so the position is already correct before the first resolution
        // event fires.
        OnResolutionChanged();
    }

    private void OnResolutionChanged()
    {
        // Puts the panel half the reference height plus 400 below centre; for a reference height
        // of 1920 the y value is -960 - 400 = -1360.
        panel.positionAtZero = new Vector2(0f,  -CanvasHelper.GetReferenceResolution().y / 2f - 400f);
        panel.RecalculatePosition();
    }

    public void Open(bool foundAll = false, bool completedChallenge = false, bool goToNextLevel = false)
    {
        panel.gameObject.SetActive(true);
        // LoadLevel reads these flags later, so the button's destination is fixed when the popup
        // opens.
        this.loadNextLevel = goToNextLevel;
        loadCredits = false;

        // Find and show level preview
        if (loadNextLevel)
        {
            EnablePanel(levelPreview: true);
            GameObject prefabToLoad = null;
            for(int i = 0; i < levelPreviewPrefabs.Length; i ++)
            {
                // Preview prefabs are matched by GameObject name against the next level's name, so
                // each prefab must carry its level's exact name; the first match wins.
                if (levelPreviewPrefabs[i].name == LevelManager.NextLevel())
                {
                    prefabToLoad = levelPreviewPrefabs[i];
                    break;
                }
            }
            if(prefabToLoad)
            {
                levelPreview = Instantiate(prefabToLoad);
                // Passing false keeps the prefab's local position, rotation and scale relative to
                // the locator rather than its world placement.
                levelPreview.transform.SetParent(levelPreviewLocator, false);
                SpriteRenderer[] levelPreviewSprites = levelPreview.GetComponentsInChildren<SpriteRenderer>();
                // Puts the preview's sprites on the Interface sort layer and orders their depth
                // through LevelTools, so they sort together with the interface.
                MiniatureTools.LevelTools.SetSortLayer(levelPreviewSprites, "Interface");
                MiniatureTools.LevelTools.SortDepthRelativeToOutmost(levelPreviewSprites, 1);
            }
            else
            {
                Debug.LogError("No prefab for level icon with name " + LevelManager.NextLevel() + " was found...");
            }
            // Term keys are built from the level name, so a level named Harbor gives
            // "Interface/Harbor-name".
            nextLevelNameLabel.SetTerm("Interface/" + LevelManager.NextLevel() + "-name");
        }
        else
        {
            EnablePanel(menuPreview:true);
        }
        

        // foundAll takes precedence over completedChallenge. In every branch, the next-level
        // button reads "<level>-goto" when goToNextLevel is true and the Menu term otherwise. Only
        // the last branch changes the header depending on the destination.
        if (foundAll)
        {
            headerLabel.SetTerm("Interface/AllTargetsFound");
            stayHereButtonLabel.SetTerm("Interface/StayHereLonger");
            if(goToNextLevel)
            {
                nextLevelButtonLabel.SetTerm("Interface/" + LevelManager.NextLevel() + "-goto");
            }
            else
            {
                nextLevelButtonLabel.SetTerm("Interface/Menu");
            }
        }
        else if (completedChallenge)
        {
            headerLabel.SetTerm("Interface/ChallengeFinished");
            stayHereButtonLabel.SetTerm("Interface/StayHereLonger");
            if (goToNextLevel)
            {
                nextLevelButtonLabel.SetTerm("Interface/" + LevelManager.NextLevel() + "-goto");
            }
            else
            {
                nextLevelButtonLabel.SetTerm("Interface/Menu");
            }
        }
        else
        {
            stayHereButtonLabel.SetTerm("Interface/StayHere");
            if(goToNextLevel)
            {
                headerLabel.SetTerm("Interface/NextAreaUnlocked");
                nextLevelButtonLabel.SetTerm("Interface/" + LevelManager.NextLevel() + "-goto");
            }
            else
            {
                headerLabel.SetTerm("Interface/AllAreasPlayed");
                nextLevelButtonLabel.SetTerm("Interface/Menu");
            }
        }

        // Labels and preview are already set up before the delayed slide-in makes them visible.
        StartCoroutine(WaitAndAnimateIn());
    }

    public void OpenForGameCompleted()
    {
        // Open clears this flag again.
        loadCredits = true;
        panel.gameObject.SetActive(true);
        headerLabel.SetTerm("Interface/CompletedTheGame");
        nextLevelButtonLabel.SetTerm("Interface/FindOutWhatsNext");
        // Only the game-completed sub-panel is shown; the preview and menu sub-panels are switched
        // off.
        EnablePanel(gameCompleted:true);
        StartCoroutine(WaitAndAnimateIn());
    }

    public void LoadLevel()
    {
        // Checks run in order: credits, then next level, else level select. For example,
        // OpenForGameCompleted after an Open with goToNextLevel true still leads to the credits.
        if (loadCredits)
        {
            InGameInterface.instance.GoToCredits();
        }
        else if (loadNextLevel)
        {
            InGameInterface.instance.GoToNextLevel();
        }
        else
        {
            InGameInterface.instance.GoToLevelSelect();
        }
    }
    public void Close()
    {
        // Only starts the outward animation; hiding the panel and destroying the preview happen in
        // OnClosed.
        panel.AnimateOut();
        InGameControllerInterface.ContinueInGame();
    }

    public void OnOpened()
    {
        InGameControllerInterface.SetSelectedLevelProgressPopup();
    }

    public void OnClosed()
    {
        // Removes the preview that Open created, so the next Open starts without it.
        Destroy(levelPreview);
        panel.gameObject.SetActive(false);
    }  

    IEnumerator WaitAndAnimateIn()
    {
        yield return new WaitForSeconds(1f);
        // Closes the target info panel without returning to the game before this panel slides in.
        TargetInfo.instance.Close(backToGame: false);
        panel.AnimateIn();
    }

    private void EnablePanel(bool levelPreview = false, bool menuPreview = false, bool gameCompleted = false)
    {
        // Each sub-panel whose flag is passed as true is shown; every other one is hidden.
        levelPreviewPanel.SetActive(levelPreview);
        menuPreviewPanel.SetActive(menuPreview);
        gameCompletedPanel.SetActive(gameCompleted);
    }

    private void OnDestroy()
    {
        // Unsubscribes so the static event keeps no reference to this destroyed component.
        CanvasHelper.OnResolutionOrOrientationChanged.RemoveListener(OnResolutionChanged);
    }
}
