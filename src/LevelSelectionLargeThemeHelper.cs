/*
 * Rearranges a large theme's buttons for the screen orientation. In landscape, the listed
 * transforms join the first row and the theme is at least 300 high. In portrait, they move to a
 * second row and it is at least 525 high. It listens for changes only while enabled and recomputes
 * on every enable.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelSelectionLargeThemeHelper : MonoBehaviour 
{

    public LayoutElement themeLayoutElement;
    public Transform firstRowParent;
    public Transform secondRowParent;
    public Transform[] secondRowTransforms;

    private void OnEnable()
    {
        // Catches any orientation change that happened while the component was disabled.
        UpdateOrientation();
        CanvasHelper.OnResolutionOrOrientationChanged.AddListener(UpdateOrientation);
    }
	
    private void OnDisable()
    {
        CanvasHelper.OnResolutionOrOrientationChanged.RemoveListener(UpdateOrientation);
    }

    private void UpdateOrientation()
    {
        if (ApplicationManager.isLandscape)
        {
            themeLayoutElement.minHeight = 300f;
            for (int i = 0; i < secondRowTransforms.Length; i++)
            {
                secondRowTransforms[i].SetParent(firstRowParent);
            }
        }
        else
        {
            themeLayoutElement.minHeight = 525f;
            for (int i = 0; i < secondRowTransforms.Length; i++)
            {
                secondRowTransforms[i].SetParent(secondRowParent);
            }
        }		
	}
}
