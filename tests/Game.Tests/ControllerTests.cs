/*
 * Drives the game with scripted controller, mouse and touch input and checks how the active input
 * type, the cursors and the in-game controller interface respond. Each test boots the game and
 * feeds input through Program commands or the Input and Rewired joystick setters. It then advances
 * whole frames and reads static game state. The helper properties read that state again on every
 * access, so they reflect the latest frame. Several tests change the platform and touch support,
 * which are static, so disposal puts them back before teardown.
 */
using System;
using System.Reflection;
using Rewired.Integration.UnityUI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

/// <summary>Playing with a controller or a custom cursor.</summary>
public class ControllerTests : GameTest, IDisposable
{
    void IDisposable.Dispose()
    {
        // Tests switch to Switch, tvOS or Android and turn on touch support. Restoring the desktop
        // defaults here keeps the next test from booting on another platform.
        Application.platform = RuntimePlatform.LinuxPlayer;
        Input.touchSupported = false;
        // An explicit interface implementation can't be called by its simple name, so this call
        // goes to the other Dispose member and the shared teardown still runs after the reset.
        Dispose();
    }

    /// <summary>
    /// Each call sends one joystick command, such as "A" or "LeftStickY 1". The tests assert right
    /// after it, so the command has taken effect by the time Run returns.
    /// </summary>
    static void Joy(string control) { Program.Run("joystick " + control); }
    static bool CrosshairShown { get { return ControllerCursor.instance.GetComponent<RawImage>().enabled; } }
    /// <summary>
    /// Unity's object-to-bool conversion treats a destroyed selection like no selection, so both
    /// give null.
    /// </summary>
    static string Selected { get { GameObject s = EventSystem.current.currentSelectedGameObject; return s ? s.name : null; } }
    static Findable Target(int n) { return Findable.targets.Find(f => f.name == "Target" + n); }

    static string State
    {
        get
        {
            // Checks the private flags in this fixed order and returns the first one that is true,
            // so if two were set the earlier name would win. Null means none is set. The component
            // is looked up again for each flag.
            foreach (string f in new[] { "inGame", "inScroll", "inOptions", "inSettings", "inProgressPopup", "inNotLocalizedPopup" })
                if ((bool)typeof(InGameControllerInterface).GetField(f, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(UnityEngine.Object.FindObjectOfType<InGameControllerInterface>())) return f;
            return null;
        }
    }

    [Fact]
    public void AJoystickTakesOverFindsAtTheCrosshairAndGivesBackToTheMouse()
    {
        // 120 frames let the first level settle before any input change is counted.
        Boot();
        Program.Frames(120);
        int changes = 0;
        // Counts input type change events. The asserts expect one on the switch to the controller
        // and a second on the switch back to the mouse.
        ApplicationManager.onInputTypeChange.AddListener(() => changes++);
        RewiredStandaloneInputModule module = UnityEngine.Object.FindObjectOfType<RewiredStandaloneInputModule>();
        Assert.False(CrosshairShown);

        // The stick pans Target2 under the crosshair at the screen centre; A taps there.
        Joy("LeftStickY 1");
        Assert.Equal(InputType.Controller, ApplicationManager.currentInputType);
        Assert.Equal(1, changes);
        Assert.True(CrosshairShown);
        Assert.False(Cursor.visible);
        Assert.False(module.allowMouseInput);
        // The crosshair sits at the centre of a 1920 by 1080 screen.
        Assert.Equal(new Vector2(960f, 540f), ControllerCursor.position);
        // One stick command moves the camera by 1.25 here: +1 takes it to 1.25, and with inversion
        // on, -1 pushes it up one more step to 2.5.
        Assert.Equal(1.25f, Camera.main.transform.position.y, 3);
        CameraControls.instance.SetInvertMoveDirection(true);
        Joy("LeftStickY -1");
        Assert.Equal(2.5f, Camera.main.transform.position.y, 3);
        CameraControls.instance.SetInvertMoveDirection(false);
        Joy("LeftStickY -1");
        Joy("A");
        Assert.True(Target(2).wasFound);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<FoundCircle>());

        // Any mouse click hands control back: the crosshair hides, and the system cursor and mouse
        // input return.
        Program.Click(300f, 800f);
        Assert.Equal(InputType.MouseAndKeyboard, ApplicationManager.currentInputType);
        Assert.Equal(2, changes);
        Assert.False(CrosshairShown);
        Assert.True(Cursor.visible && module.allowMouseInput);

        Joy("A");
        Assert.Equal(InputType.Controller, ApplicationManager.currentInputType);
        // With controller input turned off, the next frame falls back to mouse and keyboard and
        // stick input no longer switches. The choice is saved as 0 under a key that is read here
        // with a default of 1.
        ApplicationManager.SetAllowControllerInput(false);
        Program.Frames(1);
        Assert.Equal(InputType.MouseAndKeyboard, ApplicationManager.currentInputType);
        Joy("LeftStickY 1");
        Assert.Equal(InputType.MouseAndKeyboard, ApplicationManager.currentInputType);
        Assert.Equal(0, PlayerPrefs2.GetInt("AllowControllerInput", 1));
        Assert.Equal("", Errors);
    }

