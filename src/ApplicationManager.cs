/*
 * Tracks in static state which input method is in use (mouse and keyboard, touch or controller)
 * and fires onInputTypeChange whenever it changes, so other components can react. Init runs once
 * per process, guarded by a static flag, to set the frame rate, orientation, vibration and
 * controller preferences and to subscribe to Rewired's last-active-controller callback. Update
 * switches between touch and mouse on desktops with touch screens, while OnInputChanged picks the
 * type per platform. In event mode, pausing clears save data and whitens the screen, and resuming
 * reloads the first level in the sequence.
 */
using Rewired;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


public class ApplicationManager : MonoBehaviour
{
    /// <summary>
    /// The editor counts as desktop too, so play mode follows the desktop input paths.
    /// </summary>
    public static bool isDesktop { get { return (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer || Application.platform == RuntimePlatform.LinuxPlayer || Application.isEditor); } }
    public static bool isTablet { get { return (Application.isMobilePlatform && diagonalScreenSizeInInches > 6.5f); } }
    /// <summary>
    /// Pixel size divided by dpi gives inches; e.g. 1080x1920 at 400 dpi gives 2.7 and 4.8 inches,
    /// sqrt(7.29 + 23.04) ≈ 5.51, which is under the 6.5 tablet threshold.
    /// </summary>
    public static float diagonalScreenSizeInInches { get { return Mathf.Sqrt(Mathf.Pow(Screen.width / Screen.dpi, 2) + Mathf.Pow(Screen.height / Screen.dpi, 2)); } }
    /// <summary>
    /// Static, so only the first ApplicationManager to wake in the process runs Init, even when the
    /// scene holding it is loaded again.
    /// </summary>
    private static bool wasInitialized = false;
    public static bool isLandscape = true;
    public static InputType currentInputType = InputType.MouseAndKeyboard;
    public static UnityEvent onInputTypeChange = new UnityEvent();
	public static bool allowControllerInput = true;

	public static bool mayHaveController = false;


    private void Awake()
    {
		if(!wasInitialized)
		{
			Init();
		}
    }

