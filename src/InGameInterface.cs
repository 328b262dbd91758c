/*
 * Holds the level's top-level interface actions: interface sounds, the settings panel, Escape
 * handling and leaving the level. Each GoTo method sets levelLoading, animates every panel out
 * through CloseAndHideAllInterface, waits the targets panel's animation duration, then asks
 * LevelManager to load a scene. Nothing here resets levelLoading, so only the first leave request
 * for this instance runs.
 */
using UnityEngine;

public class InGameInterface : MonoBehaviour
{
    public static InGameInterface instance;

    public Canvas[] canvases;

    public GameObject settingsPanel;

    public GameObject demoPanel;

    private bool levelLoading;

    void Awake()
    {
        instance = this;

        CanvasHelper.SetAllCanvasCamera(Camera.main);

        settingsPanel.SetActive(false);

        demoPanel.SetActive(false);

        // The demo panel appears only in event mode on the first level. WaitAndHideDemo hides it
        // after 1.5 s and reruns the screen fade.
        if (Sett.ings && Sett.ings.eventMode && LevelManager.CurrectLevelIsFirstLevel()) {
            demoPanel.SetActive(true);

            StartCoroutine(WaitAndHideDemo());
        }
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // Escape works only on desktop or Android, and only while settings are closed. It
            // opens options when target info can open. Otherwise desktop closes target info and
            // Android leaves to level select.
            if ((ApplicationManager.isDesktop || Application.platform == RuntimePlatform.Android) && !settingsPanel.activeSelf)
            {
                if (TargetInfo.instance.IsClosedAndCanBeOpened())
                {
                    TargetInfo.instance.OpenOptions();
                }
                else if (ApplicationManager.isDesktop) {
                    TargetInfo.instance.Close(true);
                }
                else {
                    GoToLevelSelect();
                }
            }
        }
    }

    public void OpenSettings()
    {
        settingsPanel.SetActive(true);

        // Layout is forced so the newly activated panel is built before the controller selection
        // moves into it.
        Canvas.ForceUpdateCanvases();

        InGameControllerInterface.SetSelectedSettings();

        if (TargetInfo.instance)
        {
            TargetInfo.instance.Close(false);
        }
    }

    public void CloseSettings()
    {
        settingsPanel.SetActive(false);
        InGameControllerInterface.ContinueInGame();

        PlaySoundButton();
    }

    public void PlaySoundButton()
    {
        SoundManager.PlayInterfaceSound(new Sound("Toot"));
    }

    public void PlaySoundError()
    {
        SoundManager.PlayInterfaceSound(new Sound("Error"));
    }

    public void PlaySound(string soundName)
    {
        // PlaySound passes playAny: false. PlayAnySound and the fixed sounds keep Sound's default
        // for it.
        SoundManager.PlayInterfaceSound(new Sound(soundName, playAny: false));
    }

    public void PlayAnySound(string soundGroupName) {
        SoundManager.PlayInterfaceSound(new Sound(soundGroupName));
    }

    //TURN PAGE
    public void GoToNextLevel()
    {
        // Repeat requests are ignored while a level load is pending.
        if (levelLoading) return;
        levelLoading = true;

        StartCoroutine(WaitAndLoadNextLevel());
    }

    public void GoToLevelSelect()
    {
        if (levelLoading) return;
        levelLoading = true;

        StartCoroutine(WaitAndLoadMenu());
    }

    public void GoToCredits()
    {
        if (levelLoading) return;
        levelLoading = true;

        StartCoroutine(WaitAndLoadCredits());
    }

    public void CloseAndHideAllInterface()
    {
        TargetsPanel.instance.animatablePanel.AnimateOut();
        LevelProgressPopup.instance.Close();
        TargetInfo.instance.Close(false);
        InGameControllerInterface.AnimateOnScreenControls(false);
    }

    private System.Collections.IEnumerator WaitAndLoadNextLevel()
    {
        CloseAndHideAllInterface();

        yield return new WaitForSeconds(TargetsPanel.instance.animatablePanel.animationDuration);
        LevelManager.LoadNextLevel(0f);
    }

    private System.Collections.IEnumerator WaitAndLoadMenu()
    {
        CloseAndHideAllInterface();

        yield return new WaitForSeconds(TargetsPanel.instance.animatablePanel.animationDuration);
        LevelManager.LoadMenu();
    }

    private System.Collections.IEnumerator WaitAndLoadCredits()
    {
        CloseAndHideAllInterface();

        yield return new WaitForSeconds(TargetsPanel.instance.animatablePanel.animationDuration);
        LevelManager.LoadCredits();
    }


    private System.Collections.IEnumerator WaitAndHideDemo() {
        yield return new WaitForSeconds(1.5f);

        demoPanel.SetActive(false);
        ScreenFade.RedoFadeOut();
    }
}
