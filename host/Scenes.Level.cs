// The level scenes: every level of LevelManager.levelSequence gets the same plain stand-in level.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>Where the findables Target1..Target3 stand: in view at the start, clear of the
    /// targets strip and the target info.</summary>
    public static readonly Vector3[] TargetPositions = { new Vector3(-3f, 0f, 0f), new Vector3(0f, 1.5f, 0f), new Vector3(4f, -1f, 0f) };

    /// <summary>Interface sound groups by name (each a clip of that name, "Hallo" longer), and the
    /// clicks played by exact clip name.</summary>
    static readonly string[] soundGroupNames = { "Tap", "PrePling", "Pling", "Error", "Toot", "TickTi", "Hallo" };

    static void BuildLevel()
    {
        BuildPersistent();
        Camera camera = BuildCamera();
        // The world area every level's camera may show.
        camera.gameObject.AddComponent<CameraControls>().levelBounds = new Rect(-16f, -9f, 32f, 18f);

        new GameObject("LevelResources").AddComponent<LevelResources>();

        for (int i = 0; i < TargetPositions.Length; i++)
        {
            AddFindable("Target" + (i + 1), TargetPositions[i], i + 1);
        }
        BuildFade(camera);
    }

    /// <summary>Persistent objects. Every scene carries them; a later copy destroys itself in Awake.
    /// Then the scene's event system.</summary>
    static void BuildPersistent()
    {
        new GameObject("Sett").AddComponent<Sett>();
        new GameObject("ApplicationManager").AddComponent<ApplicationManager>();
        new GameObject("LevelManager").AddComponent<LevelManager>();
        new GameObject("AchievementManager").AddComponent<AchievementManager>();
        new GameObject("SoundManager").AddComponent<SoundManager>().soundGroups = SoundGroups();
        new GameObject("CanvasHelper").AddComponent<CanvasHelper>();
        new GameObject("CustomCursor").AddComponent<CustomCursor>().cursors = CursorStates();

        GameObject eventSystem = new GameObject("EventSystem");
        eventSystem.AddComponent<EventSystem>();
        eventSystem.AddComponent<UIInputHelper>().inputModule = eventSystem.AddComponent<Rewired.Integration.UnityUI.RewiredStandaloneInputModule>();
    }

    /// <summary>The main camera, looking along +z.</summary>
    static Camera BuildCamera()
    {
        GameObject cameraObject = new GameObject("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0f, 0f, -10f);
        Camera camera = cameraObject.AddComponent<Camera>();
        camera.orthographic = true;
        camera.orthographicSize = 5f;
        cameraObject.AddComponent<AudioListener>();
        CameraPostProcessing postProcessing = cameraObject.AddComponent<CameraPostProcessing>();
        postProcessing.onRenderImageEffect = cameraObject.AddComponent<OnRenderImageEffect>();
        return camera;
    }

    /// <summary>The white fade over everything: the scene starts white and fades out.</summary>
    static void BuildFade(Camera camera)
    {
        Canvas fadeCanvas = MakeCanvas("ScreenFade", 100, camera);
        ScreenFade fade = fadeCanvas.gameObject.AddComponent<ScreenFade>();
        fade.image = Stretch("White", fadeCanvas.transform).gameObject.AddComponent<Image>();
        fade.loadingText = Label("Loading", fadeCanvas.transform, new Vector2(0f, -400f), new Vector2(600f, 80f), "Loading...").gameObject;
    }

    /// <summary>A findable with a blank sprite and a collider of the sprite's size.</summary>
    static Findable AddFindable(string name, Vector3 position, int listOrder)
    {
        GameObject go = new GameObject(name);
        go.transform.position = position;
        SpriteRenderer sprite = go.AddComponent<SpriteRenderer>();
        sprite.sprite = Sprite.Blank(name, 1.2f, 1.2f);
        go.AddComponent<BoxCollider2D>().size = sprite.sprite.bounds.size;
        go.AddComponent<Rigidbody2D>();     // TriggerBehaviour requires it, as Unity would add it
        Findable findable = go.AddComponent<Findable>();
        findable.listOrder = listOrder;
        findable.componentsToRemoveInInterface = new MonoBehaviour[0];
        return findable;
    }

    static SoundManager.SoundGroup[] SoundGroups()
    {
        SoundManager.SoundGroup[] groups = new SoundManager.SoundGroup[soundGroupNames.Length + 1];
        for (int i = 0; i < soundGroupNames.Length; i++)
        {
            string n = soundGroupNames[i];
            groups[i] = new SoundManager.SoundGroup { name = n, clips = new[] { AudioClip.Blank(n, n == "Hallo" ? 1f : 0.5f) } };
        }
        groups[soundGroupNames.Length] = new SoundManager.SoundGroup { name = "Click", clips = new[] { AudioClip.Blank("Click01", 0.2f), AudioClip.Blank("Click02", 0.2f) } };
        return groups;
    }

    /// <summary>CustomCursor's fixed order: 0 default, 1 pressed, 2 held, 4 on Switch.</summary>
    static CustomCursor.CursorState[] CursorStates()
    {
        string[] names = { "Default", "Pressed", "Held", "Unused", "Switch" };
        CustomCursor.CursorState[] states = new CustomCursor.CursorState[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            Texture2D texture = new Texture2D(32, 32) { name = "Cursor" + names[i] };
            states[i] = new CustomCursor.CursorState { name = names[i], cursor = texture, cursorHD = texture, hotspot = new Vector2(8f, 4f) };
        }
        return states;
    }
}
