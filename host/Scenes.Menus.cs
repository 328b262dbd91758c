// The menu scenes: the level selection, the in-between screen (rate prompt, game completed) and the credits.
using I2.Loc;
using MiniatureTools;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static GameObject newLabelPrefab, creditsCirclePrefab;

    /// <summary>The level buttons' themes in LevelManager's order, each a snap stop of the scroller.</summary>
    static readonly string[] themeNames = { "Forest", "DryLands", "City", "Snow", "Band", "Beach", "Factory" };
    static readonly int[][] themes = { LevelManager.themeForest, LevelManager.themeDryLands, LevelManager.themeCity, LevelManager.themeSnow, LevelManager.themeBand, LevelManager.themeBeach, LevelManager.themeFactory };

    static void BuildLevelSelection()
    {
        BuildPersistent();
        Camera camera = BuildCamera();
        // Unlike the in-game scene, this canvas uses the camera built just above.
        Canvas canvas = MakeCanvas("LevelSelectionCanvas", 0, camera);
        Transform root = canvas.transform;
        // First, so that its Awake hides the settings panel before that panel wakes up.
        LevelSelectionInterface menu = canvas.gameObject.AddComponent<LevelSelectionInterface>();
        menu.levelLock = Sprite.Blank("LevelLock", 0.5f, 0.6f);
        menu.levelAvailable = Sprite.Blank("LevelAvailable", 0.4f, 0.4f);
        menu.levelInProgress = Sprite.Blank("LevelInProgress", 0.4f, 0.4f);
        menu.levelDone = Sprite.Blank("LevelDone", 0.5f, 0.5f);
        menu.levelButtonNormalHover = Sprite.Blank("ButtonHover", 2.2f, 2.2f);
        menu.levelButtonControllerHover = Sprite.Blank("ButtonControllerHover", 2.2f, 2.2f);
        menu.labelPrefab = NewLabelPrefab();

        RectTransform scrollRect = Stretch("Scroller", root);
        scrollRect.gameObject.AddComponent<Image>();    // the scroll area's raycast target, so a drag between buttons scrolls
        ScrollViewSnappable scroller = scrollRect.gameObject.AddComponent<ScrollViewSnappable>();
        scroller.window = Stretch("Window", scrollRect);
        scroller.content = UI("Content", scrollRect, Vector2.zero, Vector2.zero);
        // The themes sit 100 apart; the buttons inside a theme sit 40 apart.
        scroller.content.gameObject.AddLayoutGroup<HorizontalLayoutGroup>(spacing: 100f, alignment: TextAnchor.MiddleCenter);
        scroller.content.gameObject.AddComponent<ContentSizeFitter>();
        scroller.enableMouseScrolling = scroller.enableSecondaryControls = true;
        scroller.OnRectCentered = new ScrollViewSnappable.ScrollRectEvent();
        scroller.OnRectQuickTap = new ScrollViewSnappable.ScrollRectEvent();
        scroller.OnRectCentered.AddPersistentListener(menu, "PlayScrollTick");
        scroller.OnRectCentered.AddPersistentListener(menu, "SetPreferredSelectedLevelToFirstInLevelSet");
        menu.scroller = scroller;

        for (int t = 0; t < themes.Length; t++)
        {
            RectTransform theme = Theme(themeNames[t], scroller.content);
            RectTransform secondRow = null;
            // A large theme puts its buttons after the third on a second row in portrait.
            if (themes[t].Length > 4)
            {
                secondRow = UI("SecondRow", theme, new Vector2(0.5f, 0f), new Vector2(0.5f, 0f), Vector2.zero, new Vector2(0f, 220f));
                secondRow.pivot = new Vector2(0.5f, 0f);
                // ignoreLayout keeps the theme's own row layout from placing the second row. The
                // second row stays anchored to the theme's bottom edge instead.
                secondRow.gameObject.AddComponent<LayoutElement>().ignoreLayout = true;
                secondRow.gameObject.AddLayoutGroup<HorizontalLayoutGroup>(40f, TextAnchor.LowerCenter);
                secondRow.gameObject.AddComponent<ContentSizeFitter>().horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            }
            Transform[] buttons = new Transform[themes[t].Length];
            // Every button is first made in the theme's own row, in the order its theme lists
            // level indices.
            for (int i = 0; i < buttons.Length; i++) buttons[i] = LevelButton(LevelManager.levelSequence[themes[t][i]], theme, menu).transform;
            // The initial selection is the first button of the first theme.
            if (t == 0) menu.levelSelectionFirstSelected = buttons[0].gameObject;
            if (secondRow == null) continue;
            LevelSelectionLargeThemeHelper large = theme.gameObject.AddComponent<LevelSelectionLargeThemeHelper>();
            large.themeLayoutElement = theme.GetComponent<LayoutElement>();
            large.firstRowParent = theme;
            large.secondRowParent = secondRow;
            // The slice copies the array from the fourth button on. For a five-button theme those
            // are buttons 3 and 4.
            large.secondRowTransforms = buttons[3..];
        }
        // This extra theme is outside `themes`, so it is always last and holds a single button.
        LevelButton("FutureArea", Theme("Future", scroller.content), menu).futureArea = true;

        menu.header = UI("Header", root, Vector2.zero, new Vector2(1000f, 250f));
        menu.englishLogo = Label("Logo", menu.header, Vector2.zero, new Vector2(800f, 200f), "Seek & Find").gameObject;
        menu.chineseLogo = Label("LogoChinese", menu.header, Vector2.zero, new Vector2(800f, 200f), "Seek & Find (zh)").gameObject;
        menu.footer = UI("Footer", root, Vector2.zero, new Vector2(1200f, 120f));
        Btn("Options", menu.footer, new Vector2(-400f, -60f), new Vector2(360f, 100f), menu, "ToggleSettingsPanel", "Interface/Options");
        Btn("Subscribe", menu.footer, new Vector2(0f, -60f), new Vector2(360f, 100f), menu, "OpenSubscribeForm", "Subscribe");
        Btn("Quit", menu.footer, new Vector2(400f, -60f), new Vector2(360f, 100f), menu, "QuitGame", "Quit");
        // The settings panel is built after the footer, so it draws over it.
        menu.settingsPanel = BuildSettingsPanel(root);
        BuildFade(camera);
    }

    /// <summary>A theme: its buttons in a row, at least 300 high (the large theme helper sets 525 in portrait).</summary>
    static RectTransform Theme(string name, Transform content)
    {
        RectTransform theme = UI(name, content, Vector2.zero, Vector2.zero);
        theme.gameObject.AddLayoutGroup<HorizontalLayoutGroup>(40f, TextAnchor.UpperCenter);
        ContentSizeFitter fitter = theme.gameObject.AddComponent<ContentSizeFitter>();
        fitter.horizontalFit = fitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;
        theme.gameObject.AddComponent<LayoutElement>().minHeight = 300f;
        return theme;
    }

    /// <summary>A level's button, named after its scene: the level name and the state dot.</summary>
    static LevelSelectionButton LevelButton(string level, RectTransform theme, LevelSelectionInterface menu)
    {
        GameObject go = Panel(level, theme, Vector2.zero, new Vector2(220f, 220f));
        Button button = go.AddComponent<Button>();
        PlaySound sound = go.AddComponent<PlaySound>();
        sound.sound = new Sound("Toot");
        sound.playIn3D = false;
        LevelSelectionButton levelButton = go.AddComponent<LevelSelectionButton>();
        button.onClick.AddPersistentListener(levelButton, "Play");
        levelButton.parentThemeRect = theme;
        levelButton.sound = sound;
        Term("Name", go.transform, new Vector2(0f, 30f), new Vector2(200f, 60f), "Interface/" + level + "-name");
        levelButton.dot = Panel("Dot", go.transform, new Vector2(0f, -60f), new Vector2(40f, 40f)).GetComponent<Image>();
        return levelButton;
    }

    /// <summary>The label a button shows instead of its dot ("New", "Coming soon").</summary>
    static GameObject NewLabelPrefab()
    {
        if (newLabelPrefab) return newLabelPrefab;
        newLabelPrefab = Engine.CreatePrefab("Label");
        newLabelPrefab.AddComponent<RectTransform>().sizeDelta = new Vector2(200f, 50f);
        Term("Text", newLabelPrefab.transform, new Vector2(0f, -60f), new Vector2(200f, 50f), null);
        return newLabelPrefab;
    }

    static void BuildInBetween()
    {
        BuildPersistent();
        Camera camera = BuildCamera();
        // First, so that a screen with nothing to show can go on through this scene's fade.
        BuildFade(camera);
        Canvas canvas = MakeCanvas("InBetweenCanvas", 0, camera);
        InBetweenInterface inBetween = canvas.gameObject.AddComponent<InBetweenInterface>();
        Vector2 buttonSize = new Vector2(360f, 100f);

        inBetween.rateGamePanel = Panel("RateGame", canvas.transform, Vector2.zero, new Vector2(1000f, 600f));
        Transform rate = inBetween.rateGamePanel.transform;
        Label("Text", rate, new Vector2(0f, 150f), new Vector2(900f, 200f), "Enjoying the game? Please rate it!");
        inBetween.firstSelectedRate = Btn("Rate", rate, new Vector2(-200f, -200f), buttonSize, inBetween, "RateGame", "Rate").gameObject;
        Btn("Continue", rate, new Vector2(200f, -200f), buttonSize, inBetween, "Continue", "Interface/Continue");

        inBetween.gameCompletedPanel = Panel("GameCompleted", canvas.transform, Vector2.zero, new Vector2(1200f, 800f));
        Transform done = inBetween.gameCompletedPanel.transform;
        Term("Header", done, new Vector2(0f, 320f), new Vector2(1000f, 80f), "Interface/CompletedTheGame");
        inBetween.firstSelectedGameCompleted = Btn("Continue", done, new Vector2(0f, -320f), buttonSize, inBetween, "Continue", "Interface/FindOutWhatsNext").gameObject;
        Btn("Feedback", done, new Vector2(0f, -200f), buttonSize, inBetween, "SendFeedback", "Send feedback");
        inBetween.signupUnavailablePanel = UI("SignupUnavailable", done, new Vector2(0f, 50f), new Vector2(1000f, 200f)).gameObject;
        inBetween.firstSelectedSignupUnavailable = Btn("Signup", inBetween.signupUnavailablePanel.transform, Vector2.zero, buttonSize, inBetween, "ShowSignupOptions", "Keep me posted").gameObject;
        inBetween.signupAvailablePanel = UI("SignupAvailable", done, new Vector2(0f, 50f), new Vector2(1000f, 200f)).gameObject;
        inBetween.firstSelectedSignupAvailable = Btn("Subscribe", inBetween.signupAvailablePanel.transform, Vector2.zero, buttonSize, inBetween, "OpenWebSubscribe", "Subscribe").gameObject;
        // The two signup panels share one place. Only the unavailable one starts shown.
        inBetween.signupAvailablePanel.SetActive(false);
    }

    /// <summary>Where the credited people stand (shuffled at start), their names and roles.</summary>
    public static readonly Vector3[] CreditPositions = { new Vector3(-5f, 1.5f, 0f), new Vector3(-2f, 1.5f, 0f), new Vector3(1f, 1.5f, 0f), new Vector3(4f, 1.5f, 0f), new Vector3(-3.5f, -1.5f, 0f), new Vector3(-0.5f, -1.5f, 0f), new Vector3(2.5f, -1.5f, 0f) };
    static readonly string[] creditNames = { "Ada", "Bo", "Cas", "Dee", "Eli", "Fay", "Gus" };
    static readonly TriggerCredits.CreditsType[] creditRoles = { TriggerCredits.CreditsType.GameDesigner, TriggerCredits.CreditsType.Illustrator, TriggerCredits.CreditsType.ProducerFilmmaker, TriggerCredits.CreditsType.SoundDesigner, TriggerCredits.CreditsType.Writer, TriggerCredits.CreditsType.Translator, TriggerCredits.CreditsType.Playtester };

    static void BuildCredits()
    {
        BuildPersistent();
        Camera camera = BuildCamera();
        new GameObject("InteractionManager").AddComponent<InteractionManager>().tapSmoke = TapSmokePrefab();
        for (int i = 0; i < CreditPositions.Length; i++)
        {
            GameObject person = new GameObject(creditNames[i]);
            person.transform.position = CreditPositions[i];
            SpriteRenderer sprite = person.AddComponent<SpriteRenderer>();
            sprite.sprite = Sprite.Blank(creditNames[i], 1.2f, 2f);
            // The collider matches the sprite's bounds, 1.2 by 2, so taps hit exactly the drawn
            // figure.
            person.AddComponent<BoxCollider2D>().size = sprite.sprite.bounds.size;
            person.AddComponent<Rigidbody2D>();
            // The sounds cycle by index: person 0 gets Hallo, 1 gets Pling, 2 gets Toot, and 3
            // gets Hallo again.
            person.AddComponent<TriggerSoundQuickTap>().soundOnQuickTap = new Sound(new[] { "Hallo", "Pling", "Toot" }[i % 3]);
            person.AddComponent<TriggerCredits>().creditsType = creditRoles[i];
        }
        Canvas canvas = MakeCanvas("CreditsCanvas", 0, camera);
        CreditsInterface credits = canvas.gameObject.AddComponent<CreditsInterface>();
        credits.buttonBack = Btn("Back", canvas.transform, new Vector2(-760f, 440f), new Vector2(300f, 100f), credits, "BackToMenu", "Interface/Menu").gameObject;
        CreditsFeedback feedback = Stretch("CreditsFeedback", canvas.transform).gameObject.AddComponent<CreditsFeedback>();
        // The feedback needs the canvas rect to place its circles in canvas space.
        feedback.canvasRect = (RectTransform)canvas.transform;
        feedback.creditsCirclePrefab = CreditsCirclePrefab();
        BuildFade(camera);
    }

    /// <summary>The circle over a credited person: the copy in the circle, the name and the role plate.</summary>
    static GameObject CreditsCirclePrefab()
    {
        if (creditsCirclePrefab) return creditsCirclePrefab;
        CreditsCircle circle = CirclePrefab("CreditsCircle").AddComponent<CreditsCircle>();
        circle.panelToPosition = CircleParts(circle.transform, out circle.circleTransform, out circle.characterLocator, out circle.namePanel);
        // An empty plain label is used here, not a term, because the name is filled in as given.
        circle.targetName = Label("Name", circle.namePanel, Vector2.zero, new Vector2(300f, 50f), "");
        circle.rolePanel = (RectTransform)Panel("RolePanel", circle.panelToPosition, new Vector2(0f, -30f), new Vector2(300f, 40f)).transform;
        circle.targetRole = Term("Role", circle.rolePanel, Vector2.zero, new Vector2(300f, 40f), null);
        return creditsCirclePrefab = Untappable(circle.gameObject);
    }
}
