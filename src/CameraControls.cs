using Rewired;
using UnityEngine;

/// <summary>
/// Lets the player look around the level with its orthographic camera: drag to pan, mouse wheel
/// or pinch to zoom, the controller's move actions to pan and its zoom action (or the tvOS remote's
/// double quick tap) to zoom. The view stays inside levelBounds; the part of the screen under the
/// targets strip may hang outside.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraControls : MonoBehaviour
{
	public static CameraControls instance;
	/// <summary>
	/// The camera's world position, updated every frame.
	/// </summary>
	public static Vector3 cameraPosition;
	/// <summary>
	/// Squared radius around cameraPosition that counts as visible: the view's half diagonal plus
	/// visibleMargin. It follows the zoom.
	/// </summary>
	public static float visibleCircleSqrd;

	public Rect levelBounds = new Rect(-20f, -12f, 40f, 24f);	// world area the view may show
	public float minOrthographicSize = 2f;

	private const float maxOrthographicSize = 12f;		// also capped by what fits in levelBounds
	private const float controllerMoveSpeed = 1.5f;		// orthographic sizes per second at full stick
	private const float controllerZoomSpeed = 1f;		// zoom factor per second at full axis
	private const float targetsPanelThickness = 200f;	// canvas units the targets strip covers at its screen edge
	private const float visibleMargin = 2f;				// world units

	private Camera cam;
	private Player input;
	private bool controllable = true;
	private bool waitForInteraction;
	private bool pressStartedOverUI;
	private float scrollSensitivity;
	private bool invertMoveDirection;
	// Screen fractions covered by the targets strip, set by UpdateCameraBounds.
	private float panelLeft, panelRight, panelBottom;

	void Awake () {
		instance = this;
		cam = GetComponent<Camera>();
		// The settings panel only pushes changes, so the stored values are read here.
		scrollSensitivity = PlayerPrefs2.GetFloat("ScrollSensitivity", 0.2f);
		invertMoveDirection = PlayerPrefs2.GetInt("InvertMoveDirection", 0) == 1;
	}

	void Start () {
		input = ReInput.players.GetPlayer(0);
		// Back to the view of the last visit; LevelManager saves it when the level is left.
		string level = LevelManager.CurrentLevel();
		if (!LevelManager.CurrentLevelIsMenu() && SaveGame.HasLevelSessionData(level)) {
			if (SaveGame.GetLastCameraOrthographicSize(level) != 0f) {
				Vector3 saved = SaveGame.GetLastCameraPosition(level);
				transform.position = new Vector3(saved.x, saved.y, transform.position.z);
				cam.orthographicSize = SaveGame.GetLastCameraOrthographicSize(level);
			} else {
				// A first visit stores the start view, so that leaving the level saves the view.
				SaveGame.SetCameraData(level, transform.position, cam.orthographicSize);
			}
		}
		UpdateCameraBounds();
		CanvasHelper.OnResolutionOrOrientationChanged.AddListener(UpdateCameraBounds);
		ClampView();
		UpdateVisibility();
	}

	void OnDestroy () {
		CanvasHelper.OnResolutionOrOrientationChanged.RemoveListener(UpdateCameraBounds);
	}

	void Update () {
		UpdateInput();
		ClampView();
		UpdateVisibility();
	}

	public void SetControllable (bool controllable) {
		this.controllable = controllable;
	}

	/// <summary>
	/// The current press belongs to something else (a dial, a slider): the view holds still until
	/// it ends.
	/// </summary>
	public void WaitForInteraction () {
		waitForInteraction = true;
	}

	public void SetScrollSensitivity (float sensitivity) {
		scrollSensitivity = sensitivity;
	}

	public void SetInvertMoveDirection (bool invert) {
		invertMoveDirection = invert;
	}

	/// <summary>
	/// Works out how much of the screen the targets strip covers, at the side it sits on. The view
	/// may go that much further past the level's edge on that side.
	/// </summary>
	public void UpdateCameraBounds () {
		panelLeft = panelRight = panelBottom = 0f;
		bool noInterface = (LevelResources.instance != null && LevelResources.instance.noInterface) || (Sett.ings != null && Sett.ings.hideInterface);
		if (noInterface) {
			return;
		}
		TargetsPanel.PanelPosition position = TargetsPanel.instance != null ? TargetsPanel.instance.currentTargetsPanelPosition : TargetsPanel.GetWantedPanelPosition();
		Vector2 canvasSize = CanvasHelper.CanvasSize();
		if (canvasSize.x <= 0f || canvasSize.y <= 0f) {
			return;
		}
		if (position == TargetsPanel.PanelPosition.Bottom) {
			panelBottom = Mathf.Clamp01(targetsPanelThickness / canvasSize.y);
		}
		else if (position == TargetsPanel.PanelPosition.Left) {
			panelLeft = Mathf.Clamp01(targetsPanelThickness / canvasSize.x);
		}
		else {
			panelRight = Mathf.Clamp01(targetsPanelThickness / canvasSize.x);
		}
	}

	private void UpdateInput () {
		Inp inp = Inp.ut;
		if (inp.firstDown) {
			pressStartedOverUI = inp.isOverUI;
		}
		if (waitForInteraction) {
			if (!inp.any && !input.GetButton("Tap")) {
				waitForInteraction = false;
			}
			return;
		}
		if (!controllable) {
			return;
		}

		// Controller: the move actions pan (inverted on request), the zoom action zooms.
		Vector2 move = new Vector2(input.GetAxis("Move Horizontal"), input.GetAxis("Move Vertical"));
		if (move != Vector2.zero) {
			if (invertMoveDirection) {
				move = -move;
			}
			move *= cam.orthographicSize * controllerMoveSpeed * Time.deltaTime;
			transform.position += new Vector3(move.x, move.y, 0f);
		}
		if (ApplicationManager.currentInputType == InputType.Controller) {
			Vector2 centre = new Vector2(cam.pixelWidth * 0.5f, cam.pixelHeight * 0.5f);
			float zoom = input.GetAxis("Zoom");
			if (zoom != 0f) {
				ZoomAround(centre, Mathf.Pow(1f + controllerZoomSpeed, -zoom * Time.deltaTime));
			}
			// The tvOS remote: a double quick tap zooms in by half, and from the closest view back
			// out to the widest.
			if (Application.platform == RuntimePlatform.tvOS && InGameControllerInterface.TvOSDoubleQuickTap()) {
				ZoomAround(centre, cam.orthographicSize > minOrthographicSize ? 0.5f : maxOrthographicSize / minOrthographicSize);
			}
		}

		// Two fingers pinch: zoom by their distance, pan by their midpoint.
		if (inp.touchCount >= 2) {
			if (!pressStartedOverUI) {
				Pinch(inp);
			}
			return;
		}

		// One pointer drags the level along with it.
		if (inp.any && !inp.firstDown && !pressStartedOverUI) {
			Vector2 delta = inp.firstDeltaPosition * (2f * cam.orthographicSize / cam.pixelHeight);
			transform.position -= new Vector3(delta.x, delta.y, 0f);
		}

		// One wheel step zooms by the sensitivity (0.2 gives 1/1.2 in, 1.2 out), around the cursor.
		float scroll = Input.mouseScrollDelta.y;
		if (scroll != 0f && !inp.isOverUI) {
			ZoomAround(Input.mousePosition, Mathf.Pow(1f + scrollSensitivity, -scroll));
		}
	}

	private void Pinch (Inp inp) {
		Touch touch0 = inp.GetTouch(0);
		Touch touch1 = inp.GetTouch(1);
		Vector2 previous0 = touch0.position - inp.DeltaPosition(touch0.fingerId);
		Vector2 previous1 = touch1.position - inp.DeltaPosition(touch1.fingerId);
		float previousDistance = (previous0 - previous1).magnitude;
		float distance = (touch0.position - touch1.position).magnitude;
		Vector3 worldBefore = cam.ScreenToWorldPoint((previous0 + previous1) * 0.5f);
		if (previousDistance > 0f && distance > 0f) {
			cam.orthographicSize = ClampSize(cam.orthographicSize * previousDistance / distance);
		}
		// The world point under the fingers' previous midpoint moves to the new midpoint.
		Vector3 offset = worldBefore - cam.ScreenToWorldPoint((touch0.position + touch1.position) * 0.5f);
		transform.position += new Vector3(offset.x, offset.y, 0f);
	}

	/// <summary>
	/// Scales the orthographic size by factor, keeping the world point under screenPoint in place.
	/// </summary>
	private void ZoomAround (Vector2 screenPoint, float factor) {
		Vector3 worldBefore = cam.ScreenToWorldPoint(screenPoint);
		cam.orthographicSize = ClampSize(cam.orthographicSize * factor);
		Vector3 offset = worldBefore - cam.ScreenToWorldPoint(screenPoint);
		transform.position += new Vector3(offset.x, offset.y, 0f);
	}

	private bool BoundsLifted () {
		return Sett.ings != null && Sett.ings.allowAnyZoomAndPosition;
	}

	/// <summary>
	/// Within the size limits, and no larger than the part of the view beside the strip can show of
	/// the level.
	/// </summary>
	private float ClampSize (float size) {
		if (BoundsLifted()) {
			return Mathf.Max(size, 0.01f);
		}
		float max = maxOrthographicSize;
		float visibleHeight = 2f * (1f - panelBottom);
		float visibleWidth = 2f * cam.aspect * (1f - panelLeft - panelRight);
		if (visibleHeight > 0f) {
			max = Mathf.Min(max, levelBounds.height / visibleHeight);
		}
		if (visibleWidth > 0f) {
			max = Mathf.Min(max, levelBounds.width / visibleWidth);
		}
		return Mathf.Clamp(size, minOrthographicSize, Mathf.Max(minOrthographicSize, max));
	}

	/// <summary>
	/// Keeps the view inside levelBounds, except for the screen part the strip covers. A view wider
	/// than the level is centred on it.
	/// </summary>
	private void ClampView () {
		cam.orthographicSize = ClampSize(cam.orthographicSize);
		if (BoundsLifted()) {
			return;
		}
		float halfHeight = cam.orthographicSize;
		float halfWidth = halfHeight * cam.aspect;
		Vector3 position = transform.position;
		position.x = ClampAxis(position.x, levelBounds.xMin + halfWidth - 2f * halfWidth * panelLeft, levelBounds.xMax - halfWidth + 2f * halfWidth * panelRight);
		position.y = ClampAxis(position.y, levelBounds.yMin + halfHeight - 2f * halfHeight * panelBottom, levelBounds.yMax - halfHeight);
		transform.position = position;
	}

	private static float ClampAxis (float value, float min, float max) {
		return min > max ? (min + max) * 0.5f : Mathf.Clamp(value, min, max);
	}

	private void UpdateVisibility () {
		cameraPosition = transform.position;
		float halfHeight = cam.orthographicSize;
		float radius = Mathf.Sqrt(halfHeight * halfHeight + halfHeight * cam.aspect * halfHeight * cam.aspect) + visibleMargin;
		visibleCircleSqrd = radius * radius;
	}
}
