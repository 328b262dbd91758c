/*
 * Drives the settings panel the way a player does, by tapping its controls on screen or calling
 * its toggle methods, and then checks the game state each setting reaches. That state includes
 * sound volume, language, save data, post-processing, camera zoom, controller input, the position
 * of the targets strip, screen mode and the platform-specific buttons. Most tests change a
 * setting, call Restart and boot again to prove the value was stored in PlayerPrefs2 or the save
 * files and applied at start-up. The helpers share the in-game interface singleton, so the panel
 * must be fetched again after every restart.
 */
using System;
using I2.Loc;
using Rewired;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Position = TargetsPanel.PanelPosition;
using Scr = UnityEngine.Screen;

public class SettingsTests : GameTest
{
    /// <summary>
    /// Looks the panel up through the live interface each time, so it stays valid after a Restart
    /// has replaced the objects.
    /// </summary>
    static SettingsPanel Panel { get { return InGameInterface.instance.settingsPanel.GetComponent<SettingsPanel>(); } }

    /// <summary>
    /// Clicks the screen centre of a UI element's rect and waits two frames so the click is handled
    /// before the caller asserts.
    /// </summary>
    static void Tap(GameObject go)
    {
        Vector2 p = Scenes.ScreenPoint((RectTransform)go.transform);
        Program.Click(p.x, p.y);
        Program.Frames(2);
    }

    /// <summary>
    /// Boots and lets 150 frames pass so the level and its interface are ready for taps.
    /// </summary>
    static void BootAndWait() { Boot(); Program.Frames(150); }

    /// <summary>Through the options cell of the strip and its settings button.</summary>
    static SettingsPanel OpenSettings()
    {
        Tap(TargetsPanel.instance.previewContainer.Find("Options").gameObject);
        Program.Frames(30);
        Tap(TargetInfo.instance.optionsButtons[0]);
        return Panel;
    }

    /// <summary>
    /// Holds X for one frame and releases it for one frame, which is enough for the game to notice
    /// pad input.
    /// </summary>
    static void Press(Joystick pad)
    {
        pad.SetButton("X", true);
        Program.Frames(1);
        pad.SetButton("X", false);
        Program.Frames(1);
    }

    [Fact]
    public void SettingsChangedInALevelWorkAndAreKeptAfterARestart()
    {
        BootAndWait();
        // Finding the first target writes it to targets.data within the following frames, without
        // an explicit save call.
        ClickWorld(Scenes.TargetPositions[0]);
        Program.Frames(60);
        Assert.Contains("\"name\":\"Target1\",\"found\":true", ReadData("targets.data"));

        SettingsPanel s = OpenSettings();
        Assert.True(s.gameObject.activeSelf);
        RectTransform volume = (RectTransform)s.volumeSlider.transform;
        Vector2 p = Scenes.ScreenPoint(volume);
        // Clicks a quarter of the slider's width left of its centre. On a track running from 0 to
        // 1, the centre is 0.5 and this point is 0.25, which becomes the sound volume.
        Program.Click(p.x - volume.rect.width / 4f, p.y);
        Assert.Equal(0.25f, SoundManager.GetVolume(), 2);
        // The back button closes the panel; the same object is reused when it is opened again
        // below.
        Tap(s.backButton.gameObject);
        Assert.False(s.gameObject.activeSelf);

        OpenSettings();
        // Tapping this element opens the language panel, and picking Japanese closes it again.
        Tap(s.selectedAfterLanguagePanel);
        Program.Frames(2);
        Tap(s.languagePanel.transform.Find("Languages/Japanese").gameObject);
        Assert.Equal("Japanese", LocalizationManager.CurrentLanguage);
        Assert.False(s.languagePanel.activeSelf);
        Assert.Equal("ةيبرعلا", s.languagePanel.transform.Find("Languages/Arabic").GetComponentInChildren<Text>(true).text);

        // The reset asks first; only the Yes button of the confirmation clears the found target on
        // disk.
        Tap(s.resetButton);
        Tap(s.resetAreYouSure.transform.Find("Yes").gameObject);
        Program.Frames(60);
        Assert.Contains("\"name\":\"Target1\",\"found\":false", ReadData("targets.data"));

        Restart();
        BootAndWait();
        s = OpenSettings();
        // After the restart the stored volume shows on the slider and the language is still
        // Japanese.
        Assert.Equal(0.25f, s.volumeSlider.value, 2);
        Assert.Equal("Japanese", LocalizationManager.CurrentLanguage);
        // A fresh interface sound must play at the stored volume, found by matching the returned
        // clip against the playing audio sources.
        AudioClip clip = SoundManager.PlayInterfaceSound(new Sound("Toot"));
        AudioSource source = Array.Find(Object.FindObjectsOfType<AudioSource>(), a => a.clip == clip && a.isPlaying);
        Assert.Equal(0.25f, AnimationSoundTests.Heard(source), 2);
        Assert.Equal("", Errors);
    }

