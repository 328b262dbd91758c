/*
 * Runs the level-select screen. It holds the shared sprites and label prefab that level buttons
 * read and arranges the scrolling list for landscape or portrait. It also tracks which level
 * button is preferred for controller selection and scrolling. Awake reads the last played version
 * and sets up the layout and logo. Start scrolls to the first unfinished unlocked level.
 * Resolution, input-type and language events re-run the matching handlers. Opening the settings
 * panel disables the level buttons, and destroying the screen saves the current app version as the
 * last played one.
 */
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MiniatureTools;

public class LevelSelectionInterface : MonoBehaviour
{

    /// <summary>
    /// Assigned in Awake; LevelSelectionButton reads sprites and the version through it from its
    /// own Awake and Start.
    /// </summary>
    public static LevelSelectionInterface instance;

    /// <summary>
    /// Compared with each button's newInVersion to decide New labels; it is set only at runtime
    /// from saved preferences.
    /// </summary>
    [NonSerialized] public float lastPlayedVersion = 1f;

    public Sprite levelLock;
    public Sprite levelAvailable;
    public Sprite levelInProgress;
    public Sprite levelDone;
    public GameObject labelPrefab;

    public Sprite levelButtonNormalHover;
    public Sprite levelButtonControllerHover;

    public GameObject levelSelectionFirstSelected;
    /// <summary>
    /// Button to select when a controller is in use. It is updated by button selection, by
    /// ScrollToCorrectLevel and by SetPreferredSelectedLevelToFirstInLevelSet.
    /// </summary>
    private GameObject preferredSelectedLevel;
    public SettingsPanel settingsPanel;

    public RectTransform header;
    public RectTransform footer;
    public GameObject bottomCanvas;

    public ScrollViewSnappable scroller;

    public GameObject englishLogo;
    public GameObject chineseLogo;

    // Use this for initialization
    void Awake ()
    {
        instance = this;
        // Parsing with the invariant culture reads a stored "1.2" as 1.2 whatever the device
        // locale. With no stored value, the running app version is used. An unparsable value
        // becomes 100, which is not below any newInVersion up to 100, so those buttons show no New
        // label.
        if (!float.TryParse(PlayerPrefs2.GetString("LastPlayedVersion", Application.version), NumberStyles.Float, CultureInfo.InvariantCulture, out lastPlayedVersion))
        {
            lastPlayedVersion = 100f;
        }
        
        // Hidden at start; ToggleSettingsPanel shows it.
        settingsPanel.gameObject.SetActive(false);
        UpdateOrientation();
        CanvasHelper.OnResolutionOrOrientationChanged.AddListener(UpdateOrientation);
        OnLanguageChanged();
        I2.Loc.LocalizationManager.OnLocalizeEvent += OnLanguageChanged;
    }

    private void Start()
    {
        // Runs after every Awake in the scene, so this instance and the level buttons are set up
        // before the scroll target is chosen.
        ScrollToCorrectLevel();
        OnInputTypeChanged();
        ApplicationManager.onInputTypeChange.AddListener(OnInputTypeChanged);
    }

    void Update ()
    {
        
	}