    private void Update()
    {
        // Only desktop builds with touch support switch between touch and mouse here; all other
        // changes come through OnInputChanged.
        if (isDesktop && Input.touchSupported)
        {
            if (currentInputType == InputType.MouseAndKeyboard)
            { // Switch from mouse & keyboard to touch input method if the user is touching the screen.
                if (Inp.ut.touchCount > 0)
                {
                    currentInputType = InputType.Touch;
                    onInputTypeChange.Invoke();
                }
            }
            else if (currentInputType == InputType.Touch)
            { // Switch from touch to mouse & keyboard input method if the player is using a mouse.
                if (Input.GetMouseButtonDown(0) && Inp.ut.touchCount == 0)
                {
                    currentInputType = InputType.MouseAndKeyboard;
                    onInputTypeChange.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// The controller preference is read before the Rewired subscription, so the immediate
    /// OnInputChanged call already sees the saved allowControllerInput value.
    /// </summary>
    private void Init()
    {
        // On mobile and tvOS, limit framerate to 60.
        if (Application.isMobilePlatform || Application.platform == RuntimePlatform.tvOS)
        {
			Application.targetFrameRate = 60;
        }

        isLandscape = Screen.width > Screen.height;

        if (Application.isMobilePlatform)
        {
            // A missing saved value defaults to 1, so vibration starts enabled; the controller
            // preference below uses the same default.
            MobileVibrate.enabled = PlayerPrefs2.GetInt("VibrationsEnabled", 1) == 1;
        }

        if (isDesktop)
        {
            allowControllerInput = PlayerPrefs2.GetInt("AllowControllerInput", 1) == 1;
			if(!allowControllerInput)
			{
				// Besides setting the flag, this writes the preference back and disables every
				// joystick Rewired currently knows.
				SetAllowControllerInput(false);
			}
        }

        if (!Application.isMobilePlatform)
        {
            ReInput.controllers.AddLastActiveControllerChangedDelegate(OnInputChanged);
            // Runs the handler once with the current last active controller so currentInputType is
            // right at startup rather than after the first change.
            OnInputChanged(ReInput.controllers.GetLastActiveController());
		}

		if(Application.platform == RuntimePlatform.tvOS)
		{
			Input.simulateMouseWithTouches = false;
		}
        wasInitialized = true;
    }

    /// <summary>
    /// Saves the choice and enables or disables each joystick present now; a joystick that later
    /// becomes last active is set again in OnInputChanged.
    /// </summary>
    public static void SetAllowControllerInput(bool allow)
    {
        allowControllerInput = allow;
        PlayerPrefs2.SetInt("AllowControllerInput", allowControllerInput ? 1 : 0);
        Controller[] controllers = ReInput.controllers.GetControllers(ControllerType.Joystick);
        if (controllers != null)
        {
            for (int i = 0; i < controllers.Length; i++)
            {
                controllers[i].enabled = allowControllerInput;
            }
        }
    }

    /// <summary>
    /// On desktop only an enabled joystick means controller input; a keyboard, mouse or disabled
    /// joystick selects mouse and keyboard. For example, with allowControllerInput false, a
    /// joystick press disables that joystick and the type becomes MouseAndKeyboard.
    /// </summary>
    private void OnInputChanged(Controller controller)
    {
        if (isDesktop)
        {
            if (controller.type == ControllerType.Joystick)
            {
                if (allowControllerInput)
                {
                    controller.enabled = true;
                }
                else
                {
                    controller.enabled = false;
                }
            }
            if (controller.enabled && controller.type == ControllerType.Joystick)
            {
                // Every branch changes the type and fires the event only when the type really
                // differs, so listeners do not rerun for the same type.
                if (currentInputType != InputType.Controller)
                {
                    currentInputType = InputType.Controller;
                    onInputTypeChange.Invoke();
                }
            }
            else
            {
                if (currentInputType != InputType.MouseAndKeyboard)
                {
                    currentInputType = InputType.MouseAndKeyboard;
                    onInputTypeChange.Invoke();
                }
            }
        }
        else if (Application.isMobilePlatform)
        {
            Debug.LogWarning("OnInputChanged(Rewired.Controller controller) should in theory never be called on mobile, because we're touch only here.");
            if (currentInputType != InputType.Touch)
            {
                currentInputType = InputType.Touch;
                onInputTypeChange.Invoke();
            }
        }
        else if (Application.platform == RuntimePlatform.Switch)
        {
            // On Switch a joystick means controller input and any other controller type means
            // touch.
            if (controller.type == ControllerType.Joystick)
            {
                if (currentInputType != InputType.Controller)
                {
                    currentInputType = InputType.Controller;
                    onInputTypeChange.Invoke();
                }
            }
            else
            {
                if (currentInputType != InputType.Touch)
                {
                    currentInputType = InputType.Touch;
                    onInputTypeChange.Invoke();
                }
            }
        }
        else if (Application.platform == RuntimePlatform.tvOS)
        {
            // tvOS always reports controller input, whatever controller triggered the call.
            if (currentInputType != InputType.Controller)
            {
                currentInputType = InputType.Controller;
                onInputTypeChange.Invoke();
            }
        }
        else
        {
            Debug.LogError("Don't know what input type to switch to!");
        }
    }

    /// <summary>
    /// Only acts in event mode: pausing clears the save data and turns the screen white, and
    /// resuming loads the first scene in LevelManager.levelSequence.
    /// </summary>
    private void OnApplicationPause(bool pauseStatus)
    {
		if (pauseStatus)
		{
			if (Sett.ings && Sett.ings.eventMode)
			{
				SaveGame.ClearAllData(false);
				ScreenFade.MakeWhite();
			}
		}
		else
		{
			if (Sett.ings && Sett.ings.eventMode)
			{
				SceneManager.LoadScene(LevelManager.levelSequence[0], LoadSceneMode.Single);
			}
		}
    }

    void OnApplicationQuit()
    {
        if (!Application.isMobilePlatform)
        {
            ReInput.controllers.RemoveLastActiveControllerChangedDelegate(OnInputChanged);
        }
        // Quitting reuses the pausing path, so event mode also clears data on exit.
        OnApplicationPause(true);
    }
}
