/*
 * Routes controller input during a level through six mode flags: in game, clue scroller, options,
 * settings, progress popup and untranslated popup. Update reads Rewired player 0 each frame, but
 * only while the input type is Controller. It maps cancel to a step between modes, the secondary
 * axis to opening target info, and Next Area to loading the next level. Each SetSelected method,
 * and ContinueInGame, sets one flag through SetState and then calls UpdateInterfaceState, which
 * applies cursor, camera, interaction, scrolling and tvOS label settings. OnInputTypeChange
 * reapplies all of this whenever the input type switches.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using Rewired;

public class InGameControllerInterface : MonoBehaviour
{
    /// <summary>
    /// Starts true, so a level opens in the in-game mode before any SetState call.
    /// </summary>
    private bool inGame = true;

    /// <summary>
    /// Set in Awake and cleared in OnDestroy. The static members reach the component through this
    /// field, and only isActive and TvOSDoubleQuickTap test it for null.
    /// </summary>
    private static InGameControllerInterface instance;
    public static bool isActive { get { return (instance != null); } }

    public ScrollViewSnappable scroller;

    public GameObject optionsPanelInScroller;
    public GameObject optionsFirstSelected;
    public SettingsPanel settingsPanel;

    public GameObject progressPopupFirstSelected;

    public GameObject notTranslatedFirstSelected;

    public GameObject controlsPanel;

    public AnimatableInterfacePanel controlHintsAnimatable;

    public GameObject controllerHintsPanel;

    public GameObject nintendoSwitchJoyconHintsPanel;

    public GameObject tvOSHintsPanel;
  
    public GameObject controllerNextAreaButtonPanel;

    public I2.Loc.Localize tvOSTouchAreaLabel;
    public I2.Loc.Localize tvOSMenuButtonLabel;

    public GameObject tvOSPlayButtonButtonPanel;
    public GameObject nintendoSwitchNextAreaButtonPanel;

    /// <summary>
    /// Every SetState call in this class passes exactly one of these as true. Update's cancel
    /// handling and UpdateInterfaceState test them in the same order as SetState's parameters.
    /// </summary>
    private bool inScroll, inOptions, inSettings, inProgressPopup, inNotLocalizedPopup;

    /// <summary>
    /// Rewired player 0, fetched in Awake. Every action and axis name read in Update belongs to
    /// this player.
    /// </summary>
    private Player input;


    //TVOS
    private float timeTouchBegan;
    /// <summary>
    /// Time the tracked finger last lifted. A second quick tap compares against it to decide
    /// whether it completes a double tap.
    /// </summary>
    private float timeTouchEnded;
    private Vector2 touchStartPosition;

    /// <summary>
    /// fingerId of the touch whose Began phase was last seen, -1 before any touch. An Ended phase
    /// is only judged when it belongs to this finger.
    /// </summary>
    private int lastTouch = -1;

    /// <summary>
    /// True after one lone quick tap, while a second is awaited.
    /// </summary>
    private bool lastTouchWasQuickTap = false;

    /// <summary>
    /// Cleared at the start of every tvOS check and set only on the frame a second quick tap
    /// completes, so callers of TvOSDoubleQuickTap see it for one frame.
    /// </summary>
    private bool doubleQuickTap = false;

    private void Awake()
    {
        instance = this;

        input = ReInput.players.GetPlayer(0);

        // Exactly one hint panel family is enabled, chosen by platform. EnablePanel's defaults
        // switch the other two off.
        if(Application.platform == RuntimePlatform.tvOS) {
            EnablePanel(controllerHints: false, tvOSHints: true);
        } else if (Application.platform == RuntimePlatform.Switch) {
            EnablePanel(controllerHints: false, nintendoSwitchHints: true);
        } else {
            EnablePanel(controllerHints: true);
        }
    }

    private void Start()
    {
        // Runs once so the interface matches the current input type before any change event fires.
        // The listener added next is removed in OnDestroy.
        OnInputTypeChange();

        ApplicationManager.onInputTypeChange.AddListener(OnInputTypeChange);
    }

    private void Update()
    {
        // Mouse or touch input skips all controller handling, including the tvOS tap check.
        if (ApplicationManager.currentInputType != InputType.Controller) return;

        if(Application.platform == RuntimePlatform.tvOS) {
            UpdateTvOSZoomCheck();

            // On tvOS, a Tap while in the clue scroller returns to the game.
            if (input.GetButtonDown("Tap") && inScroll)
            {
                ContinueInGame();
            }
        }

        // Cancel is ignored while the targets panel disallows target info. When in game, tvOS
        // enters the scroller and snaps it to the nearest active rect, while other platforms open
        // options. From the scroller, cancel opens options. From options, tvOS loads the menu and
        // others close target info. Settings and the two popups close through their own owners,
        // which change state themselves.
        if (input.GetButtonDown("UICancel") && TargetsPanel.instance.allowTargetInfoToBeOpened)
        {
            if (inGame)
            {
                if(Application.platform == RuntimePlatform.tvOS) {
                    SetSelectedScroll();
                    TargetsPanel.instance.SnapScrollerToClosestActiveRect(true);
                } else {
                    InGameInterface.instance.PlaySoundButton();
                    TargetInfo.instance.OpenOptions();
                }
            }
            else if (inScroll)
            {
                InGameInterface.instance.PlaySoundButton();
                TargetInfo.instance.OpenOptions();
            }
            else if (inOptions)
            {
                InGameInterface.instance.PlaySoundButton();
                if (Application.platform == RuntimePlatform.tvOS) LevelManager.LoadMenu();
                else TargetInfo.instance.Close(true);
            }
            else if (inSettings)
            {
                InGameInterface.instance.CloseSettings();
            }
            else if (inProgressPopup)
            {
                LevelProgressPopup.instance.Close();
            }
            else if (inNotLocalizedPopup)
            {
                NotLocalizedPopup.instance.Close();
            }
        }

        if(Application.platform != RuntimePlatform.tvOS && inGame && TargetInfo.instance.IsClosedAndCanBeOpened()) {
            // Clues run horizontally when the targets panel sits at the bottom, so the horizontal
            // secondary axis is read there and the vertical one otherwise.
            string secondaryAxis = TargetsPanel.instance.currentTargetsPanelPosition == TargetsPanel.PanelPosition.Bottom ? "UIHorizontalSecondary" : "UIVerticalSecondary";

            // Dead zone of 0.2 on the raw value: -0.5 opens target info, 0.1 does not. It opens
            // only if the level has targets or its challenge is not yet completed.
            if (Mathf.Abs(input.GetAxisRaw(secondaryAxis)) > 0.2f) {
                if (Findable.LevelHasTargets()) {
                    TargetInfo.instance.OpenForLastRect();
                }
                else if (!SaveGame.GetLevelChallengeCompleted(LevelManager.CurrentLevel()))
                {
                    TargetInfo.instance.OpenForLastRect();
                }
            }
        }

        if (input.GetButtonDown("Next Area"))
        {
            // Next Area loads a level only once it is unlocked. Otherwise it plays the error sound
            // and does nothing else.
            if (LevelProgressPanel.instance.IsNextAreaUnlocked())
            {
                LevelProgressPanel.instance.LoadLevel();
            }
            else
            {
                InGameInterface.instance.PlaySoundError();
            }
        }
    }

    private void OnInputTypeChange()
    {
        // The progress panel is refreshed first, because its button layout depends on the input
        // type.
        LevelProgressPanel.instance.ShowTheCorrectStuff();

        if (ApplicationManager.currentInputType == InputType.Controller)
        {
            scroller.enableSecondaryControls = true;

            // The on-screen controls preference defaults to 1, shown.
            if (PlayerPrefs2.GetInt("ShowOnScreenControls", 1) == 1)
            {
                ShowOnScreenControls(true);
            }
            else
            {
                ShowOnScreenControls(false);
            }
            // A level flagged noInterface hides the controls whatever the preference says.
            if (LevelResources.instance != null && LevelResources.instance.noInterface) {
                ShowOnScreenControls(false);
            }


            // Reopening whatever target info had open puts the controller focus in place. Options
            // also switches the state through SetSelectedOptions, and Progress reopens on the rect
            // nearest the scroller's center.
            if (TargetInfo.instance.openedType == TargetInfo.InfoType.Options)
            {
                TargetInfo.instance.OpenOptions();
                SetSelectedOptions();
            }
            else if (TargetInfo.instance.openedType == TargetInfo.InfoType.Progress)
            {
                TargetInfo.instance.OpenForRect(scroller.GetRectClosestToCenter());
            }

            // A popup still open keeps its mode and regains its first selected element.
            if (inProgressPopup)
            {
                SetSelectedLevelProgressPopup();
            }
            else if (inNotLocalizedPopup)
            {
                SetSelectedNotLocalizedPopup();
            }
        }
        else
        {
            scroller.enableSecondaryControls = false;

            ShowOnScreenControls(false);

            CustomCursor.SetCursorVisible(true);

            // Switching away from the controller closes options if they were open.
            if (inOptions)
            {
                TargetInfo.instance.Close(true);
            }
        }

        if (TargetInfo.instance.GetLastOpenedRect() != null) {
            // Layout is forced first so the scroller jumps using current rect positions.
            Canvas.ForceUpdateCanvases();
            scroller.SetTo(TargetInfo.instance.GetLastOpenedRect());
        }

        UpdateInterfaceState();
    }

    /// <summary>
    /// Detects a double quick tap from touch 0. A quick tap lasts under 0.4 s and moves under 150
    /// pixels. Example: a quick tap ends at t=10.0 and the next quick tap ends at t=10.5, under 0.8
    /// s later, so doubleQuickTap turns true. The pending flag is cleared, so a third tap starts a
    /// new pair. A slow or long tap clears the pending flag, and so does a Tap action press.
    /// </summary>
    private void UpdateTvOSZoomCheck() {
        doubleQuickTap = false;

        if (input.GetButtonDown("Tap")) {
            lastTouchWasQuickTap = false;
        }

        if (Inp.ut.touchCount > 0) {
            Touch touch = Inp.ut.GetTouch(0);

            if (touch.phase == TouchPhase.Began) {
                lastTouch = touch.fingerId;
                timeTouchBegan = Time.time;
                
                touchStartPosition = touch.position;
            }

            if (touch.phase == TouchPhase.Ended && touch.fingerId == lastTouch) {
                if (Time.time - timeTouchBegan < 0.4f && (touchStartPosition - touch.position).magnitude < 150) {
                    bool saveLastQuickTap = true;

                    if (lastTouchWasQuickTap) {
                        saveLastQuickTap = false;

                        // timeTouchEnded still holds the first tap's end here, because it is only
                        // updated afterwards.
                        if (Time.time - timeTouchEnded < 0.8f) {
                            doubleQuickTap = true;
                        }
                    }

                    lastTouchWasQuickTap = saveLastQuickTap;
                }
                else
                {
                    lastTouchWasQuickTap = false;
                }

                // Recorded for every end of the tracked finger, quick or not.
                timeTouchEnded = Time.time;
            }
        }
    }

    public static bool TvOSDoubleQuickTap() {
        // Returns false when no instance exists, such as outside a level.
        if (instance == null) return false;

        return instance.doubleQuickTap;
    }

    /// <summary>
    /// All three platform variants are activated together.
    /// </summary>
    public static void ShowNextAreaControlsHint() {
        instance.controllerNextAreaButtonPanel.SetActive(true);
        instance.tvOSPlayButtonButtonPanel.SetActive(true);
        instance.nintendoSwitchNextAreaButtonPanel.SetActive(true);
    }

    //STATES
    private void SetState(bool game = false, bool options = false, bool settings = false, bool scroll = false, bool progressPopup = false, bool notLocalizedPopup = false)
    {
        // Every flag is assigned, so one named argument clears the other five.
        inGame = game;
        inOptions = options;
        inSettings = settings;
        inScroll = scroll;
        inProgressPopup = progressPopup;
        inNotLocalizedPopup = notLocalizedPopup;
    }

    public static void ContinueInGame()
    {
        instance.SetState(game: true);
        instance.UpdateInterfaceState();

        if (ApplicationManager.currentInputType == InputType.Controller)
        {
            // Clears the UI selection so no button keeps controller focus once play resumes.
            EventSystem.current.SetSelectedGameObject(null);
        }

        InteractionManager.instance.AvoidInputAfterUIEvent();
    }

    public static void SetSelectedScroll()
    {
        instance.SetState(scroll: true);
        instance.UpdateInterfaceState();
    }

    public static void SetSelectedOptions()
    {
        instance.SetState(options: true);
        instance.UpdateInterfaceState();

        if (ApplicationManager.currentInputType == InputType.Controller)
        {
            EventSystem.current.SetSelectedGameObject(instance.optionsFirstSelected);
        }
    }

    public static void SetSelectedSettings()
    {
        instance.SetState(settings: true);
        instance.UpdateInterfaceState();

        // The settings panel chooses its own first selected element.
        instance.settingsPanel.SetSelectedSettings();
    }

    public static void SetSelectedLevelProgressPopup()
    {

        instance.SetState(progressPopup: true);
        instance.UpdateInterfaceState();

        if (ApplicationManager.currentInputType == InputType.Controller)
        {
            EventSystem.current.SetSelectedGameObject(instance.progressPopupFirstSelected);
        }
    }

    public static void SetSelectedNotLocalizedPopup()
    {
        instance.SetState(notLocalizedPopup: true);
        instance.UpdateInterfaceState();

        if (ApplicationManager.currentInputType == InputType.Controller)
        {
            EventSystem.current.SetSelectedGameObject(instance.notTranslatedFirstSelected);
        }
    }

    //UPDATE STATE
    private void UpdateInterfaceState()
    {
        // In game, scrolling stays on except on tvOS, where the scroller mode handles it. In
        // options, a controller locks camera, interaction and scrolling, while pointer input keeps
        // the scene usable beside the panel. Settings and popups always lock all three, and only
        // the cursor depends on the input type.
        if (inGame)
        {
            CustomCursor.SetCursorVisible(true);
            CameraControls.instance.SetControllable(true);
            InteractionManager.instance.SetInteractable(true);

            if(Application.platform == RuntimePlatform.tvOS) scroller.ToggleScrolling(false);
            else scroller.ToggleScrolling(true);

            // I2 localization terms for the tvOS hint labels. Every branch sets both labels.
            tvOSTouchAreaLabel.SetTerm("Interface/TouchAreaTvOS");
            tvOSMenuButtonLabel.SetTerm("Interface/ScrollThroughClues");
        }
        else if (inScroll)
        {
            CustomCursor.SetCursorVisible(false);
            CameraControls.instance.SetControllable(false);
            InteractionManager.instance.SetInteractable(false);
            scroller.ToggleScrolling(true);

            tvOSTouchAreaLabel.SetTerm("Interface/Continue");
            tvOSMenuButtonLabel.SetTerm("Interface/Options");
        }
        else if (inOptions)
        {
            if (ApplicationManager.currentInputType == InputType.Controller)
            {
                CustomCursor.SetCursorVisible(false);
                CameraControls.instance.SetControllable(false);
                InteractionManager.instance.SetInteractable(false);
                scroller.ToggleScrolling(false);
            }
            else
            {
                CustomCursor.SetCursorVisible(true);
                CameraControls.instance.SetControllable(true);
                InteractionManager.instance.SetInteractable(true);

                scroller.ToggleScrolling(true);
            }

            tvOSTouchAreaLabel.SetTerm("Interface/NavigateInterface");
            tvOSMenuButtonLabel.SetTerm("Interface/Menu");
        }
        else if (inSettings || inProgressPopup || inNotLocalizedPopup)
        {
            if (ApplicationManager.currentInputType == InputType.Controller)
            {
                CustomCursor.SetCursorVisible(false);
            }
            else
            {
                CustomCursor.SetCursorVisible(true);
            }

            CameraControls.instance.SetControllable(false);
            InteractionManager.instance.SetInteractable(false);
            scroller.ToggleScrolling(false);

            tvOSTouchAreaLabel.SetTerm("Interface/NavigateInterface");
            tvOSMenuButtonLabel.SetTerm("Interface/ClosePopup");
        }
    }

    public static void ShowOnScreenControls (bool show) {
        instance.controlsPanel.SetActive(show);
    }

    public static void AnimateOnScreenControls(bool animateIn) {
        // Animating in only starts from position 0, the fully hidden state, while animating out is
        // unconditional.
        if (animateIn && instance.controlHintsAnimatable.currentAnimatablePosition == 0) {
            instance.controlHintsAnimatable.AnimateIn();
        } else if (!animateIn) {
            instance.controlHintsAnimatable.AnimateOut();
        }
    }

    /// <summary>
    /// positionAtOne is the shown spot and positionAtZero the hidden one. For Bottom and Left the
    /// panel slides along x from -20 to 600, at y 220 or 20. For any other position it slides along
    /// y from 20 to -600 at x -220. RecalculatePosition applies the new endpoints.
    /// </summary>
    public static void UpdateControlHintsPanelPosition(TargetsPanel.PanelPosition position) {
        if (position == TargetsPanel.PanelPosition.Bottom) {
            instance.controlHintsAnimatable.positionAtOne = new Vector2(-20, 220);
            instance.controlHintsAnimatable.positionAtZero = new Vector2(600, 220);
        } else if (position == TargetsPanel.PanelPosition.Left) {
            instance.controlHintsAnimatable.positionAtOne = new Vector2(-20, 20);
            instance.controlHintsAnimatable.positionAtZero = new Vector2(600, 20);
        } else {
            instance.controlHintsAnimatable.positionAtOne = new Vector2(-220, 20);
            instance.controlHintsAnimatable.positionAtZero = new Vector2(-220, -600);
        }

        instance.controlHintsAnimatable.RecalculatePosition();
    }

    private void EnablePanel(bool controllerHints = false, bool nintendoSwitchHints = false, bool tvOSHints = false) {
        // Each parameter defaults to false, so every call sets all three panels.
        controllerHintsPanel.SetActive(controllerHints);
        EnableSwitchPanel(nintendoSwitchHints);
        tvOSHintsPanel.SetActive(tvOSHints);
    }

    private void EnableSwitchPanel(bool enable) {
        nintendoSwitchJoyconHintsPanel.SetActive(enable);
    }

    private void OnDestroy()
    {
        // Unsubscribing and clearing the instance makes isActive false after the level is
        // destroyed.
        ApplicationManager.onInputTypeChange.RemoveListener(OnInputTypeChange);

        instance = null;
    }
}