    private void UpdateOrientation()
    {
        VerticalLayoutGroup layoutVertical = scroller.content.GetComponent<VerticalLayoutGroup>();
        HorizontalLayoutGroup layoutHorizontal = scroller.content.GetComponent<HorizontalLayoutGroup>();
        ContentSizeFitter fitter = scroller.content.GetComponent<ContentSizeFitter>();

        // The rect nearest the viewport centre is captured before the layout changes, so the same
        // level set can be re-centred after the switch.
        RectTransform rectClosestToCenter = scroller.GetRectClosestToCenter();

        if (ApplicationManager.isLandscape)
        {
            scroller.scrollHorizontally = true;
            if (layoutVertical != null)
            {
                // DestroyImmediate removes the old group at once, where a deferred Destroy would
                // leave it on the object while the new group is added in the same frame. The swap
                // only happens when the other group type is present, so repeated calls in one
                // orientation keep the existing group.
                DestroyImmediate(layoutVertical);
                InterfaceTools.AddLayoutGroup<HorizontalLayoutGroup>(scroller.content.gameObject, spacing:100f, alignment:TextAnchor.MiddleCenter);
            }
            // The content grows to its preferred width in landscape and to its preferred height in
            // portrait, matching the scroll direction.
            fitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            fitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;
            // Landscape anchors header and footer to the screen centre: the header's bottom edge
            // sits 250 above it and the footer's top edge 200 below it.
            header.anchorMax = header.anchorMin = new Vector2(0.5f, 0.5f);
            header.pivot = new Vector2(0.5f, 0f);
            header.anchoredPosition = new Vector2(0f, 250f);
            footer.anchorMax = footer.anchorMin = new Vector2(0.5f, 0.5f);
            footer.pivot = new Vector2(0.5f, 1f);
            footer.anchoredPosition = new Vector2(0f, -200f);
        }
        else
        {
            scroller.scrollHorizontally = false;
            if (layoutHorizontal != null)
            {
                DestroyImmediate(layoutHorizontal);
                InterfaceTools.AddLayoutGroup<VerticalLayoutGroup>(scroller.content.gameObject, spacing:50, alignment:TextAnchor.MiddleCenter);
            }
            fitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
            // Portrait pins the header to the top edge and the footer to the bottom edge.
            header.anchorMax = header.anchorMin = new Vector2(0.5f , 1f);
            header.pivot = new Vector2(0.5f, 1f);
            header.anchoredPosition = new Vector2(0f, 0f);
            footer.anchorMax = footer.anchorMin = new Vector2(0.5f, 0f);
            footer.pivot = new Vector2(0.5f, 0f);
            footer.anchoredPosition = new Vector2(0f, 0f);
        }
        // Rebuilds the layout now so SetTo measures the new positions.
        Canvas.ForceUpdateCanvases();
        scroller.SetTo(rectClosestToCenter);
    }

    private void OnInputTypeChanged()
    {
        if (ApplicationManager.currentInputType == InputType.Controller)
        {
            // While the settings panel is open, selection is left to it.
            if (!settingsPanel.gameObject.activeSelf)
            {
                EventSystem.current.SetSelectedGameObject(preferredSelectedLevel);
            }
        }
        else
        {
            // Pointer input shows no selected button.
            EventSystem.current.SetSelectedGameObject(null);
        }
    }
    private void ScrollToCorrectLevel()
    {
        string levelToGoTo = string.Empty;
        // Picks the first level in sequence order that is unlocked but not completed on set One,
        // or the first level when there is none. For example, with levels 1 and 2 completed and
        // level 3 unlocked, level 3 is chosen.
        for(int i = 0 ; i < LevelManager.levelSequence.Length; i ++)
        {
            if(SaveGame.HasLevelSessionData(LevelManager.levelSequence[i]) && SaveGame.GetLevelUnlocked(LevelManager.levelSequence[i]))
            {
                if(!SaveGame.GetLevelCompleted(LevelManager.levelSequence[i], Findable.Set.One))
                {
                    levelToGoTo = LevelManager.levelSequence[i];
                    break;
                }
            }
        }

        if(levelToGoTo == string.Empty)
        {
            levelToGoTo = LevelManager.levelSequence[0];
        }

        LevelSelectionButton[] levelSelectionButtons = FindObjectsOfType<LevelSelectionButton>();
        for(int i = 0; i < levelSelectionButtons.Length; i++)
        {
            if(levelSelectionButtons[i].name == levelToGoTo)
            {
                preferredSelectedLevel = levelSelectionButtons[i].gameObject;
                break;
            }
        }

        // Falls back to the configured first-selected object when no button carries the chosen
        // level name.
        if (preferredSelectedLevel == null)
        {
            Debug.LogWarning("Couldn't find a level button for " + levelToGoTo + " so can't scroll there...");
            preferredSelectedLevel = levelSelectionFirstSelected;
        }

        // Scrolls to the button's parent container rather than to the button itself.
        SetScrollToLevelSet(preferredSelectedLevel.transform.parent as RectTransform);

        if (ApplicationManager.currentInputType == InputType.Controller)
        {
            EventSystem.current.SetSelectedGameObject(preferredSelectedLevel);
        }
    }

    public void SetScrollToLevelSet(RectTransform rectToScrollTo)
    {
        Canvas.ForceUpdateCanvases();
        // Only direct children of the scroll content are valid targets; any other rect is ignored.
        for (int i = 0; i < scroller.content.childCount; i++)
        {
            if (rectToScrollTo == scroller.content.GetChild(i))
            {
                scroller.SetTo(rectToScrollTo);
                return;
            }
        }
    }

