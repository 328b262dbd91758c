/*
 * Drives a UI cursor image on non-mobile platforms through a static instance, so other code can
 * set its texture, hotspot and visibility with static calls that do nothing when no instance
 * exists. The static position is reset to the screen centre at startup and on each resolution or
 * orientation change.
 */
using UnityEngine;

public class ControllerCursor : MonoBehaviour
{
    public static ControllerCursor instance;
    public static Vector2 position = new Vector2(0, 0);
    private RectTransform rect;
    private UnityEngine.UI.RawImage cursorRenderer;


    private void Awake()
    {
        if (Application.isMobilePlatform)
        {
            Destroy(gameObject);
            return;
        }

        instance = this;
        rect = GetComponent<RectTransform>();
        cursorRenderer = GetComponent<UnityEngine.UI.RawImage>();

        DetermineScreenCenter();

        CanvasHelper.OnResolutionOrOrientationChanged.AddListener(DetermineScreenCenter);
    }

    private void Start()
    {
        SetCursor(CustomCursor.GetDefaultState());
    }


    void DetermineScreenCenter()
    {
        position = new Vector2(
            Screen.width /2f,
            Screen.height/2f
        );
    }

    public static void SetCursorVisible(bool visible)
    {
        if(!instance) return;
        instance.cursorRenderer.enabled = visible;
    }

    public static void SetCursor(CustomCursor.CursorState state)
    {
        if(!instance) return;
        instance.cursorRenderer.texture = state.cursorHD;
        // The hotspot is read in a 32-unit cursor space measured from the top, while pivot runs
        // from the bottom, hence the flip: hotspot (8, 4) gives pivot (0.25, 0.875).
        instance.rect.pivot = new Vector2(
            state.hotspot.x/32f,
            1-state.hotspot.y/32f
        );
        instance.rect.anchoredPosition = Vector3.zero;
    }

    private void OnDestroy() {
        CanvasHelper.OnResolutionOrOrientationChanged.RemoveListener(DetermineScreenCenter);
    }
}
