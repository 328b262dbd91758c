/*
 * Drives the settings screen used both from the level selection menu and inside a level. Awake
 * hides controls that the platform or scene can't use and subscribes to resolution and input-type
 * events. Each OnEnable reloads sliders and toggle labels from PlayerPrefs2, the screen and
 * ApplicationManager. Handlers write a new value to PlayerPrefs2 or the engine, push it to live
 * objects such as CameraControls when they exist, and relabel the button. The panel has three
 * layers (main content, language list, reset confirmation), and Escape, input-type changes and
 * controller selection act on whichever layer is open.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using Rewired;
using I2.Loc;
using MiniatureTools;

public class SettingsPanel : MonoBehaviour {

	/// <summary>
	/// Main list of settings; it is hidden while the language panel is open and shown again when
	/// that panel closes.
	/// </summary>
	public GameObject settingsContentPanel;
	public Button backButton;
	public GameObject sliderPanel;
	public Slider volumeSlider;
	public GameObject scrollSensitivitySliderObject;
	public Slider scrollSensitivitySlider;
	public Slider brightnessSlider;
	public GameObject resolutionSliderObject;
	public Slider resolutionSlider;
	public Localize resolutionSliderLabel;
	public Localize changeLanguageButtonLabel;
	/// <summary>
	/// Language list that replaces settingsContentPanel while open; Update and OnInputTypeChange
	/// check its activeSelf to know which layer is showing.
	/// </summary>
	public GameObject languagePanel;
	public GameObject languagePanelFirstSelected;
	public GameObject selectedAfterLanguagePanel;
	public GameObject updateLanguageButton;
	public Localize updateLanguageButtonLabel;
	public GameObject interfacePositionButton;
	public Localize interfacePositionButtonLabel;
	public GameObject interfaceScaleButton;
	public GameObject fullscreenButton;
	public GameObject screenRotationButton;
	public Localize screenRotationLabel;
	public GameObject controllerInputButton;
	public Localize controllerInputLabel;
	public GameObject invertedControlsButton;
	public Localize invertedControlsLabel;
	public GameObject onScreenControlsButton;
	public Localize onScreenControlsLabel;
	public GameObject resetButton;
	public Localize resetButtonLabel;
	/// <summary>
	/// Confirmation overlay for ResetGame; toggled by ToggleResetInterface and closed before the
	/// panel itself on Escape.
	/// </summary>
	public GameObject resetAreYouSure;
	public Localize resetAreYouSureLabel;
	public GameObject resetButtonNo;
	public GameObject vibrationsButton;
	public Localize vibrationsLabel;
	public GameObject creditsButton;

	/// <summary>
	/// The [version] and [language] placeholders are replaced in ReportTranslationProblem before
	/// the link is opened.
	/// </summary>
	private string translationFeedbackURL = "mailto:feedback@support.example?Subject=Feedback%20on%20Hidden%20Folks&Body=%0A%0A--%0AVersion%3A%20[version]%0ALanguage%3A%20[language]";

	/// <summary>
	/// True from the start of a language download until OnLanguageUpdate runs, either from the
	/// localize event or from the 15-second timeout; it blocks a second download.
	/// </summary>
	private bool isUpdating;

	#region mono behaviour methods
	void Awake () {
		// The update-language button is only available in a translation build, and only when
		// Sett.ings is present.
		if(Sett.ings && Sett.ings.translationBuild) {
			updateLanguageButton.SetActive(true);
		}else{
			updateLanguageButton.SetActive(false);
		}

		// Outside the menu scene the reset button resets only the current level, matching the
		// in-level branch of ResetGame, and credits are not offered.
		if(!LevelManager.CurrentLevelIsMenu()) {
			resetButtonLabel.SetTerm("Interface/ResetLevelProgress");
			resetAreYouSureLabel.SetTerm("Interface/ResetLevelAreYouSure");
			creditsButton.SetActive(false);
		}

		if(!MobileVibrate.DeviceHasHapticVibration()) {
			vibrationsButton.SetActive(false);
		}

		if(!Application.isMobilePlatform) {
			screenRotationButton.SetActive(false);
		}

		if(!ApplicationManager.isDesktop) {
			controllerInputButton.SetActive(false);
		}

		if(Application.isMobilePlatform) {
			interfaceScaleButton.SetActive(false);
		}

		if(!ApplicationManager.isDesktop) {
			fullscreenButton.SetActive(false);
		}
		
		if(!ApplicationManager.isDesktop) {
			resolutionSliderObject.SetActive(false);
		}

		// Runs once to set the initial layout and label, then on every later resolution or
		// orientation change; OnDestroy removes both listeners.
		OnResolutionChange();
		CanvasHelper.OnResolutionOrOrientationChanged.AddListener(OnResolutionChange);

		OnInputTypeChange();
		ApplicationManager.onInputTypeChange.AddListener(OnInputTypeChange);
	}

	void OnEnable () {
		// The timeout stops while the panel is closed, so a pending update starts it again.
		if(isUpdating) {
			StartCoroutine(ResetUpdateLanguageLabel());
		}
		// Controls are reloaded on every open so they reflect changes made elsewhere. The sliders
		// run from 0 to 1, so stored values are mapped back with InverseLerp: the default scroll
		// sensitivity 0.2 gives (0.2 - 0.01) / 0.39 ≈ 0.49, and the default brightness 1 gives 1.
		volumeSlider.value = SoundManager.GetVolume();
		scrollSensitivitySlider.value = Mathf.InverseLerp(0.01f, 0.4f, PlayerPrefs2.GetFloat("ScrollSensitivity", 0.2f));
		brightnessSlider.value = Mathf.InverseLerp(0.25f, 1f, PlayerPrefs2.GetFloat("Brightness", 1f));
		ToggleOnScreenControlsLabel(PlayerPrefs2.GetInt("ShowOnScreenControls", 1) == 1);
		SetInvertedControlsLabel(PlayerPrefs2.GetInt("InvertMoveDirection", 0) == 1);
		ToggleVibrationsLabel(PlayerPrefs2.GetInt("VibrationsEnabled", 1) == 1);
		ToggleControllerInputLabel(ApplicationManager.allowControllerInput);
		ToggleScreenRotationLabel(Screen.autorotateToPortrait);

		if(ApplicationManager.isDesktop) {
			// The label suffix shows the resolution the screen currently has, not the slider's
			// pick; SetWantedResolution changes it later.
			resolutionSliderLabel.TermSuffix = " " + Screen.currentResolution.width + "x" + Screen.currentResolution.height;

			Resolution[] resolutions = Screen.resolutions;
			Resolution currentResolution = Screen.currentResolution;

			// Finds the current resolution in Screen.resolutions by width and height only. If
			// nothing matches, the index ends at resolutions.Length, and the slider clamps it to
			// its maxValue.
			int resolutionIndex = 0;
			for(; resolutionIndex < resolutions.Length; resolutionIndex++) {
				if(currentResolution.width == resolutions[resolutionIndex].width && currentResolution.height == resolutions[resolutionIndex].height) {
					break;
				}
			}

			// maxValue is set before value so the index isn't clamped against an older, smaller
			// maximum.
			resolutionSlider.maxValue = resolutions.Length - 1;
			resolutionSlider.value = resolutionIndex;
		}

		// On desktop the controller option is hidden while no joystick is connected.
		// OnInputTypeChange can show it again when input switches to a controller.
		if(ApplicationManager.isDesktop && ReInput.controllers.GetControllerCount(ControllerType.Joystick) == 0) {
			controllerInputButton.SetActive(false);
		}

		// Every open starts on the main layer, with the language list and the reset confirmation
		// closed.
		settingsContentPanel.SetActive(true);
		languagePanel.SetActive(false);
		resetAreYouSure.SetActive(false);

		StartCoroutine(WaitAndDetermineNavigationFlow());
	}

	void Update () {
		// Escape closes the innermost open layer first: the language list, then the reset
		// confirmation, and only then the whole panel. On Android the back button arrives as
		// Escape.
		if(ApplicationManager.isDesktop || Application.platform == RuntimePlatform.Android) {
			if(Input.GetKeyDown(KeyCode.Escape)) {
				if(languagePanel.activeSelf) {
					CloseLanguagePanel();
				}else if(resetAreYouSure.activeSelf) {
					ToggleResetInterface();
				}else{
					CloseSettings();
				}
			}
		}
	}

	/// <summary>
	/// Swaps the slider panel between a horizontal layout in landscape and a vertical one in
	/// portrait. A swap happens only when the other group is present, so repeated calls in the same
	/// orientation change nothing.
	/// </summary>
	void OnResolutionChange () {
		VerticalLayoutGroup verticalLayoutGroup = sliderPanel.GetComponent<VerticalLayoutGroup>();
		HorizontalLayoutGroup horizontalLayoutGroup = sliderPanel.GetComponent<HorizontalLayoutGroup>();

		if(ApplicationManager.isLandscape) {
			if(verticalLayoutGroup != null) {
				// DestroyImmediate is used because a plain Destroy waits until the end of the
				// frame, so the old group would still be on the object when the new one is added.
				DestroyImmediate(verticalLayoutGroup);
				InterfaceTools.AddLayoutGroup<HorizontalLayoutGroup>(sliderPanel, 40f, TextAnchor.MiddleCenter, true, true, false, false);
			}
		}else{
			if(horizontalLayoutGroup != null) {
				DestroyImmediate(horizontalLayoutGroup);
				InterfaceTools.AddLayoutGroup<VerticalLayoutGroup>(sliderPanel, 40f, TextAnchor.MiddleCenter, true, true, false, false);
			}
		}

		UpdateInterfacePositionLabel();
	}

	/// <summary>
	/// Shows the options that fit the new input type: invert and on-screen controls for
	/// controllers, scroll sensitivity for mouse and keyboard, none of these for other input.
	/// </summary>
	void OnInputTypeChange () {
		if(ApplicationManager.currentInputType == InputType.Controller) {
			if(ApplicationManager.isDesktop) {
				controllerInputButton.SetActive(true);
			}
			invertedControlsButton.SetActive(true);
			onScreenControlsButton.SetActive(true);
			scrollSensitivitySliderObject.SetActive(false);
		}else if(ApplicationManager.currentInputType == InputType.MouseAndKeyboard) {
			invertedControlsButton.SetActive(false);
			onScreenControlsButton.SetActive(false);
			scrollSensitivitySliderObject.SetActive(true);
		}else{
			invertedControlsButton.SetActive(false);
			onScreenControlsButton.SetActive(false);
			scrollSensitivitySliderObject.SetActive(false);
		}

		// Selection is refreshed only while the panel is active, and only for the layer that is
		// currently open.
		if(gameObject.activeSelf) {
			if(languagePanel.activeSelf) {
				SetSelectedLanguagePanel();
			}else if(resetAreYouSure.activeSelf) {
				SetSelectedResetInterface();
			}else{
				SetSelectedSettings();
			}
		}
	}

	/// <summary>
	/// With a controller the back button gets focus; otherwise focus is cleared so no button looks
	/// highlighted under mouse or touch.
	/// </summary>
	public void SetSelectedSettings () {
		if(ApplicationManager.currentInputType == InputType.Controller) {
			StartCoroutine(WaitAndSetSelected(backButton.gameObject));
		}else{
			EventSystem.current.SetSelectedGameObject(null);
		}
	}
	
	/// <summary>
	/// Waits one frame before selecting, so objects activated in the same frame are ready to take
	/// focus.
	/// </summary>
	IEnumerator WaitAndSetSelected (GameObject go) {
		yield return null;
		EventSystem.current.SetSelectedGameObject(go);
	}

	/// <summary>
	/// Waits a frame so the buttons shown or hidden in OnEnable are in place before navigation is
	/// worked out. With a controller, if pressing up from the back button would land on something
	/// that isn't a Button, up is set explicitly to the nearest selectable up and to the right.
	/// </summary>
	IEnumerator WaitAndDetermineNavigationFlow () {
		yield return null;

		if(ApplicationManager.currentInputType == InputType.Controller) {
			Selectable selectableUp = backButton.FindSelectableOnUp();
			if(selectableUp == null) {
				Debug.Log("selectable up is null");
			}
			if(selectableUp != null && selectableUp.GetComponent<Button>() == null) {
				Navigation navigation = backButton.navigation;
				Vector3 direction = new Vector3(1, 1, 0);   
				navigation.mode = Navigation.Mode.Explicit; 
				navigation.selectOnUp = backButton.FindSelectable(direction);    
				backButton.navigation = navigation;
			}
		}else{
			// For other input types the back button goes back to automatic navigation, undoing an
			// explicit link set on an earlier open.
			Navigation navigation = backButton.navigation;
			navigation.mode = Navigation.Mode.Automatic; 
			backButton.navigation = navigation;
		}
	}
	#endregion

	#region core functions
	public void SetVolume (float volume) {
		SoundManager.SetVolume(volume);	
	}

	public void OpenLanguagePanel () {
		StartCoroutine(DelayEnableLanguagePanel());
		PlayButtonSound();
	}

	/// <summary>
	/// The loading term stays on the button for one frame before the language list is built and
	/// shown.
	/// </summary>
	IEnumerator DelayEnableLanguagePanel () {
		changeLanguageButtonLabel.SetTerm("Interface/LoadingLanguages");
		yield return null;
		changeLanguageButtonLabel.SetTerm("Interface/ChangeLanguage");
		languagePanel.SetActive(true);
		settingsContentPanel.SetActive(false);
		SetSelectedLanguagePanel();
	}

	public void SetSelectedLanguagePanel () {
		if(ApplicationManager.currentInputType == InputType.Controller) {
			EventSystem.current.SetSelectedGameObject(languagePanelFirstSelected);
		}else{
			EventSystem.current.SetSelectedGameObject(null);
		}
	}

	/// <summary>
	/// The language code is looked up from the language name before both are set together.
	/// </summary>
	public void SetLanguage (string lang) {
		LocalizationManager.SetLanguageAndCode(lang, LocalizationManager.GetLanguageCode(lang), true, true);
		CloseLanguagePanel();
		PlayButtonSound();
	}

	public void CloseLanguagePanel () {
		languagePanel.SetActive(false);
		settingsContentPanel.SetActive(true);
		if(ApplicationManager.currentInputType == InputType.Controller) {
			EventSystem.current.SetSelectedGameObject(selectedAfterLanguagePanel);
		}
	}

	public void UpdateLanguage () {
		if(isUpdating) {
			return;
		}
		// The listener is added before the import starts so a localize event raised by the import
		// reaches OnLanguageUpdate.
		updateLanguageButtonLabel.SetTerm("Interface/Downloading");
		LocalizationManager.OnLocalizeEvent += OnLanguageUpdate;
		LocalizationManager.Sources[0].Import_Google(true, false);
		// StopAllCoroutines also ends any earlier timeout, so only the new one can run.
		StopAllCoroutines();
		StartCoroutine(ResetUpdateLanguageLabel());
		PlayButtonSound();
	}

	/// <summary>
	/// Sets isUpdating and waits 15 seconds of scaled time. If no localize event has cleared the
	/// flag by then, the label is reset and the listener removed anyway.
	/// </summary>
	IEnumerator ResetUpdateLanguageLabel () {
		isUpdating = true;
		yield return new WaitForSeconds(15f);
		if(isUpdating) {
			OnLanguageUpdate();
		}
	}

	/// <summary>
	/// Runs at most once per download: clearing the flag stops the timeout from acting, and
	/// removing the handler stops further localize events from calling it.
	/// </summary>
	void OnLanguageUpdate () {
		isUpdating = false;
		updateLanguageButtonLabel.SetTerm("Interface/UpdateLanguage");
		LocalizationManager.OnLocalizeEvent -= OnLanguageUpdate;
	}

	public void SetScrollSensitivity (float scrollSensitivity) {
		// Maps the 0 to 1 slider onto 0.01 to 0.4; for example, 0.5 gives 0.205. It is stored, and
		// also applied to the camera if one exists in this scene.
		scrollSensitivity = Mathf.Lerp(0.01f, 0.4f, scrollSensitivity);
		PlayerPrefs2.SetFloat("ScrollSensitivity", scrollSensitivity);
		if(CameraControls.instance) {
			CameraControls.instance.SetScrollSensitivity(scrollSensitivity);
		}
	}

	public void ToggleInvertControls () {
		// Flips the stored flag, with 0 (not inverted) as the default, and applies it to the
		// camera when one exists.
		bool invert = PlayerPrefs2.GetInt("InvertMoveDirection", 0) == 1 ? false : true;
		PlayerPrefs2.SetInt("InvertMoveDirection", invert ? 1 : 0);
		if(CameraControls.instance) {
			CameraControls.instance.SetInvertMoveDirection(invert);
		}
		SetInvertedControlsLabel(invert);
		PlayButtonSound();
	}

	void SetInvertedControlsLabel (bool inverted) {
		if(inverted) {
			invertedControlsLabel.SetTerm("Interface/EnableInvertControls");
		}else{
			invertedControlsLabel.SetTerm("Interface/DisableInvertControls");
		}
	}

	public void ToggleOnScreenControls () {
		// Flips the stored flag, with 1 (shown) as the default. The on-screen controls update at
		// once only while the in-game controller interface is active.
		bool show = PlayerPrefs2.GetInt("ShowOnScreenControls", 1) == 1 ? false : true;
		PlayerPrefs2.SetInt("ShowOnScreenControls", show ? 1 : 0);
		if(InGameControllerInterface.isActive) {
			InGameControllerInterface.ShowOnScreenControls(show);
		}
		ToggleOnScreenControlsLabel(show);
		PlayButtonSound();
	}

	void ToggleOnScreenControlsLabel (bool show) {
		if(show) {
			onScreenControlsLabel.SetTerm("Interface/ControlHintsVisible");
		}else{
			onScreenControlsLabel.SetTerm("Interface/ControlHintsInvisible");
		}
	}

	public void TogglePostProcessingEffect () {
		// Steps to the next post-processing effect and wraps to 0 after the last. The count comes
		// from the enum's names, so this relies on its values running 0 to n-1.
		int newEffect = (int)CameraPostProcessing.GetActiveEffect();
		newEffect++;
		if(newEffect >= System.Enum.GetNames(typeof(CameraPostProcessing.PostProcessingEffect)).Length) {
			newEffect = 0;
		}
		CameraPostProcessing.SetEffect((CameraPostProcessing.PostProcessingEffect)newEffect);
		PlayButtonSound();
	}
	
	public void SetBrightness (float brightness) {
		// Maps the 0 to 1 slider onto 0.25 to 1, so brightness never drops below a quarter; for
		// example, 0.5 gives 0.625.
		brightness = Mathf.Lerp(0.25f, 1f, brightness);
		CameraPostProcessing.SetBrightness(brightness);
	}

	public void ReportTranslationProblem () {
		string feedbackURL = translationFeedbackURL.Replace("[version]", Application.version);
		feedbackURL = feedbackURL.Replace("[language]", LocalizationManager.CurrentLanguage);
		Application.OpenURL(feedbackURL);
	}

	/// <summary>
	/// Opens or closes the reset confirmation. On close, controller focus returns to the reset
	/// button.
	/// </summary>
	public void ToggleResetInterface () {
		if(!resetAreYouSure.activeSelf) {
			resetAreYouSure.SetActive(true);
			SetSelectedResetInterface();
		}else{
			resetAreYouSure.SetActive(false);
			if(ApplicationManager.currentInputType == InputType.Controller) {
				EventSystem.current.SetSelectedGameObject(resetButton);
			}
		}
		PlayButtonSound();
	}

	void SetSelectedResetInterface () {
		if(ApplicationManager.currentInputType == InputType.Controller) {
			// With a controller, focus goes to the No button, so the confirmation does not start
			// on the reset choice.
			EventSystem.current.SetSelectedGameObject(resetButtonNo);
		}
	}

	/// <summary>
	/// Inside a level, only this level's progress is reset and the level reloaded; from the menu,
	/// all saved data is cleared and the first level loads.
	/// </summary>
	public void ResetGame () {
		if(InGameInterface.instance) {
			SaveGame.ResetLevel(LevelManager.CurrentLevel(), Findable.Set.One);
			LevelManager.LoadLevel(LevelManager.CurrentLevel(), 0f);
		}else{
			SaveGame.ClearAllData(false);
			LevelManager.LoadFirstLevel();
		}
		PlayButtonSound();
	}

	public void LoadCredits () {
		LevelManager.LoadCredits();
		PlayButtonSound();
	}

	public void ToggleVibrations () {
		// Vibrations default to on (1). The new state goes to MobileVibrate at once and is stored
		// for the next OnEnable.
		bool vibrationsEnabled = PlayerPrefs2.GetInt("VibrationsEnabled", 1) == 1;
		vibrationsEnabled = !vibrationsEnabled;
		MobileVibrate.enabled = vibrationsEnabled;
		PlayerPrefs2.SetInt("VibrationsEnabled", vibrationsEnabled ? 1 : 0);
		ToggleVibrationsLabel(vibrationsEnabled);
		PlayButtonSound();
	}

	void ToggleVibrationsLabel (bool vibrationsEnabled) {
		if(vibrationsEnabled) {
			vibrationsLabel.SetTerm("Interface/VibrationsEnabled");
		}else{
			vibrationsLabel.SetTerm("Interface/VibrationsDisabled");
		}
	}

	public void ToggleInterfacePosition () {
		// On desktop and tablets, the stored position cycles Bottom → Right → Left → Bottom. The
		// three ifs each test the old value, so only one of them applies.
		TargetsPanel.PanelPosition panelPosition = (TargetsPanel.PanelPosition)PlayerPrefs2.GetInt("TargetsPanelPosition", 0);
		TargetsPanel.PanelPosition newPanelPosition = panelPosition;

		// Phones allow only Left or Right in landscape (Bottom counts as Right, so it moves to
		// Left) and only Bottom in portrait.
		if(Application.isMobilePlatform && !ApplicationManager.isTablet) {
			if(ApplicationManager.isLandscape) {
				if(panelPosition == TargetsPanel.PanelPosition.Bottom || panelPosition == TargetsPanel.PanelPosition.Right) {
					newPanelPosition = TargetsPanel.PanelPosition.Left;
				}else{
					newPanelPosition = TargetsPanel.PanelPosition.Right;
				}
			}else{
				newPanelPosition = TargetsPanel.PanelPosition.Bottom;
			}
		}else{
			if(panelPosition == TargetsPanel.PanelPosition.Bottom) {
				newPanelPosition = TargetsPanel.PanelPosition.Right;
			}
			if(panelPosition == TargetsPanel.PanelPosition.Right) {
				newPanelPosition = TargetsPanel.PanelPosition.Left;
			}
			if(panelPosition == TargetsPanel.PanelPosition.Left) {
				newPanelPosition = TargetsPanel.PanelPosition.Bottom;
			}
		}

		// If the position can't change, such as a phone in portrait that is already at Bottom, an
		// error sound plays and nothing is saved.
		if(newPanelPosition == panelPosition) {
			PlayErrorSound();
			return;
		}
		PlayerPrefs2.SetInt("TargetsPanelPosition", (int)newPanelPosition);

		// Live objects that depend on the panel position are refreshed; either may be missing
		// outside a level.
		if(TargetsPanel.instance != null) {
			TargetsPanel.instance.DetermineTargetPanelPosition();
		}
		if(CameraControls.instance != null) {
			CameraControls.instance.UpdateCameraBounds();
		}

		UpdateInterfacePositionLabel();

		PlayButtonSound();
	}

	public void UpdateInterfacePositionLabel () {
// When we're in game we use the current interface
		TargetsPanel.PanelPosition panelPosition = (TargetsPanel.PanelPosition)(TargetsPanel.instance != null ? (int)TargetsPanel.instance.currentTargetsPanelPosition : PlayerPrefs2.GetInt("TargetsPanelPosition", 0));

// On phones the bottom position is not used in landscape and always used in portrait
		if(Application.isMobilePlatform && !ApplicationManager.isTablet) {
			if(ApplicationManager.isLandscape) {
				if(panelPosition == TargetsPanel.PanelPosition.Bottom) {
					panelPosition = TargetsPanel.PanelPosition.Right;
				}
				// The position button is hidden in phone portrait, since Bottom is the only choice
				// there.
				interfacePositionButton.SetActive(true);
			}else{
				panelPosition = TargetsPanel.PanelPosition.Bottom;
				interfacePositionButton.SetActive(false);
			}
		}
	
		if(panelPosition == TargetsPanel.PanelPosition.Bottom) {
			interfacePositionButtonLabel.SetTerm("Interface/InterfaceBottom");
		}
		if(panelPosition == TargetsPanel.PanelPosition.Right) {
			interfacePositionButtonLabel.SetTerm("Interface/InterfaceRight");
		}
		if(panelPosition == TargetsPanel.PanelPosition.Left) {
			interfacePositionButtonLabel.SetTerm("Interface/InterfaceLeft");
		}
	}

	public void ToggleInterfaceScale () {
		CanvasHelper.ToggleBetweenReferenceResolutions();
	}

	/// <summary>
	/// Flips ApplicationManager's flag, then relabels from the flag's value after the call.
	/// </summary>
	public void ToggleControllerInput () {
		ApplicationManager.SetAllowControllerInput(!ApplicationManager.allowControllerInput);
		ToggleControllerInputLabel(ApplicationManager.allowControllerInput);
	}
	
    void ToggleControllerInputLabel (bool allowed) {
        if(allowed) {
            controllerInputLabel.SetTerm("Interface/ControllerInputEnabled");
        }else{
            controllerInputLabel.SetTerm("Interface/ControllerInputIgnored");
        }
    }

	/// <summary>
	/// Screen.autorotateToPortrait stands for the whole rotation setting; all four autorotate flags
	/// are kept equal so OnEnable can read just that one.
	/// </summary>
	public void ToggleScreenRotation () {
		bool autoRotate = !Screen.autorotateToPortrait;
		Screen.autorotateToPortrait = autoRotate;
		Screen.autorotateToPortraitUpsideDown = autoRotate;
		Screen.autorotateToLandscapeLeft = autoRotate;
		Screen.autorotateToLandscapeRight = autoRotate;

		if(autoRotate) {
			Screen.orientation = ScreenOrientation.AutoRotation;
		}else{
			Screen.orientation = Screen.orientation;
		}

		// Forces the canvases to lay out again now, rather than waiting for the next frame, after
		// the orientation setting changes.
		Canvas.ForceUpdateCanvases();

		ToggleScreenRotationLabel(autoRotate);
	}

	void ToggleScreenRotationLabel (bool autoRotate) {
		if(autoRotate) {
			screenRotationLabel.SetTerm("Interface/ScreenRotationAutomatic");
		}else{
			screenRotationLabel.SetTerm("Interface/ScreenRotationLocked");
		}
	}

	public void ToggleFullscreen () {
		Screen.fullScreen = !Screen.fullScreen;
	}

	// New resolution does not become active until ApplyResolution is called
	public void SetWantedResolution (float option) {
		// The slider value is rounded to an index into Screen.resolutions; for example, 3.4
		// selects entry 3. Setting the term again refreshes the label with the new suffix.
		Resolution resolution = Screen.resolutions[Mathf.RoundToInt(option)];
		resolutionSliderLabel.TermSuffix = " " + resolution.width + "x" + resolution.height;
		resolutionSliderLabel.SetTerm(resolutionSliderLabel.Term);
	}
	
	public void ApplyResolution () {
		// Applies the slider's chosen resolution and keeps the current fullscreen state.
		Resolution resolution = Screen.resolutions[Mathf.RoundToInt(resolutionSlider.value)];
		Screen.SetResolution(resolution.width, resolution.height, Screen.fullScreen);
	}

	#endregion

	/// <summary>
	/// The panel belongs to either the in-level interface or the level selection interface, and
	/// asks whichever one exists to close it. The two sound helpers below are routed the same way.
	/// </summary>
	public void CloseSettings () {
		if(InGameInterface.instance) {
			InGameInterface.instance.CloseSettings();
		}else{
			LevelSelectionInterface.instance.ToggleSettingsPanel();
		}
		PlayButtonSound();
	}

	void PlayErrorSound (){
		if(InGameInterface.instance) {
			InGameInterface.instance.PlaySoundError();
		}else{
			LevelSelectionInterface.instance.PlayLevelStillLockedSound();
		}
	}

	void PlayButtonSound () {
		if(InGameInterface.instance) {
			InGameInterface.instance.PlaySoundButton();
		}else{
			LevelSelectionInterface.instance.PlayButtonSound();
		}
	}

	/// <summary>
	/// Removes the static listeners added in Awake, and a pending language update's, so they no
	/// longer call this object once it is destroyed.
	/// </summary>
	private void OnDestroy () {
		CanvasHelper.OnResolutionOrOrientationChanged.RemoveListener(OnResolutionChange);
		ApplicationManager.onInputTypeChange.RemoveListener(OnInputTypeChange);
		LocalizationManager.OnLocalizeEvent -= OnLanguageUpdate;
	}
}