    [Fact]
    public void ResetLevelAsksFirstAndClearsOnlyThisLevel()
    {
        // Jungle already has Target1 found on disk. This entry must survive the reset, which
        // affects only JungleTutorial.
        System.IO.File.WriteAllText(System.IO.Path.Combine(dataPath, "targets.data"), "{\"findableData\":[{\"level\":\"Jungle\",\"setString\":\"One\",\"name\":\"Target1\",\"found\":true}]}");
        BootAndWait();
        ClickWorld(Scenes.TargetPositions[1]);
        // Gives JungleTutorial a find, a completed challenge and a non-default volume, so the
        // reset can be seen to clear the first two and keep the third.
        SaveGame.SetLevelChallengeCompleted("JungleTutorial", true);
        SoundManager.SetVolume(0.5f);
        InGameInterface.instance.OpenSettings();
        SettingsPanel s = Panel;
        // Inside a level, the confirmation text is the level-reset wording.
        Assert.Equal("Interface/ResetLevelAreYouSure", s.resetAreYouSureLabel.Term);
        // Opening and closing the confirmation without confirming changes nothing.
        s.ToggleResetInterface();
        s.ToggleResetInterface();
        Assert.False(s.resetAreYouSure.activeSelf);
        Assert.Equal(1, SaveGame.GetFindablesFoundCount("JungleTutorial", Findable.Set.One));

        s.ToggleResetInterface();
        s.ResetGame();
        Program.Frames(10);
        Assert.Equal(0, SaveGame.GetFindablesFoundCount("JungleTutorial", Findable.Set.One));
        Assert.False(SaveGame.GetLevelChallengeCompleted("JungleTutorial"));
        Assert.True(SaveGame.GetLevelUnlocked("JungleTutorial"));
        Assert.Equal(1, SaveGame.GetFindablesFoundCount("Jungle", Findable.Set.One));
        Assert.Equal(0.5f, SoundManager.GetVolume());
        // The player stays in the reset level.
        Assert.Equal("JungleTutorial", ActiveScene);
    }

    [Fact]
    public void SlidersMapOntoBrightnessAndScrollSensitivityAndEffectsCycle()
    {
        BootAndWait();
        InGameInterface.instance.OpenSettings();
        SettingsPanel s = Panel;
        // Defaults: full brightness, with the scroll slider at 0.487.
        Assert.Equal(1f, s.brightnessSlider.value);
        Assert.Equal(0.487f, s.scrollSensitivitySlider.value, 3);
        // Worked mapping: brightness slider 0 stores 0.25, and scroll slider 0.5 stores a
        // sensitivity of 0.205.
        s.brightnessSlider.value = 0f;
        s.scrollSensitivitySlider.value = 0.5f;
        Assert.Equal(0.25f, PlayerPrefs2.GetFloat("Brightness", 1f), 3);
        Assert.Equal(0.205f, PlayerPrefs2.GetFloat("ScrollSensitivity", 0f), 3);
        // Starting from the normal effect, each toggle steps to flux, night and then normal. Every
        // blit still carries the stored brightness of 0.25.
        string[] effects = { "PostProcessing/FluxMode", "PostProcessing/NightMode", "PostProcessing/NormalMode" };
        foreach (string effect in effects)
        {
            s.TogglePostProcessingEffect();
            Program.Frames(1);
            Assert.Equal(effect, Graphics.lastBlitMaterial.shader.name);
            Assert.Equal(0.25f, Graphics.lastBlitMaterial.GetFloat("_Brightness"), 3);
        }
        // A fourth toggle returns to flux, and that choice is what gets saved.
        s.TogglePostProcessingEffect();
        Assert.Equal("flux", PlayerPrefs2.GetString("PostProcessingEffect", null));

        // One wheel notch zooms by the chosen step, also after a restart.
        Restart();
        BootAndWait();
        Program.Frames(1);
        // The saved effect and brightness are applied on the first rendered frame after the
        // restart.
        Assert.Equal("PostProcessing/FluxMode", Graphics.lastBlitMaterial.shader.name);
        Assert.Equal(0.25f, Graphics.lastBlitMaterial.GetFloat("_Brightness"), 3);
        float size = Camera.main.orthographicSize;
        Input.SetMousePosition(new Vector3(960f, 700f, 0f));
        Program.Run("scroll 1");
        // One notch divides the orthographic size by 1.205, which is one plus the stored 0.205.
        Assert.Equal(size / 1.205f, Camera.main.orthographicSize, 3);
        InGameInterface.instance.OpenSettings();
        Assert.Equal(0f, Panel.brightnessSlider.value, 3);
        Assert.Equal(0.5f, Panel.scrollSensitivitySlider.value, 3);
    }

