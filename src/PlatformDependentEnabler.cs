/*
 * Deactivates its GameObject on Awake according to the running platform: in enable mode it stays
 * active only on the listed platforms, in disable mode it is turned off on them. The editor and
 * translation builds can be exempted by their own flags, which are checked first.
 */
using UnityEngine;

public class PlatformDependentEnabler : MonoBehaviour
{
    public bool alwaysEnableInEditor = true;
    public bool enableInTranslationBuild;
    [HideWhenTrue("disableForSpecificPlatforms")]
    public bool enableForSpecificPlatforms;
    [HideWhenTrue("enableForSpecificPlatforms")]
    public bool disableForSpecificPlatforms;
    public RuntimePlatform[] platforms;

    void Awake()
    {
        // Setting both flags only logs an error; the enable mode then wins because it is tested
        // first.
        if (enableForSpecificPlatforms && disableForSpecificPlatforms)
        {
            Debug.LogError("Both enableForSpecificPlatforms and disableForSpecificPlatforms are enabled, and this won't work for the PlatformDependentEnabler.", gameObject);
        }
        if (Application.isEditor && alwaysEnableInEditor)
        {
            return;
        }
        if (Sett.ings && Sett.ings.translationBuild && enableInTranslationBuild)
        {
            return;
        }
        // With neither mode set the object stays active. Example: platforms holding only Switch,
        // in enable mode on a Windows player, deactivates the object.
        if (enableForSpecificPlatforms)
        {
            for (int i = 0; i < platforms.Length; i++)
            {
                if (platforms[i] == Application.platform)
                {
                    return;
                }
            }
            gameObject.SetActive(false);
        }
        else if (disableForSpecificPlatforms)
        {
            for (int i = 0; i < platforms.Length; i++)
            {
                if (platforms[i] == Application.platform)
                {
                    gameObject.SetActive(false);
                    return;
                }
            }
        }
    }
}
