// The Additive-InGame scene: the interface over a level (targets strip, progress panel and popup,
// target info, found feedback, controller hints, settings panel) and the tap handling.
using I2.Loc;
using MiniatureTools;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>
    /// Builds the interface that sits over a level and connects its parts by assigning component
    /// fields and adding persistent listeners, which name the target method by string. BuildInGame
    /// makes the canvas and InGameInterface first. It then builds the targets strip, whose
    /// ScrollViewSnappable sends centred and tapped cells to TargetInfo and TargetsPanel, followed
    /// by the popups, the controller interface and its hints, and last the settings panel, whose
    /// parts come from the same small helpers. The helpers return the components they wired, so the
    /// caller can pass them on. The four prefab builders keep their results in these static fields,
    /// which every build of the scene shares.
    /// </summary>
    static GameObject tapSmokePrefab, targetPreviewPrefab, foundCirclePrefab;
    /// <summary>
    /// The cache is checked through its first entry only; when that entry tests false, the whole
    /// array is rebuilt.
    /// </summary>
    static GameObject[] levelPreviewPrefabs;

    /// <summary>
    /// The order of steps matters. Each AddPersistentListener string must match a method on its
    /// target. The scroller's events must exist before listeners go on them, and the controller
    /// needs info and nextLevel before it can be given its first-selected buttons.
    /// </summary>
    static void BuildInGame()
    {
        Canvas canvas = MakeCanvas("InGameCanvas", 0, Camera.main);
        Transform root = canvas.transform;
        // First, so that its Awake hides the settings panel before that panel wakes up.
        InGameInterface inGame = canvas.gameObject.AddComponent<InGameInterface>();
        // Only this one canvas is listed.
        inGame.canvases = new[] { canvas };

        InteractionManager interaction = new GameObject("InteractionManager").AddComponent<InteractionManager>();
        // Later loads of the scene get the cached smoke prefab back instead of a new one.
        interaction.tapSmoke = TapSmokePrefab();

        // The targets strip along the bottom: options cell, a preview per findable (added by
        // TargetsPanel), the level progress cell last.
        RectTransform strip = UI("TargetsPanel", root, new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, -100f), new Vector2(0f, 200f));
        // The backdrop of the strip is stretched over it, then pushed 1000 pixels past its left,
        // right and bottom edges. Its top stays flush with the strip's top.
        RectTransform background = Stretch("Background", strip);
        background.offsetMin = new Vector2(-1000f, -1000f);
        background.offsetMax = new Vector2(1000f, 0f);
        background.gameObject.AddComponent<Image>();
        // This one window object serves as both the scroller's window and the TargetsPanel's
        // windowPanel.
        RectTransform window = Stretch("Window", strip);
        // Content is anchored to the horizontal centre, from the strip's bottom to its top, with
        // zero width. The ContentSizeFitter then widens it to the preferred width of the cells the
        // horizontal layout lines up.
        RectTransform content = UI("Content", strip, new Vector2(0.5f, 0f), new Vector2(0.5f, 1f), Vector2.zero, Vector2.zero);
        content.gameObject.AddLayoutGroup<HorizontalLayoutGroup>(0f, TextAnchor.MiddleCenter, true, true);
        content.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
        // The x values are starting positions only. The layout group arranges the cells in sibling
        // order, so Options comes first and LevelProgress comes after it.
        GameObject options = Cell("Options", content, -125f);
        LevelProgressPanel progress = Cell("LevelProgress", content, 125f).AddComponent<LevelProgressPanel>();
        BuildProgressCell(progress);

        // The two ScrollRectEvent objects are created here because the listeners added below need
        // them to exist.
        ScrollViewSnappable scroller = strip.gameObject.AddComponent<ScrollViewSnappable>();
        scroller.content = content;
        scroller.window = window;
        scroller.OnRectCentered = new ScrollViewSnappable.ScrollRectEvent();
        scroller.OnRectQuickTap = new ScrollViewSnappable.ScrollRectEvent();
        // Gives the strip's animatable panel two y positions, -100 and 100. The strip is 200
        // pixels high.
        AnimatableInterfacePanel stripPanel = Animatable(strip.gameObject, new Vector2(0f, -100f), new Vector2(0f, 100f));
        // Compensates on the bottom edge, to match the strip placed along the bottom of the
        // screen.
        stripPanel.safeAreaCompensation = AnimatableInterfacePanel.Edge.Bottom;
        TargetsPanel targetsPanel = strip.gameObject.AddComponent<TargetsPanel>();
        targetsPanel.targetPreviewPrefab = TargetPreviewPrefab();
        targetsPanel.previewContainer = content;
        targetsPanel.windowPanel = window;
        targetsPanel.animatablePanel = stripPanel;

        // Receives inGame because the Settings and Menu buttons of the info call its methods.
        TargetInfo info = BuildTargetInfo(root, inGame);
        // The centred or tapped cell opens its info and plays its sound.
        scroller.OnRectCentered.AddPersistentListener(info, "OpenForRect");
        scroller.OnRectCentered.AddPersistentListener(targetsPanel, "PlaySoundForRect");
        // Haptics are added for centring only; a quick tap opens the info and plays the sound
        // without them.
        scroller.OnRectCentered.AddPersistentListener(targetsPanel, "PlayHapticIfAvailable");
        scroller.OnRectQuickTap.AddPersistentListener(info, "OpenForRect");
        scroller.OnRectQuickTap.AddPersistentListener(targetsPanel, "PlaySoundForRect");

        // FoundFeedback covers the whole canvas and receives the cached found-circle prefab.
        Stretch("FoundFeedback", root).gameObject.AddComponent<FoundFeedback>().foundCirclePrefab = FoundCirclePrefab();

        // The popup root fills the canvas. Its 600-high panel moves between y -940 and the centre.
        // With the 1080-high screen the host sets, -940 puts the panel's top at -640, which is 100
        // below the bottom edge at -540.
        LevelProgressPopup popup = Stretch("LevelProgressPopup", root).gameObject.AddComponent<LevelProgressPopup>();
        GameObject popupPanel = Panel("Panel", popup.transform, Vector2.zero, new Vector2(1000f, 600f));
        popup.panel = Animatable(popupPanel, new Vector2(0f, -940f), Vector2.zero);
        popup.panel.onPositionAtOne.AddPersistentListener(popup, "OnOpened");
        popup.panel.onPositionAtZero.AddPersistentListener(popup, "OnClosed");
        popup.headerLabel = Term("Header", popupPanel.transform, new Vector2(0f, 240f), new Vector2(900f, 80f), null);
        popup.levelPreviewPanel = UI("LevelPreview", popupPanel.transform, new Vector2(0f, 40f), new Vector2(600f, 300f)).gameObject;
        popup.levelPreviewLocator = UI("Locator", popup.levelPreviewPanel.transform, new Vector2(0f, 20f), new Vector2(400f, 220f));
        popup.nextLevelNameLabel = Term("LevelName", popup.levelPreviewPanel.transform, new Vector2(0f, -130f), new Vector2(600f, 60f), null);
        // MenuPreview and GameCompleted share the position and size of LevelPreview, so the three
        // overlap.
        popup.menuPreviewPanel = Panel("MenuPreview", popupPanel.transform, new Vector2(0f, 40f), new Vector2(600f, 300f));
        popup.gameCompletedPanel = Panel("GameCompleted", popupPanel.transform, new Vector2(0f, 40f), new Vector2(600f, 300f));
        popup.levelPreviewPrefabs = LevelPreviewPrefabs();
        // The button calls popup.LoadLevel. nextLevel is kept so it can become the controller's
        // first selection in the popup.
        Button nextLevel = Btn("NextLevel", popupPanel.transform, new Vector2(200f, -220f), new Vector2(360f, 100f), popup, "LoadLevel", "Interface/Menu");
        // The true argument makes GetComponentInChildren search inactive children as well.
        popup.nextLevelButtonLabel = nextLevel.GetComponentInChildren<Localize>(true);
        popup.stayHereButtonLabel = Btn("StayHere", popupPanel.transform, new Vector2(-200f, -220f), new Vector2(360f, 100f), popup, "Close", "Interface/StayHere").GetComponentInChildren<Localize>(true);

        // Built the same way as the progress popup: full-canvas root, a panel that moves up from
        // -940, and OnOpened and OnClosed bound by name.
        NotLocalizedPopup notLocalized = Stretch("NotLocalizedPopup", root).gameObject.AddComponent<NotLocalizedPopup>();
        GameObject notLocalizedPanel = Panel("Panel", notLocalized.transform, Vector2.zero, new Vector2(900f, 400f));
        notLocalized.panel = Animatable(notLocalizedPanel, new Vector2(0f, -940f), Vector2.zero);
        notLocalized.panel.onPositionAtOne.AddPersistentListener(notLocalized, "OnOpened");
        notLocalized.panel.onPositionAtZero.AddPersistentListener(notLocalized, "OnClosed");
        Label("Message", notLocalizedPanel.transform, new Vector2(0f, 80f), new Vector2(800f, 160f), "Some texts of this area are not translated yet.");
        // help is kept so the controller can select it first when this popup opens.
        Button help = Btn("HelpTranslate", notLocalizedPanel.transform, new Vector2(-200f, -120f), new Vector2(360f, 100f), notLocalized, "HelpTranslate", "Help translate");
        Btn("Close", notLocalizedPanel.transform, new Vector2(200f, -120f), new Vector2(360f, 100f), notLocalized, "Close", "Interface/Continue");

        InGameControllerInterface controller = new GameObject("InGameControllerInterface").AddComponent<InGameControllerInterface>();
        controller.scroller = scroller;
        controller.optionsPanelInScroller = options;
        // Index 0 of optionsButtons is the Settings button, so BuildTargetInfo has to run before
        // this line.
        controller.optionsFirstSelected = info.optionsButtons[0];
        controller.progressPopupFirstSelected = nextLevel.gameObject;
        controller.notTranslatedFirstSelected = help.gameObject;
        BuildControlHints(root, controller);

        // The demo panel is the full 1920 by 1080 size the host sets.
        inGame.demoPanel = Panel("DemoPanel", root, Vector2.zero, new Vector2(1920f, 1080f));
        Label("Text", inGame.demoPanel.transform, Vector2.zero, new Vector2(1200f, 200f), "Demo");
        BuildEventNotice(root);
        // The settings panel is built only now, so the controller gets its reference after its
        // other fields are set.
        SettingsPanel settings = BuildSettingsPanel(root);
        inGame.settingsPanel = settings.gameObject;
        controller.settingsPanel = settings;

        // The controller's cursor, drawn over everything, at the screen centre.
        RectTransform cursor = UI("ControllerCursor", root, Vector2.zero, new Vector2(32f, 32f));
        // With raycastTarget off, the cursor image does not catch raycasts, so taps reach the
        // interface beneath it.
        cursor.gameObject.AddComponent<RawImage>().raycastTarget = false;
        cursor.gameObject.AddComponent<ControllerCursor>();
    }

    /// <summary>A cell of the targets strip, sized as TargetsPanel sizes it at the bottom.</summary>
    static GameObject Cell(string name, Transform content, float x)
    {
        // The LayoutElement minimums keep the cell at 250 by 200 inside the layout group. The 200
        // matches the strip's height.
        GameObject cell = Panel(name, content, new Vector2(x, 0f), new Vector2(250f, 200f));
        LayoutElement layout = cell.AddComponent<LayoutElement>();
        layout.minWidth = 250f;
        layout.minHeight = 200f;
        return cell;
    }

    static void BuildProgressCell(LevelProgressPanel progress)
    {
        Transform cell = progress.transform;
        // Targets and Challenge are nested in Progress at the same place and size, so they
        // overlap.
        progress.progressPanel = UI("Progress", cell, Vector2.zero, new Vector2(250f, 200f)).gameObject;
        progress.progressTargetsPanel = UI("Targets", progress.progressPanel.transform, Vector2.zero, new Vector2(250f, 200f)).gameObject;
        progress.targetsLeftToUnlockLabel = Label("TargetsLeft", progress.progressTargetsPanel.transform, Vector2.zero, new Vector2(200f, 100f), "0");
        progress.progressChallengePanel = UI("Challenge", progress.progressPanel.transform, Vector2.zero, new Vector2(250f, 200f)).gameObject;
        // The Next area button calls the LevelProgressPanel's LoadLevel. The controller and tvOS
        // variants sit over the same 200 by 160 area.
        progress.nextAreaButton = Btn("NextArea", cell, Vector2.zero, new Vector2(200f, 160f), progress, "LoadLevel", "Next area").gameObject;
        progress.nextAreaForControllers = UI("NextAreaForControllers", cell, Vector2.zero, new Vector2(200f, 160f)).gameObject;
        progress.nextAreaController = Panel("Controller", progress.nextAreaForControllers.transform, Vector2.zero, new Vector2(200f, 160f));
        progress.nextAreaTvOS = Panel("TvOS", progress.nextAreaForControllers.transform, Vector2.zero, new Vector2(200f, 160f));
    }

    /// <summary>The popup over the strip, laid out for the strip at the bottom (as TargetInfo's
    /// AdjustToTargetPanelPosition leaves it).</summary>
    static TargetInfo BuildTargetInfo(Transform root, InGameInterface inGame)
    {
        // The panel is anchored and pivoted at bottom centre, so y 217.5 sets its bottom edge
        // 217.5 above the screen's bottom, above the 200-high strip.
        RectTransform rt = UI("TargetInfo", root, new Vector2(0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(0f, 217.5f), new Vector2(700f, 200f));
        rt.pivot = new Vector2(0.5f, 0f);
        rt.gameObject.AddLayoutGroup<HorizontalLayoutGroup>(0f, TextAnchor.LowerCenter, true, true);
        TargetInfo info = rt.gameObject.AddComponent<TargetInfo>();

        GameObject background = Panel("Background", rt, Vector2.zero, new Vector2(700f, 200f));
        // The padding is 50 left and 50 right, which leaves 700 - 100 = 600 pixels. That matches
        // the 600-wide name and description labels.
        VerticalLayoutGroup layout = background.AddLayoutGroup<VerticalLayoutGroup>(20f, TextAnchor.LowerCenter, true, true);
        layout.padding = new RectOffset(50, 50, 30, 30);
        Transform bg = background.transform;
        info.areaNameLocalize = Term("AreaName", bg, new Vector2(0f, 60f), new Vector2(600f, 50f), null);
        info.descriptionLocalize = Term("Description", bg, new Vector2(0f, -20f), new Vector2(600f, 110f), null);
        // The description Text sits on the same object as the description's Localize.
        info.description = info.descriptionLocalize.GetComponent<Text>();
        // Settings comes first in this array, and the controller reads that first entry.
        info.optionsButtons = new[]
        {
            Btn("Settings", bg, new Vector2(-170f, -20f), new Vector2(300f, 90f), inGame, "OpenSettings", "Interface/Options").gameObject,
            Btn("Menu", bg, new Vector2(170f, -20f), new Vector2(300f, 90f), inGame, "GoToLevelSelect", "Interface/Menu").gameObject,
        };
        info.optionsCancelButton = Btn("Cancel", bg, new Vector2(0f, -80f), new Vector2(300f, 60f), info, "Close", "Interface/ClosePopup", true).gameObject;
        // The arrow is anchored at the background's bottom centre, 7 pixels below its edge.
        RectTransform arrow = UI("Arrow", bg, new Vector2(0.5f, 0f), new Vector2(0.5f, 0f), new Vector2(0f, -7f), new Vector2(40f, 20f));
        arrow.gameObject.AddComponent<Image>();
        return info;
    }

    /// <summary>The on-screen controller hints at the bottom right, placed for the strip at the bottom.</summary>
    static void BuildControlHints(Transform root, InGameControllerInterface controller)
    {
        // The hints are anchored and pivoted at bottom right, 220 up, which is above the strip.
        // The animatable moves them between x 600 and -20. At 600 the 560-wide panel's left edge
        // is 40 pixels past the right of the screen; at -20 its right edge is 20 pixels inside it.
        RectTransform hints = UI("ControlHints", root, new Vector2(1f, 0f), new Vector2(1f, 0f), new Vector2(600f, 220f), new Vector2(560f, 160f));
        hints.pivot = new Vector2(1f, 0f);
        controller.controlsPanel = hints.gameObject;
        controller.controlHintsAnimatable = Animatable(hints.gameObject, new Vector2(600f, 220f), new Vector2(-20f, 220f));
        // The controller, Switch and tvOS hint panels all fill the same 560 by 160 area.
        controller.controllerHintsPanel = Panel("ControllerHints", hints, Vector2.zero, new Vector2(560f, 160f));
        controller.controllerNextAreaButtonPanel = Panel("NextArea", controller.controllerHintsPanel.transform, new Vector2(0f, -50f), new Vector2(500f, 50f));
        controller.nintendoSwitchJoyconHintsPanel = Panel("SwitchHints", hints, Vector2.zero, new Vector2(560f, 160f));
        controller.nintendoSwitchNextAreaButtonPanel = Panel("NextArea", controller.nintendoSwitchJoyconHintsPanel.transform, new Vector2(0f, -50f), new Vector2(500f, 50f));
        controller.tvOSHintsPanel = Panel("TvOSHints", hints, Vector2.zero, new Vector2(560f, 160f));
        Transform tvOS = controller.tvOSHintsPanel.transform;
        controller.tvOSTouchAreaLabel = Term("TouchArea", tvOS, new Vector2(0f, 50f), new Vector2(500f, 50f), "Interface/TouchAreaTvOS");
        controller.tvOSMenuButtonLabel = Term("MenuButton", tvOS, Vector2.zero, new Vector2(500f, 50f), "Interface/ScrollThroughClues");
        controller.tvOSPlayButtonButtonPanel = Panel("PlayButton", tvOS, new Vector2(0f, -50f), new Vector2(500f, 50f));
    }

    /// <summary>The settings panel InGameInterface switches on and off, with a control for each of its fields.</summary>
    static SettingsPanel BuildSettingsPanel(Transform root)
    {
        // The panel fills the canvas with an Image behind it, which by default also takes
        // raycasts, so taps do not reach the interface beneath.
        RectTransform panel = Stretch("SettingsPanel", root);
        panel.gameObject.AddComponent<Image>();
        SettingsPanel s = panel.gameObject.AddComponent<SettingsPanel>();
        Transform c = UI("Content", panel, Vector2.zero, new Vector2(1400f, 900f)).transform;
        s.settingsContentPanel = c.gameObject;

        s.sliderPanel = UI("Sliders", c, new Vector2(0f, 350f), new Vector2(1300f, 120f)).gameObject;
        // The horizontal layout spaces the four sliders 40 apart, so it places them rather than
        // the x values given.
        InterfaceTools.AddLayoutGroup<HorizontalLayoutGroup>(s.sliderPanel, 40f, TextAnchor.MiddleCenter, true, true, false, false);
        Transform sliders = s.sliderPanel.transform;
        // Each slider is bound by method name to a setter on the SettingsPanel.
        s.volumeSlider = MakeSlider("Volume", sliders, new Vector2(-480f, 0f), s, "SetVolume");
        s.scrollSensitivitySlider = MakeSlider("ScrollSensitivity", sliders, new Vector2(-160f, 0f), s, "SetScrollSensitivity");
        s.scrollSensitivitySliderObject = s.scrollSensitivitySlider.gameObject;
        s.brightnessSlider = MakeSlider("Brightness", sliders, new Vector2(160f, 0f), s, "SetBrightness");
        s.resolutionSlider = MakeSlider("Resolution", sliders, new Vector2(480f, 0f), s, "SetWantedResolution");
        s.resolutionSliderObject = s.resolutionSlider.gameObject;
        s.resolutionSliderLabel = Term("Label", s.resolutionSliderObject.transform, new Vector2(0f, 50f), new Vector2(400f, 40f), "Interface/Resolution");
        // The Apply button sits under the resolution slider and calls ApplyResolution.
        Btn("Apply", s.resolutionSliderObject.transform, new Vector2(0f, -50f), new Vector2(200f, 40f), s, "ApplyResolution");

        // Two columns of buttons below the sliders.
        int n = 0;
        // Row places buttons in order through n. The fourteen rows fill n from 0 to 13, so the
        // last one lands at (340, -260).
        s.changeLanguageButtonLabel = Row(c, ref n, s, "OpenLanguagePanel", "Interface/ChangeLanguage", out s.selectedAfterLanguagePanel);
        s.updateLanguageButtonLabel = Row(c, ref n, s, "UpdateLanguage", "Interface/UpdateLanguage", out s.updateLanguageButton);
        s.interfacePositionButtonLabel = Row(c, ref n, s, "ToggleInterfacePosition", "Interface/InterfaceBottom", out s.interfacePositionButton);
        // The labels of these rows are not terms, so the returned value is not kept.
        Row(c, ref n, s, "ToggleInterfaceScale", "Interface size", out s.interfaceScaleButton);
        Row(c, ref n, s, "ToggleFullscreen", "Fullscreen", out s.fullscreenButton);
        s.screenRotationLabel = Row(c, ref n, s, "ToggleScreenRotation", "Interface/ScreenRotationAutomatic", out s.screenRotationButton);
        s.controllerInputLabel = Row(c, ref n, s, "ToggleControllerInput", "Interface/ControllerInputEnabled", out s.controllerInputButton);
        s.invertedControlsLabel = Row(c, ref n, s, "ToggleInvertControls", "Interface/DisableInvertControls", out s.invertedControlsButton);
        s.onScreenControlsLabel = Row(c, ref n, s, "ToggleOnScreenControls", "Interface/ControlHintsVisible", out s.onScreenControlsButton);
        s.vibrationsLabel = Row(c, ref n, s, "ToggleVibrations", "Interface/VibrationsEnabled", out s.vibrationsButton);
        // The out discard drops the button, since no SettingsPanel field holds it.
        Row(c, ref n, s, "TogglePostProcessingEffect", "Colour effect", out _);
        s.resetButtonLabel = Row(c, ref n, s, "ToggleResetInterface", "Interface/ResetLevelProgress", out s.resetButton);
        Row(c, ref n, s, "LoadCredits", "Credits", out s.creditsButton);
        Row(c, ref n, s, "ReportTranslationProblem", "Feedback", out _);
        s.backButton = Btn("Back", c, new Vector2(0f, -400f), new Vector2(300f, 70f), s, "CloseSettings");

        // The confirmation: tapping it again resets, "No" backs out.
        s.resetAreYouSure = UI("ResetAreYouSure", c, new Vector2(0f, -320f), new Vector2(1000f, 70f)).gameObject;
        s.resetAreYouSureLabel = Btn("Yes", s.resetAreYouSure.transform, new Vector2(-160f, 0f), new Vector2(600f, 70f), s, "ResetGame", "Interface/ResetLevelAreYouSure").GetComponentInChildren<Localize>(true);
        // No calls the same ToggleResetInterface as the reset row, so it closes the confirmation
        // again.
        s.resetButtonNo = Btn("No", s.resetAreYouSure.transform, new Vector2(330f, 0f), new Vector2(300f, 70f), s, "ToggleResetInterface").gameObject;

        s.languagePanel = Panel("LanguagePanel", panel, Vector2.zero, new Vector2(1200f, 700f));
        // The language panel's Back button is stored as its first selection.
        s.languagePanelFirstSelected = Btn("Back", s.languagePanel.transform, new Vector2(0f, -300f), new Vector2(300f, 70f), s, "CloseLanguagePanel").gameObject;
        // A button per language of the source, three to a row; right-to-left names go through the fix.
        LanguagePickerPanel picker = s.languagePanel.AddComponent<LanguagePickerPanel>();
        picker.settings = s;
        picker.grid = UI("Languages", s.languagePanel.transform, new Vector2(0f, 50f), new Vector2(1160f, 500f)).gameObject.AddComponent<GridLayoutGroup>();
        picker.grid.cellSize = new Vector2(300f, 80f);
        foreach (string lang in LocalizationManager.GetAllLanguages())
        {
            // The language name serves as the button's name, its label and its last argument, and
            // the picker's SetLanguage is bound to it. The grid's cell size overrides the size
            // given here.
            Text label = Btn(lang, picker.grid.transform, Vector2.zero, picker.grid.cellSize, picker, "SetLanguage", lang, lang).GetComponentInChildren<Text>();
            // Only a language whose code is exactly "ar" gets the text fix. Its label is handed
            // over together with the raw text to show.
            if (LocalizationManager.GetLanguageCode(lang) == "ar")
            {
                ArabicFixForText fix = label.gameObject.AddComponent<ArabicFixForText>();
                fix.text = label;
                fix.rawText = "العربية";
            }
        }
        return s;
    }

    /// <summary>The next button of the settings' two columns; returns its label's Localize (null for a plain label).</summary>
    static Localize Row(Transform content, ref int n, SettingsPanel target, string method, string label, out GameObject button)
    {
        // n alternates the columns and moves down one row for every two buttons. For example, n=0
        // gives (-340, 220), n=1 gives (340, 220) and n=2 gives (-340, 140).
        Vector2 pos = new Vector2(n % 2 == 0 ? -340f : 340f, 220f - (n / 2) * 80f);
        n++;
        button = Btn(method, content, pos, new Vector2(620f, 70f), target, method, label).gameObject;
        return button.GetComponentInChildren<Localize>(true);
    }

    // ---- prefabs (made once; remade after Engine.Reset destroyed them) ----

    /// <summary>The smoke puff of a tap on empty ground: a short flipbook that empties when done.</summary>
    static GameObject TapSmokePrefab()
    {
        // Unity's boolean test of an object is false for null and for a destroyed object, so
        // either case leads to a rebuild.
        if (tapSmokePrefab) return tapSmokePrefab;
        tapSmokePrefab = Engine.CreatePrefab("TapSmoke");
        SpriteRenderer sprite = tapSmokePrefab.AddComponent<SpriteRenderer>();
        SpriteSwapAnimator animator = tapSmokePrefab.AddComponent<SpriteSwapAnimator>();
        animator.spriteRenderer = sprite;
        // Three frames at 15 frames per second make a puff of 0.2 seconds.
        animator.frames = new[] { Sprite.Blank("Smoke1", 0.6f, 0.6f), Sprite.Blank("Smoke2", 0.7f, 0.7f), Sprite.Blank("Smoke3", 0.8f, 0.8f) };
        animator.framesPerSecond = 15;
        // The puff is not playing and shows no frame when enabled, so nothing appears until
        // something starts it. After the last frame the sprite is emptied.
        animator.playing = false;
        animator.setFirstFrameOnEnable = false;
        animator.loop = false;
        animator.emptySpriteOnStop = true;
        animator.randomTimeOffset = false;
        return tapSmokePrefab;
    }

    /// <summary>A cell of the strip showing one findable; the found image greys it once found.</summary>
    static GameObject TargetPreviewPrefab()
    {
        if (targetPreviewPrefab) return targetPreviewPrefab;
        targetPreviewPrefab = Engine.CreatePrefab("TargetPreview");
        // The root RectTransform and LayoutElement are both 200 wide, so previews sit narrower
        // than the 250-wide Options and progress cells.
        targetPreviewPrefab.AddComponent<RectTransform>().sizeDelta = new Vector2(200f, 200f);
        RectTransform locator = UI("FindableLocator", targetPreviewPrefab.transform, Vector2.zero, new Vector2(160f, 160f));
        GameObject found = Panel("Found", targetPreviewPrefab.transform, Vector2.zero, new Vector2(200f, 200f));
        targetPreviewPrefab.AddComponent<Image>();
        LayoutElement layout = targetPreviewPrefab.AddComponent<LayoutElement>();
        layout.minWidth = 200f;
        layout.minHeight = 200f;
        TargetPreview preview = targetPreviewPrefab.AddComponent<TargetPreview>();
        preview.findableLocator = locator;
        preview.foundImage = found;
        return targetPreviewPrefab;
    }

    /// <summary>The circle over a found findable: circle with the findable's copy, name plate, checkmark.</summary>
    static GameObject FoundCirclePrefab()
    {
        if (foundCirclePrefab) return foundCirclePrefab;
        FoundCircle found = CirclePrefab("FoundCircle").AddComponent<FoundCircle>();
        // CircleParts returns the panel to position and fills the circle transform, findable
        // locator and name plate through its out parameters.
        found.panelToPosition = CircleParts(found.transform, out found.circleTransform, out found.findableLocator, out found.namePlate);
        found.targetName = Term("Name", found.namePlate, Vector2.zero, new Vector2(300f, 50f), null);
        found.checkmark = (RectTransform)Panel("Checkmark", found.panelToPosition, new Vector2(2.8f, -40f), new Vector2(42f, 32f)).transform;
        // The result of Untappable is stored in the cache and returned in one step.
        return foundCirclePrefab = Untappable(found.gameObject);
    }

    /// <summary>The little drawing of each level the progress popup shows, named after the level.</summary>
    static GameObject[] LevelPreviewPrefabs()
    {
        if (levelPreviewPrefabs != null && levelPreviewPrefabs[0]) return levelPreviewPrefabs;
        // There is one prefab per entry of levelSequence, in the same order, each named after its
        // level.
        levelPreviewPrefabs = new GameObject[LevelManager.levelSequence.Length];
        for (int i = 0; i < levelPreviewPrefabs.Length; i++)
        {
            levelPreviewPrefabs[i] = Engine.CreatePrefab(LevelManager.levelSequence[i]);
            // Each preview is a blank sprite 4 by 2.2 units, named after its level.
            levelPreviewPrefabs[i].AddComponent<SpriteRenderer>().sprite = Sprite.Blank(LevelManager.levelSequence[i], 4f, 2.2f);
        }
        return levelPreviewPrefabs;
    }
}