    [Fact]
    public void ControllerInputOffDisablesJoysticksAndStaysOffAfterARestart()
    {
        BootAndWait();
        // Plugging a pad and pressing a button switches the game to controller input before the
        // setting is changed.
        Joystick pad = ReInput.controllers.PlugJoystick("Pad");
        Press(pad);
        Assert.Equal(InputType.Controller, ApplicationManager.currentInputType);
        InGameInterface.instance.OpenSettings();
        SettingsPanel s = Panel;
        // Turning controller input off disables the pad, stores 0 and relabels the button. Further
        // presses then leave the input type at mouse and keyboard.
        Tap(s.controllerInputButton);
        Assert.False(pad.enabled);
        Assert.Equal(0, PlayerPrefs2.GetInt("AllowControllerInput", 1));
        Assert.Equal("Interface/ControllerInputIgnored", s.controllerInputLabel.Term);
        Press(pad);
        Assert.Equal(InputType.MouseAndKeyboard, ApplicationManager.currentInputType);

        Restart();
        BootAndWait();
        // A pad plugged in after the restart is disabled at once, because the stored 0 is applied
        // at start-up.
        pad = ReInput.controllers.PlugJoystick("Pad");
        Press(pad);
        Assert.False(pad.enabled);
        Assert.Equal(InputType.MouseAndKeyboard, ApplicationManager.currentInputType);
        InGameInterface.instance.OpenSettings();
        // Toggling back re-enables the same pad, and its next press counts as controller input
        // again.
        Panel.ToggleControllerInput();
        Assert.True(pad.enabled);
        Press(pad);
        Assert.Equal(InputType.Controller, ApplicationManager.currentInputType);
    }

    [Fact]
    public void StripPositionCyclesBottomRightLeftAndIsKeptAfterARestart()
    {
        BootAndWait();
        InGameInterface.instance.OpenSettings();
        // From the default bottom position one toggle moves the strip to the right; the cycle is
        // bottom, right, left and back to bottom.
        Panel.ToggleInterfacePosition();
        Assert.Equal(Position.Right, TargetsPanel.instance.currentTargetsPanelPosition);
        Assert.Equal("Interface/InterfaceRight", Panel.interfacePositionButtonLabel.Term);

        Restart();
        BootAndWait();
        RectTransform strip = (RectTransform)TargetsPanel.instance.transform, info = (RectTransform)TargetInfo.instance.transform;
        Assert.Equal(Position.Right, TargetsPanel.instance.currentTargetsPanelPosition);
        // The restored right position is applied to the layout as well: the strip anchors to the
        // right edge and the info panel pivots on its right side.
        Assert.Equal(new Vector2(1f, 0f), strip.anchorMin);
        Assert.Equal(new Vector2(1f, 0.5f), info.pivot);
        InGameInterface.instance.OpenSettings();
        Panel.ToggleInterfacePosition();
        Assert.Equal(Position.Left, TargetsPanel.instance.currentTargetsPanelPosition);
        Assert.Equal(new Vector2(0f, 1f), strip.anchorMax);
        Assert.Equal(new Vector2(0f, 0.5f), info.pivot);
        Panel.ToggleInterfacePosition();
        Assert.Equal(Position.Bottom, TargetsPanel.instance.currentTargetsPanelPosition);
        Assert.Equal(new Vector2(1f, 0f), strip.anchorMax);
        Assert.Equal(new Vector2(0.5f, 0f), info.pivot);
        Assert.NotNull(TargetsPanel.instance.previewContainer.GetComponent<HorizontalLayoutGroup>());
        // Bottom is stored as 0, and the strip's previews are laid out in a row.
        Assert.Equal(0, PlayerPrefs2.GetInt("TargetsPanelPosition", -1));
    }