    [Fact]
    public void TheInputTypeFollowsTheDeviceAsEachPlatformAllows()
    {
        // A desktop touch screen: touch, then the mouse again.
        Input.touchSupported = true;
        // Touch support is set before Boot. The touch at 300,800 switches to Touch and hides the
        // cursor, and once the touches are cleared a click brings the mouse back.
        Boot();
        Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(300f, 800f), phase = TouchPhase.Began });
        Program.Frames(1);
        Assert.Equal(InputType.Touch, ApplicationManager.currentInputType);
        Assert.False(Cursor.visible);
        Input.SetTouches();
        Program.Frames(1);
        Program.Click(310f, 800f);
        Assert.Equal(InputType.MouseAndKeyboard, ApplicationManager.currentInputType);

        // Switch: a joystick or else touch.
        Restart();
        // The platform is set after Restart and before Boot. On Switch a click counts as touch,
        // not as the mouse.
        Application.platform = RuntimePlatform.Switch;
        Boot();
        Joy("A");
        Assert.Equal(InputType.Controller, ApplicationManager.currentInputType);
        Program.Click(300f, 800f);
        Assert.Equal(InputType.Touch, ApplicationManager.currentInputType);

        // tvOS: the remote only.
        Restart();
        Application.platform = RuntimePlatform.tvOS;
        Boot();
        // On tvOS the controller is the input type straight after boot, and a click does not
        // change it.
        Assert.Equal(InputType.Controller, ApplicationManager.currentInputType);
        Program.Click(300f, 800f);
        Assert.Equal(InputType.Controller, ApplicationManager.currentInputType);
    }

    [Fact]
    public void ATapIsQuickUnderFourTenthsAndTheCursorShowsPressAndHold()
    {
        Boot();
        Program.Frames(120);
        Input.SetMousePosition(new Vector3(300f, 800f, 0f));
        Input.SetMouseButton(0, true);
        Program.Frames(1);
        // At 60 frames a second, 24 frames is 0.4 s. After 1 + 23 frames held the cursor still
        // shows pressed, and 2 more (26 in all) turn it to held.
        Assert.Equal("CursorPressed", Cursor.current.name);
        Program.Frames(23);
        Assert.Equal("CursorPressed", Cursor.current.name);
        Program.Frames(2);
        Assert.Equal("CursorHeld", Cursor.current.name);
        Input.SetMouseButton(0, false);
        Program.Frames(1);
        Assert.Equal("CursorDefault", Cursor.current.name);

        Joy("LeftStickY 1");
        // This is the first joystick, already active from the stick command. A is pressed and
        // released by hand to time the hold. Held 30 frames, the crosshair shows the held texture
        // and nothing is found on release. Held 20 frames, it counts as a tap and finds Target2.
        Rewired.Joystick pad = Rewired.ReInput.controllers.Joysticks[0];
        pad.SetButton("A", true);
        Program.Frames(30);
        Assert.Equal("CursorHeld", ControllerCursor.instance.GetComponent<RawImage>().texture.name);
        pad.SetButton("A", false);
        Program.Frames(2);
        Assert.False(Target(2).wasFound);
        pad.SetButton("A", true);
        Program.Frames(20);
        pad.SetButton("A", false);
        Program.Frames(2);
        Assert.True(Target(2).wasFound);

        // A phone, started afresh, has no cursor to set.
        Restart();
        // Cleared before an Android boot, so the null check afterwards shows that no cursor was
        // created and that SetCursor did not make one.
        CustomCursor.instance = null;
        Application.platform = RuntimePlatform.Android;
        Boot();
        CustomCursor.SetCursor("CursorHeld");
        Assert.True(CustomCursor.instance == null);
    }

    [Fact]
    public void TheControllerInterfaceStepsThroughItsStates()
    {
        // Turned off before Boot, so the controls panel stays hidden, as asserted after the first
        // A.
        PlayerPrefs2.SetInt("ShowOnScreenControls", 0);
        Boot();
        Program.Frames(120);
        InGameControllerInterface hints = UnityEngine.Object.FindObjectOfType<InGameControllerInterface>();
        Joy("A");
        Assert.Equal("inGame", State);
        Assert.False(hints.controlsPanel.activeSelf);

        // Cancel opens the options with the first button selected; the view and the crosshair rest.
        Joy("B");
        Assert.Equal("inOptions", State);
        Assert.Equal(TargetInfo.InfoType.Options, TargetInfo.instance.openedType);
        Assert.Equal("Settings", Selected);
        Assert.False(CrosshairShown);
        // While the options are open the stick does not pan, and the camera stays at y 0.
        Joy("LeftStickY 1");
        Assert.Equal(0f, Camera.main.transform.position.y);

        // Submit on it opens the settings; cancel goes back to the game.
        Joy("A");
        Assert.Equal("inSettings", State);
        // The Back button is selected two frames after the settings open, not at once.
        Program.Frames(2);
        Assert.Equal("Back", Selected);
        Joy("B");
        Assert.Equal("inGame", State);
        Assert.False(InGameInterface.instance.settingsPanel.activeSelf);
        Assert.Null(Selected);
        Assert.True(CrosshairShown);

        // The progress popup, opened under the mouse, selects its button once the pad is back.
        foreach (Vector3 p in Scenes.TargetPositions) ClickWorld(p);
        Program.Frames(200);
        Assert.Equal("inProgressPopup", State);
        Joy("X");
        Assert.Equal("NextLevel", Selected);
        Joy("B");
        Assert.Equal("inGame", State);
        // B returns to the game at once, while the panel hides over the following 60 frames.
        Program.Frames(60);
        Assert.False(LevelProgressPopup.instance.panel.gameObject.activeSelf);

        // tvOS: cancel goes to the strip, a tap back to the game.
        Restart();
        Application.platform = RuntimePlatform.tvOS;
        Boot();
        Program.Frames(120);
        // On tvOS, cancel goes to the scroll strip rather than to the options.
        Joy("B");
        Assert.Equal("inScroll", State);
        Joy("A");
        Assert.Equal("inGame", State);

        // With the options open, a swipe along the strip closes them and hands the remote to the strip.
        TargetInfo.instance.OpenOptions();
        Program.Frames(30);
        // A one-finger swipe along y 540: it begins at 1400, then moves to 1399, 1398 and 1000,
        // about 400 pixels left over four frames, and 20 frames pass after lifting.
        foreach (float x in new[] { 1400f, 1399f, 1398f, 1000f })
        {
            Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(x, 540f), phase = x == 1400f ? TouchPhase.Began : TouchPhase.Moved });
            Program.Frames(1);
        }
        Input.SetTouches();
        Program.Frames(20);
        Assert.Equal("inScroll", State);
        Assert.Equal("", Errors);
        // Leaves the strip for the game before the taps below.
        Joy("A");

        // A double quick tap on the remote zooms in around the centre, and from the closest view out.
        string sizes = "";
        // Each pass is one tap, Began then Ended at the centre with two frames each, and records
        // the size after it. The taps pair up: after the first tap the size is still 5, the second
        // makes it 2.5, the fourth 2 (the closest view), and the sixth goes out to 9.
        for (int i = 0; i < 6; i++)
        {
            foreach (TouchPhase phase in new[] { TouchPhase.Began, TouchPhase.Ended })
            {
                Input.SetTouches(new Touch { fingerId = 0, position = new Vector2(960f, 540f), phase = phase });
                Program.Frames(2);
            }
            sizes += Camera.main.orthographicSize.ToString("0.#") + " ";
        }
        Assert.Equal("5 2.5 2.5 2 2 9 ", sizes);
    }
}
