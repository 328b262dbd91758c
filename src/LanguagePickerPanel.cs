/*
 * Language picker: forwards the chosen language to the settings panel and closes on Escape release
 * on Android and desktop. It also resizes the grid's side padding on enable and on every
 * resolution or orientation change.
 */
using UnityEngine;
using I2.Loc;

public class LanguagePickerPanel : MonoBehaviour
{
    public SettingsPanel settings;

    public UnityEngine.UI.GridLayoutGroup grid;

    private void OnEnable() {
        UpdatePadding();

        CanvasHelper.OnResolutionOrOrientationChanged.AddListener(UpdatePadding);
    }

    private void OnDisable() {
        CanvasHelper.OnResolutionOrOrientationChanged.RemoveListener(UpdatePadding);
    }

    private void UpdatePadding() {
        // Padding is dropped when the safe area is narrower than three cells. With 400-wide cells,
        // under 1200 gives 0 and otherwise 130 on each side.
        if (CanvasHelper.SafeAreaSize().x < grid.cellSize.x * 3) {
            grid.padding.left = grid.padding.right = 0;
        } else {
            grid.padding.left = grid.padding.right = 130;
        }
    }

    public void SetLanguage(string language)
    {
        settings.SetLanguage(language);
    }

    void Update()
    {
        if (Application.platform == RuntimePlatform.Android || ApplicationManager.isDesktop)
        {
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                settings.CloseLanguagePanel();
            }
        }
    }
}
