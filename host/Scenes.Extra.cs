// The start scenes of other builds (the store build's licence check, the anti-addiction statement,
// the event build), the trailer scene with the developer tools, and the event reset notice.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class Scenes
{
    public const string TapTap = "TapTap", AntiAddiction = "AntiAddictionStatement", EventMode = "EventMode", TrailerBand = "Trailer-Band";

    static void RegisterExtra()
    {
        Engine.RegisterScene(TapTap, BuildTapTap);
        Engine.RegisterScene(AntiAddiction, BuildAntiAddiction);
        Engine.RegisterScene(EventMode, BuildEventMode);
        Engine.RegisterScene(TrailerBand, BuildTrailer);
    }

    static Canvas OverlayCanvas(string name)
    {
        Canvas canvas = MakeCanvas(name, 0, null);
        canvas.renderMode = RenderMode.ScreenSpaceOverlay;
        return canvas;
    }

    /// <summary>The store build's first scene: the licence check, its overlay hidden until a refusal.</summary>
    static void BuildTapTap()
    {
        new GameObject("EventSystem").AddComponent<EventSystem>();
        Canvas overlay = OverlayCanvas("TapTapOverlay");
        TapTapImplementation check = new GameObject("TapTap").AddComponent<TapTapImplementation>();
        check.TapTapOverlay = overlay;
        check.TapTapLabel = Label("Message", overlay.transform, new Vector2(0f, 100f), new Vector2(1200f, 200f), "");
        check.TapTapButton = Panel("Button", overlay.transform, new Vector2(0f, -150f), new Vector2(400f, 120f)).AddComponent<Button>();
        Label("Label", check.TapTapButton.transform, Vector2.zero, new Vector2(400f, 120f), "");
        check.DebugText = Label("Debug", OverlayCanvas("Debug").transform, new Vector2(0f, -480f), new Vector2(1200f, 60f), "");
        overlay.gameObject.SetActive(false);
    }

    /// <summary>The first scene of the build with the anti-addiction statement.</summary>
    static void BuildAntiAddiction()
    {
        Label("Statement", OverlayCanvas("Statement").transform, Vector2.zero, new Vector2(1600f, 600f), "Anti-addiction statement");
        new GameObject("AntiAddictionStatement").AddComponent<AntiAddictionStatementImplementation>();
    }

    /// <summary>The event build: its settings have event mode on; its first scene is the first level.</summary>
    static void BuildEventMode()
    {
        new GameObject("Sett").AddComponent<Sett>().eventMode = true;
        SceneManager.LoadScene(LevelManager.levelSequence[0]);
    }

    /// <summary>The notice EventResetCheck counts down on, in the interface over each level.</summary>
    static void BuildEventNotice(Transform root)
    {
        EventResetCheck reset = new GameObject("EventResetCheck").AddComponent<EventResetCheck>();
        reset.noticePanel = Panel("ResetNotice", root, new Vector2(0f, 300f), new Vector2(800f, 160f));
        reset.resetHeader = Label("Header", reset.noticePanel.transform, Vector2.zero, new Vector2(800f, 160f), "");
        reset.noticePanel.SetActive(false);
    }

    /// <summary>A level made for filming: characters CharacterPopper pops in, a show countdown, and
    /// the developer tools (sprite hider, findable markers, sorting flattener, screenshots, version).</summary>
    static void BuildTrailer()
    {
        BuildLevel();
        CharacterPopper popper = new GameObject("CharacterPopper").AddComponent<CharacterPopper>();
        popper.appearSound = new Sound("Pling");
        for (int i = 0; i < 6; i++)
        {
            GameObject go = new GameObject("Musician" + i);
            go.transform.position = new Vector3(-10f + 4f * i, -3f, 0f);
            SpriteRenderer sprite = go.AddComponent<SpriteRenderer>();
            sprite.sprite = Sprite.Blank(go.name, 1f, 2f);
            sprite.sortingOrder = i;
            go.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController("Musician", new AnimationClip("Idle", 1f), new AnimationClip("Dance", 1f));
            go.AddComponent<Character>();
        }
        CountdownTimer countdown = new GameObject("Countdown").AddComponent<CountdownTimer>();
        countdown.showStartsText = new GameObject("ShowStarts").AddComponent<TextMesh>();
        countdown.timerText = new GameObject("Timer").AddComponent<TextMesh>();

        GameObject tools = new GameObject("DeveloperTools");
        tools.AddComponent<FakeSpriteLoader>();
        tools.AddComponent<SortingFucker>();
        tools.AddComponent<ScreenshotHelper>();
        GameObject marker = Engine.CreatePrefab("FindableMarker");
        marker.AddComponent<SpriteRenderer>().sprite = Sprite.Blank("FindableMarker", 0.5f, 0.5f);
        marker.AddComponent<PositionFollow>();
        tools.AddComponent<FindableIndicator>().indicator = marker;
        Canvas canvas = OverlayCanvas("DebugCanvas");
        canvas.gameObject.AddComponent<TempOnScreenDebug>().debugText = Label("Debug", canvas.transform, new Vector2(0f, 480f), new Vector2(1200f, 60f), "");
        canvas.gameObject.AddComponent<VersionNumberUpdater>().label = Label("Version", canvas.transform, new Vector2(700f, -500f), new Vector2(500f, 60f), "");
    }
}