    public void SetPreferredSelectedLevelToFirstInLevelSet(RectTransform levelSet)
    {
        // Takes the first LevelSelectionButton found under the set in hierarchy order.
        LevelSelectionButton levelButton = levelSet.GetComponentInChildren<LevelSelectionButton>();
        if(levelButton != null)
        {
            preferredSelectedLevel = levelButton.gameObject;
        }
        else
        {
            Debug.LogError("Couldn't find a level to select under " + levelSet.name);
        }
    }

    private void AnimateScrollToLevelSet(RectTransform rectToScrollTo)
    {       
        // Uses the same direct-child check as SetScrollToLevelSet, but animates instead of jumping
        // and forces no canvas update.
        for (int i = 0; i < scroller.content.childCount; i++)
        {
            if (rectToScrollTo == scroller.content.GetChild(i))
            {
                scroller.AnimateTo(rectToScrollTo);
                return;
            }
        }
    }

    public void OnLevelButtonSelected(LevelSelectionButton button)
    {
        preferredSelectedLevel = button.gameObject;
        // Pointer selection records the preferred level without scrolling.
        if (ApplicationManager.currentInputType == InputType.Controller)
        {
            AnimateScrollToLevelSet(button.parentThemeRect);
        }
    }

    private void OnLanguageChanged()
    {
        // Any one of these checks shows the Chinese logo. They cover the game language, the device
        // language and the UI culture, so a device set to Chinese shows that logo even when the
        // game language differs.
        if (I2.Loc.LocalizationManager.CurrentLanguage.Contains("Chinese") || I2.Loc.LocalizationManager.CurrentLanguageCode.Contains("zh") || Application.systemLanguage == SystemLanguage.Chinese || Application.systemLanguage == SystemLanguage.ChineseSimplified || Application.systemLanguage == SystemLanguage.ChineseTraditional || System.Globalization.CultureInfo.CurrentUICulture.Name.Contains("zh"))
        {
            englishLogo.SetActive(false);
            chineseLogo.SetActive(true);
        }
        else
        {
            englishLogo.SetActive(true);
            chineseLogo.SetActive(false);
        }
    }
    public void ToggleSettingsPanel()
    {
        // Buttons are disabled rather than deactivated, so the list keeps its layout while they
        // stop reacting.
        if (settingsPanel.gameObject.activeSelf)
        {
            SetActiveAllLevelButtons(true);
            footer.gameObject.SetActive(true);
            settingsPanel.gameObject.SetActive(false);
            if (ApplicationManager.currentInputType == InputType.Controller)
            {
                EventSystem.current.SetSelectedGameObject(preferredSelectedLevel);
            }
        }
        else
        {
            SetActiveAllLevelButtons(false);
            footer.gameObject.SetActive(false);
            settingsPanel.gameObject.SetActive(true);
            // The settings panel sets its own selection once it is shown.
            settingsPanel.SetSelectedSettings();
        }
    }

    void SetActiveAllLevelButtons(bool active)
    {
        // Includes inactive children so buttons hidden at the time are switched as well.
        Button[] buttons = scroller.gameObject.GetComponentsInChildren<Button>(true);
        foreach (Button button in buttons)
        {
            button.enabled = active;
        }
    }

    public void OpenSubscribeForm()
    {
        Application.OpenURL("https://game.example/subscribe");
        // The flag is set as soon as the form is opened.
        PlayerPrefs2.SetInt("Subscribed", 1);
    }

    public void PlayButtonSound()
    {
        SoundManager.PlayInterfaceSound(new Sound("Toot", true));
    }

    public void PlayScrollTick()
    {
        SoundManager.PlayInterfaceSound(new Sound("TickTi", true));
    }

    public void PlayLevelStillLockedSound()
    {
        SoundManager.PlayInterfaceSound(new Sound("Error", true));
    }

    public void QuitGame()
    {
        ScreenFade.FadeInAndQuitGame();
    }

    void OnDestroy()
    {
        CanvasHelper.OnResolutionOrOrientationChanged.RemoveListener(UpdateOrientation);
        ApplicationManager.onInputTypeChange.RemoveListener(OnInputTypeChanged);
        I2.Loc.LocalizationManager.OnLocalizeEvent -= OnLanguageChanged;
        // The version saved here becomes lastPlayedVersion on the next visit to this screen; Save
        // writes it out immediately.
        PlayerPrefs2.SetString("LastPlayedVersion", Application.version);
        PlayerPrefs2.Save();
    }
}