    [Fact]
    public void DesktopAndPhoneShowTheirOwnButtons()
    {
        RuntimePlatform desktop = Application.platform;
        // Three fake resolutions; the slider indexes them, so index 2 is 1920x1080 and index 1 is
        // 1600x900.
        Scr.resolutions = new[] { new Resolution { width = 1280, height = 720 }, new Resolution { width = 1600, height = 900 }, new Resolution { width = 1920, height = 1080 } };
        try
        {
            BootAndWait();
            InGameInterface.instance.OpenSettings();
            SettingsPanel s = Panel;
            Assert.True(s.fullscreenButton.activeSelf && s.resolutionSliderObject.activeSelf && s.interfaceScaleButton.activeSelf);
            Assert.False(s.screenRotationButton.activeSelf || s.vibrationsButton.activeSelf || s.controllerInputButton.activeSelf || s.creditsButton.activeSelf);
            Assert.Equal(2f, s.resolutionSlider.value);
            // Moving the slider only relabels it; the screen keeps 1920 until ApplyResolution
            // runs.
            s.resolutionSlider.value = 1f;
            Assert.Equal("Resolution 1600x900", s.resolutionSliderLabel.GetComponent<Text>().text);
            Assert.Equal(1920, Scr.width);
            // Fullscreen is switched off first, so the applied resolution also leaves the screen
            // windowed.
            s.ToggleFullscreen();
            s.ApplyResolution();
            Assert.Equal(1600, Scr.width);
            Assert.False(Scr.fullScreen);
            // The interface scale setting makes the first canvas's reference resolution follow the
            // applied 1600x900.
            s.ToggleInterfaceScale();
            Assert.Equal(new Vector2(1600f, 900f), InGameInterface.instance.canvases[0].GetComponent<CanvasScaler>().referenceResolution);
            s.ReportTranslationProblem();
            // The report link ends with the percent-encoded version and language lines.
            Assert.EndsWith("Version%3A%201.0%0ALanguage%3A%20English", Application.lastOpenedURL);
            // The language buttons lose their side padding when the safe area no longer fits three.
            s.OpenLanguagePanel();
            Program.Frames(2);
            GridLayoutGroup grid = s.languagePanel.GetComponent<LanguagePickerPanel>().grid;
            // At the full 1920 width the grid keeps a 130 left padding; narrowing the safe area to
            // 800 drops the side padding to 0.
            Assert.Equal(130, grid.padding.left);
            Scr.safeArea = new Rect(0f, 0f, 800f, 900f);
            Program.Frames(1);
            Assert.Equal(0, grid.padding.right);
            // Restores the full safe area before the restart so the phone part starts from the
            // same screen.
            Scr.safeArea = new Rect(0f, 0f, 1920f, 1080f);

            // A phone held sideways: rotation shown, desktop controls hidden, the strip only at a side.
            Restart();
            // An Android platform with a high dpi is treated as a phone.
            Application.platform = RuntimePlatform.Android;
            Scr.dpi = 400f;
            BootAndWait();
            InGameInterface.instance.OpenSettings();
            s = Panel;
            Assert.True(s.screenRotationButton.activeSelf);
            Assert.False(s.fullscreenButton.activeSelf || s.resolutionSliderObject.activeSelf || s.interfaceScaleButton.activeSelf || s.controllerInputButton.activeSelf);
            // On the phone the strip starts at the right, and toggling skips bottom to go straight
            // to the left.
            Assert.Equal(Position.Right, TargetsPanel.instance.currentTargetsPanelPosition);
            s.ToggleInterfacePosition();
            Assert.Equal(Position.Left, TargetsPanel.instance.currentTargetsPanelPosition);
            // Locking rotation fixes the screen to landscape left and switches off portrait and
            // landscape-left autorotation; a second toggle turns portrait autorotation back on.
            s.ToggleScreenRotation();
            Assert.False(Scr.autorotateToPortrait || Scr.autorotateToLandscapeLeft);
            Assert.Equal(ScreenOrientation.LandscapeLeft, Scr.orientation);
            Assert.Equal("Interface/ScreenRotationLocked", s.screenRotationLabel.Term);
            s.ToggleScreenRotation();
            Assert.True(Scr.autorotateToPortrait);
        }
        finally
        {
            // Puts back the static platform and screen values changed above, even when an
            // assertion fails, so they do not carry into other tests.
            Application.platform = desktop;
            Scr.resolutions = null;
            Scr.fullScreen = true;
            Scr.dpi = 96f;
            Scr.safeArea = new Rect(0f, 0f, 1920f, 1080f);
            Scr.orientation = ScreenOrientation.AutoRotation;
            Scr.autorotateToPortrait = Scr.autorotateToPortraitUpsideDown = Scr.autorotateToLandscapeLeft = Scr.autorotateToLandscapeRight = true;
        }
    }
}
