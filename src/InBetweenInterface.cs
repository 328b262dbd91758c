/*
 * Drives the screen shown between levels: a static choice, set before the scene loads, decides in
 * Awake whether the rate panel or the game-completed panel appears. The choice is then reset to
 * None, so it has to be set again for each visit. Buttons call Continue, which asks LevelManager
 * to load the next level only once, guarded by isLoading. Controller users get a focused button on
 * each panel that is shown.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class InBetweenInterface : MonoBehaviour
{
    public static InBetweenScreen screenToShow;

    public GameObject rateGamePanel;

    public GameObject firstSelectedRate;

    public GameObject gameCompletedPanel;

    public GameObject signupAvailablePanel;

    public GameObject signupUnavailablePanel;

    public GameObject firstSelectedGameCompleted;

    public GameObject firstSelectedSignupAvailable;

    public GameObject firstSelectedSignupUnavailable;

    private string feedbackURL = "mailto:feedback@studio.example?Subject=Feedback%20on%20Hidden%20Folks&Body=%0A%0A--%0AVersion%3A%20[version]%0ALanguage%3A%20[language]";

    private bool isLoading;

    public void Awake()
    {
        if (screenToShow == InBetweenScreen.Rate)
        {
            rateGamePanel.SetActive(true);
            gameCompletedPanel.SetActive(false);
            SetSelectedButton(firstSelectedRate);
            // Stores the current app version under the RatedGame key whenever the rate screen is
            // shown.
            PlayerPrefs2.SetString("RatedGame", Application.version);
        }
        else if (screenToShow == InBetweenScreen.GameCompleted)
        {
            rateGamePanel.SetActive(false);
            gameCompletedPanel.SetActive(true);
            SetSelectedButton(firstSelectedGameCompleted);
        }
        else
        {
            Debug.LogError("Couldn't figure out what interface to show in the in between scene! screenToShow = InBetweenScreen.None.");

            // With no screen chosen, this continues if a next level is pending, or else loads the
            // menu outside the editor; in the editor it stays on this scene.
            if (LevelManager.levelToLoadAfterInBetween != string.Empty)
            {
                Continue();
            }
            else if (!Application.isEditor)
            {
                LevelManager.LoadMenu();
            }
        }

        screenToShow = InBetweenScreen.None;
    }

    public void RateGame()
    {
        if (Application.platform == RuntimePlatform.Android)
            Application.OpenURL("market://details?id=" + Application.identifier);
        Continue();
    }

    public void SendFeedback()
    {
        // Replaces the placeholders in the field itself, so later calls find nothing left to
        // replace and reuse the first version and language.
        feedbackURL = feedbackURL.Replace("[version]", Application.version);
        feedbackURL = feedbackURL.Replace("[language]", LocalizationManager.CurrentLanguage);

        Application.OpenURL(feedbackURL);
    }

    public void ShowSignupOptions()
    {
        signupAvailablePanel.SetActive(true);
        signupUnavailablePanel.SetActive(false);

        SetSelectedButton(firstSelectedSignupAvailable);
    }

    public void OpenWebSubscribe()
    {
        Application.OpenURL("https://studio.example/subscribe");
        PlayerPrefs2.SetInt("Subscribed", 1);
    }

    public void Continue()
    {
        PlaySoundButton();

        // The sound plays on every press, but a press while a load is already under way does not
        // start another load.
        if (isLoading)
        {
            return;
        }

        LevelManager.LoadLevelAfterInBetween();
        isLoading = true;
    }

    public void PlaySoundButton()
    {
        SoundManager.PlayInterfaceSound(new Sound("Toot", true));
    }

    public void SetSelectedButton(GameObject go)
    {
        // Only controller input gets a selected button; with other input the current selection is
        // left unchanged.
        if (ApplicationManager.currentInputType != InputType.Controller)
        {
            return;
        }

        EventSystem.current.SetSelectedGameObject(go);
    }

    public enum InBetweenScreen
    {
        None,
        Rate,
        GameCompleted
    }
}
