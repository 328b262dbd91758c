/*
 * Deactivates its GameObject in Awake during translation builds unless enableIfTranslationBuild is
 * set; in the editor, alwaysEnableInEditor skips the check.
 */
using UnityEngine;

public class SettingsDependentEnabler : MonoBehaviour {
    
    public bool alwaysEnableInEditor;
    public bool enableIfTranslationBuild;

    void Awake () {
        if (Application.isEditor && alwaysEnableInEditor) {
            return;
        }

        // Sett.ings is tested before its flag, so when Sett.ings evaluates false the GameObject
        // stays active.
        if (Sett.ings && Sett.ings.translationBuild && !enableIfTranslationBuild) {
            gameObject.SetActive (false);
            return;
        }
    }
}
