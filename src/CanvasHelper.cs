using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Canvas and safe-area sizes in canvas units, the two interface-size presets, and the event raised
/// when the screen's size, orientation or safe area changes. The instance watches the screen each
/// frame; the static members work without it.
/// </summary>
public class CanvasHelper : MonoBehaviour
{
    static CanvasHelper instance;
    /// <summary>
    /// Raised after ApplicationManager.isLandscape and the canvas scalers are updated.
    /// </summary>
    public static UnityEvent OnResolutionOrOrientationChanged = new UnityEvent();

    // Landscape reference resolutions: the normal interface, then a larger one (fewer canvas
    // units on the same screen). Portrait swaps width and height.
    static readonly Vector2[] referenceResolutions = { new Vector2(1920f, 1080f), new Vector2(1600f, 900f) };
    const string referenceResolutionKey = "ReferenceResolution";

    int lastWidth, lastHeight;
    ScreenOrientation lastOrientation;
    Rect lastSafeArea;

    void Awake()
    {
        // A later copy destroys its own GameObject, so the first one persists across scene loads.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
        TakeScreen();
    }

    void OnDestroy()
    {
        if (instance == this)
        {
            SceneManager.sceneLoaded -= OnSceneLoaded;
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        // Canvases of a new scene get the chosen preset too.
        ApplyReferenceResolution();
    }

    void Update()
    {
        if (Screen.width != lastWidth || Screen.height != lastHeight || Screen.orientation != lastOrientation || Screen.safeArea != lastSafeArea)
        {
            TakeScreen();
            OnResolutionOrOrientationChanged.Invoke();
        }
    }

    /// <summary>
    /// Remembers the screen, then updates ApplicationManager.isLandscape and the canvas scalers.
    /// </summary>
    void TakeScreen()
    {
        lastWidth = Screen.width;
        lastHeight = Screen.height;
        lastOrientation = Screen.orientation;
        lastSafeArea = Screen.safeArea;
        ApplicationManager.isLandscape = Screen.width >= Screen.height;
        ApplyReferenceResolution();
    }

    /// <summary>
    /// The reference resolution of the chosen preset, width and height swapped in portrait.
    /// </summary>
    public static Vector2 GetReferenceResolution()
    {
        Vector2 resolution = referenceResolutions[PlayerPrefs2.GetInt(referenceResolutionKey, 0) == 1 ? 1 : 0];
        return Screen.width >= Screen.height ? resolution : new Vector2(resolution.y, resolution.x);
    }

    /// <summary>
    /// Switches between the normal and the larger interface, remembers the choice and applies it.
    /// </summary>
    public static void ToggleBetweenReferenceResolutions()
    {
        PlayerPrefs2.SetInt(referenceResolutionKey, PlayerPrefs2.GetInt(referenceResolutionKey, 0) == 1 ? 0 : 1);
        ApplyReferenceResolution();
        OnResolutionOrOrientationChanged.Invoke();
    }

    static void ApplyReferenceResolution()
    {
        foreach (CanvasScaler scaler in FindObjectsOfType<CanvasScaler>())
        {
            scaler.referenceResolution = GetReferenceResolution();
        }
    }

    /// <summary>
    /// The root canvas size in canvas units, as a CanvasScaler scaling with the screen size makes it.
    /// </summary>
    public static Vector2 CanvasSize()
    {
        Vector2 reference = GetReferenceResolution();
        CanvasScaler scaler = FindObjectOfType<CanvasScaler>();
        float match = scaler != null ? scaler.matchWidthOrHeight : 0f;
        float logScale = Mathf.Lerp(Mathf.Log(Screen.width / reference.x, 2f), Mathf.Log(Screen.height / reference.y, 2f), match);
        float scale = Mathf.Pow(2f, logScale);
        return new Vector2(Screen.width / scale, Screen.height / scale);
    }

    /// <summary>
    /// The safe area's size in canvas units.
    /// </summary>
    public static Vector2 SafeAreaSize()
    {
        return Vector2.Scale(Screen.safeArea.size, UnitsPerPixel());
    }

    /// <summary>
    /// The unsafe border at that edge (up, down, left or right) in canvas units, never negative.
    /// </summary>
    public static float GetSafeAreaGap(Vector2 edge)
    {
        Rect safeArea = Screen.safeArea;
        Vector2 unitsPerPixel = UnitsPerPixel();
        if (edge.y > 0f)
        {
            return Mathf.Max(0f, (Screen.height - safeArea.yMax) * unitsPerPixel.y);
        }
        if (edge.y < 0f)
        {
            return Mathf.Max(0f, safeArea.yMin * unitsPerPixel.y);
        }
        if (edge.x < 0f)
        {
            return Mathf.Max(0f, safeArea.xMin * unitsPerPixel.x);
        }
        return Mathf.Max(0f, (Screen.width - safeArea.xMax) * unitsPerPixel.x);
    }

    static Vector2 UnitsPerPixel()
    {
        Vector2 size = CanvasSize();
        return new Vector2(size.x / Screen.width, size.y / Screen.height);
    }

    /// <summary>
    /// Sets the camera of every canvas in the loaded scenes.
    /// </summary>
    public static void SetAllCanvasCamera(Camera camera)
    {
        foreach (Canvas canvas in FindObjectsOfType<Canvas>())
        {
            canvas.worldCamera = camera;
        }
    }
}
