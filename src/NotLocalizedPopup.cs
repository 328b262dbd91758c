/*
 * Shows a one-time popup when the current level lacks a translation in the current language. On
 * enable it checks every target's description term, or the level's hint term when the level has no
 * targets, against the first localization source. If any translation is empty, it stores a shown
 * flag, activates the panel and animates it in after two seconds. Close and HelpTranslate animate
 * it out, and OnClosed hides it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using I2.Loc;

public class NotLocalizedPopup : MonoBehaviour 
{
    public static NotLocalizedPopup instance;
    public AnimatableInterfacePanel panel;

    private void Awake()
    {
        instance = this;
        this.panel.gameObject.SetActive(false);
        CanvasHelper.OnResolutionOrOrientationChanged.AddListener(OnScreenUpdate);
        OnScreenUpdate();
    }

    private void OnScreenUpdate()
    {
        // Same rest position as the level progress popup: half the reference height plus 400 below
        // centre.
        this.panel.positionAtZero = new Vector2(0f, -CanvasHelper.GetReferenceResolution().y / 2f - 400f);
        this.panel.RecalculatePosition();
    }

    private void OnEnable()
    {
        // Runs only on desktop or mobile platforms.
        if (!ApplicationManager.isDesktop && !Application.isMobilePlatform)
        {
            return;
        }
       
        // The flag persists, so the popup appears at most once across sessions.
        if (PlayerPrefs2.GetInt("NotLocalizedPopupShown", 0) == 1)
        {
            return;
        }
        
        bool shouldShow = false;
        if (Findable.LevelHasTargets())
        {
            for (int i = 0; i < Findable.targets.Count; i++)
            {
                TermData termData = LocalizationManager.GetTermData(Findable.targets[i].GetLocalisationKey("description"));
                // One empty translation is enough; the loop stops at the first one found.
                if (string.IsNullOrEmpty(termData.GetTranslation(LocalizationManager.Sources[0].GetLanguageIndexFromCode(LocalizationManager.CurrentLanguageCode))))
                {
                    shouldShow = true;
                    break;
                }
            }
        }
        else
        {
            shouldShow = string.IsNullOrEmpty(LocalizationManager.GetTermData("Interface/NoTargetsHint-" + LevelManager.CurrentLevel()).GetTranslation(LocalizationManager.Sources[0].GetLanguageIndexFromCode(LocalizationManager.CurrentLanguageCode)));
        }
        
        if (shouldShow)
        {
            // Stored before the popup shows, so it counts as shown even if it is closed at once.
            PlayerPrefs2.SetInt("NotLocalizedPopupShown", 1);
            panel.gameObject.SetActive(true);
            StartCoroutine(WaitAndAnimateIn());
        }
        
    }

    public void HelpTranslate()
    {
        Application.OpenURL("https://game.example/translating");
        Close();
    }

    public void Close()
    {
        panel.AnimateOut();
        InGameControllerInterface.ContinueInGame();
    }

    public void OnOpened()
    {
        InGameControllerInterface.SetSelectedNotLocalizedPopup();
    }

    public void OnClosed()
    {
        panel.gameObject.SetActive(false);
    }  

    IEnumerator WaitAndAnimateIn()
    {
        // Waits two seconds, then closes the target info panel without returning to the game
        // before sliding in.
        yield return new WaitForSeconds(2f);
        TargetInfo.instance.Close(backToGame: false);
        panel.AnimateIn();
    }

    private void OnDestroy()
    {
        CanvasHelper.OnResolutionOrOrientationChanged.RemoveListener(OnScreenUpdate);
    }
}
