/*
 * Builds the strip of target previews for the level, places it on the bottom, left or right edge,
 * and runs the intro that centres a starting cell and slides the panel in. Start fills the
 * scroller content from Findable.targets in listOrder, applies the saved or device-forced
 * position, and re-applies it on resolution or orientation changes. PositionTargetsPanel rewrites
 * anchors, slide endpoints, layout groups and fixed cell sizes, then makes TargetInfo and the
 * controller hints follow. TargetInfo reads currentTargetsPanelPosition and
 * allowTargetInfoToBeOpened, and it gets its starting rect from the intro coroutine. Debug
 * shortcuts cycle the position and toggle the interface.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MiniatureTools;
using UnityEngine;
using UnityEngine.UI;

public class TargetsPanel : MonoBehaviour
{
	// public static properties
	public static TargetsPanel instance;

    //  public properties inspector
    public GameObject targetPreviewPrefab;
    public RectTransform previewContainer;
    public RectTransform windowPanel;
    /// <summary>
    /// Fetched in Start from this object, so any method that uses it before Start runs would find
    /// it null.
    /// </summary>
    ScrollViewSnappable scroller;

    public AnimatableInterfacePanel animatablePanel;
    /// <summary>
    /// Starts as Bottom, the enum's first value, so a first request for Bottom returns early and
    /// keeps the scene's layout as authored.
    /// </summary>
    [NonSerialized] public PanelPosition currentTargetsPanelPosition;

    /// <summary>
    /// Set true only at the end of WaitAndShowInterface, which gates
    /// TargetInfo.IsClosedAndCanBeOpened.
    /// </summary>
    [NonSerialized] public bool allowTargetInfoToBeOpened;
    [NonSerialized] public bool hideForControllerInput;
	// functions

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        scroller = GetComponent<ScrollViewSnappable>();

		if (Findable.LevelHasTargets())
		{
			// init target panel
			List<Findable> targets = Findable.targets.OrderBy(f => f.listOrder).ToList();

			for (int i = 0; i < targets.Count; ++i)
			{
				AddPreviewToContainer(targets[i]);
			}

			// The previews were appended at the end, so the child that sat at index 1 before them
			// is moved behind them.
			scroller.content.GetChild(1).SetAsLastSibling();
			if (LevelManager.targetSet != Findable.Set.Custom)
			{
                // Not run for the Custom target set.
                SaveGame.VerifyFindables(LevelManager.CurrentLevel());
			}
		}

        DetermineTargetPanelPosition();
        // The same handler runs again on each resolution or orientation change; OnDestroy removes
        // it.
        CanvasHelper.OnResolutionOrOrientationChanged.AddListener(DetermineTargetPanelPosition);

        // The intro runs only when the panel has not already animated fully in.
        if(!animatablePanel.isAtOne)
        {
            StartCoroutine(WaitAndShowInterface(0.1f));
        }
    }

	void Update()
	{
		// Debug shortcuts are active only when the settings object exists and enables them;
		// Ctrl+Enter cycles Bottom, Left, Right, and Ctrl+H toggles the whole interface.
		if (Sett.ings && Sett.ings.enableDebugShortkeys)
		{
			if (Input.GetKeyDown(KeyCode.Return) && Input.GetKey(KeyCode.LeftControl))
			{
				if (currentTargetsPanelPosition == PanelPosition.Bottom)
				{
					PositionTargetsPanel(PanelPosition.Left);
				}
				else if (currentTargetsPanelPosition == PanelPosition.Left)
				{
					PositionTargetsPanel(PanelPosition.Right);
				}
				else if (currentTargetsPanelPosition == PanelPosition.Right)
				{
					PositionTargetsPanel(PanelPosition.Bottom);
				}
			}

			if (Input.GetKeyDown(KeyCode.H) && Input.GetKey(KeyCode.LeftControl))
			{
				if (Sett.ings.hideInterface)
				{
					Sett.ings.hideInterface = false;
					animatablePanel.AnimateIn();
				}
				else
				{
					Sett.ings.hideInterface = true;
					InGameInterface.instance.CloseAndHideAllInterface();
				}
			}
		}
	}

	void AddPreviewToContainer(Findable findable)
	{
		GameObject newPreview = Instantiate(targetPreviewPrefab) as GameObject;
		// Passing false keeps the prefab's local layout values instead of preserving its world
		// position under the container.
		newPreview.transform.SetParent(previewContainer, false);
		newPreview.name = findable.name;

		TargetPreview preview = newPreview.GetComponent<TargetPreview>();
		// SetFindable also stores the preview on the findable, and FindTarget and the intro rely
		// on that link.
		preview.SetFindable(findable);
	}

    public void FindTarget( Findable findable )
    {
        // A findable without a preview only logs a warning and leaves the scroller where it is.
        if(!findable.interfacePreview)
        {
            Debug.LogWarning("This findable wasn't added to the interface, for some reason...");
            return;
        }

        scroller.AnimateTo(findable.interfacePreview.rectTransform);
    }

	/// <summary>
	/// The stored preference defaults to Bottom and is written on the first call. Phones (mobile
	/// but not tablet) override it without saving: in landscape Bottom becomes Right, and in
	/// portrait Left or Right becomes Bottom. For example, a saved Left shows as Bottom on a
	/// portrait phone.
	/// </summary>
	public static PanelPosition GetWantedPanelPosition()
	{
		if (!PlayerPrefs2.HasKey("TargetsPanelPosition"))
		{
			PlayerPrefs2.SetInt("TargetsPanelPosition", (int)PanelPosition.Bottom);
		}
		var newPosition = (PanelPosition)PlayerPrefs2.GetInt("TargetsPanelPosition", (int)PanelPosition.Bottom);

		if (Application.isMobilePlatform && !ApplicationManager.isTablet)
		{
			if (ApplicationManager.isLandscape && newPosition == PanelPosition.Bottom)
			{
				newPosition = PanelPosition.Right;
			}

			if (!ApplicationManager.isLandscape && (newPosition == PanelPosition.Left || newPosition == PanelPosition.Right))
			{
				newPosition = PanelPosition.Bottom;
			}
		}

		return newPosition;
	}

    public void DetermineTargetPanelPosition()
	{
		PositionTargetsPanel(GetWantedPanelPosition());
    }

    public void PositionTargetsPanel( PanelPosition newPosition )
    {
        // Repeating the current position does nothing; this includes the initial Bottom value.
        if (newPosition == currentTargetsPanelPosition) return;
        currentTargetsPanelPosition = newPosition;

        // The centred cell is captured before the layout changes and set again after the canvas
        // update at the end, so the same cell stays centred.
        var littleTreasureChestRect = scroller.GetRectClosestToCenter();
        scroller.SetTo(littleTreasureChestRect);

        var rectTransform = GetComponent<RectTransform>();
        var contentSizeFitter = scroller.content.GetComponent<ContentSizeFitter>();
        var horizontalLayout = scroller.content.GetComponent<HorizontalLayoutGroup>();
        var verticalLayout = scroller.content.GetComponent<VerticalLayoutGroup>();
        var animatableInterfacePanel = GetComponent<AnimatableInterfacePanel>();

        var backgroundRT = transform.Find("Background") as RectTransform;

        // Bottom gives a full-width strip 200 units tall; the side branches give a full-height
        // strip 200 units wide on their edge.
        if (newPosition == PanelPosition.Bottom)
        {
            rectTransform.anchorMin = new Vector2(0f, 0f);
            rectTransform.anchorMax = new Vector2(1f, 0f);
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = new Vector2(0f, 200f);

			// The background extends 1000 units past the screen-side edges but stays flush with
			// the panel's inner edge.
			backgroundRT.offsetMin = new Vector2(-1000, -1000);
			backgroundRT.offsetMax = new Vector2(1000, 0);

            // The panel slides from -100 to 100 along the axis toward the screen centre; the right
            // branch flips the signs.
            animatableInterfacePanel.positionAtZero = new Vector2(0f, -100f);
            animatableInterfacePanel.positionAtOne = new Vector2(0f, 100f);
            animatableInterfacePanel.safeAreaCompensation = AnimatableInterfacePanel.Edge.Bottom;

            // Content is centred on a line across the scroll axis, and its length along that axis
            // comes from the content size fitter's preferred size.
            scroller.content.anchorMin = new Vector2(0.5f, 0);
            scroller.content.anchorMax = new Vector2(0.5f, 1);
            scroller.content.offsetMin = scroller.content.offsetMax = Vector2.zero;

            contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.PreferredSize;
            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.Unconstrained;

            if (verticalLayout != null)
            {
                DestroyImmediate(verticalLayout);
                scroller.content.gameObject.AddLayoutGroup<HorizontalLayoutGroup>(0f, TextAnchor.MiddleCenter, true, true);
            }

            scroller.scrollHorizontally = true;
        }
        else
        {
            if (newPosition == PanelPosition.Left)
            {
                rectTransform.anchorMin = new Vector2(0f, 0f);
                rectTransform.anchorMax = new Vector2(0f, 1f);
                rectTransform.offsetMin = Vector2.zero;
                rectTransform.offsetMax = new Vector2(200, 0f);

				backgroundRT.offsetMin = new Vector2(-1000, -1000);
				backgroundRT.offsetMax = new Vector2(0, 1000);

				animatableInterfacePanel.positionAtZero = new Vector2(-100f, 0f);
                animatableInterfacePanel.positionAtOne = new Vector2(100f, 0f);
                animatableInterfacePanel.safeAreaCompensation = AnimatableInterfacePanel.Edge.Left;
            } else 
            {
                rectTransform.anchorMin = new Vector2(1f, 0f);
                rectTransform.anchorMax = new Vector2(1f, 1f);
                rectTransform.offsetMin = new Vector2(-200f, 0f);
                rectTransform.offsetMax = Vector2.zero;

				backgroundRT.offsetMin = new Vector2(0, -1000);
				backgroundRT.offsetMax = new Vector2(1000, 1000);

				animatableInterfacePanel.positionAtZero = new Vector2(100f, 0f);
                animatableInterfacePanel.positionAtOne = new Vector2(-100f, 0f);
                animatableInterfacePanel.safeAreaCompensation = AnimatableInterfacePanel.Edge.Right;
            }

            scroller.content.anchorMin = new Vector2(0, 0.5f);
            scroller.content.anchorMax = new Vector2(1, 0.5f);
            scroller.content.offsetMin = scroller.content.offsetMax = Vector2.zero;

            contentSizeFitter.horizontalFit = ContentSizeFitter.FitMode.Unconstrained;
            contentSizeFitter.verticalFit = ContentSizeFitter.FitMode.PreferredSize;

            if (horizontalLayout != null)
            {
                DestroyImmediate(horizontalLayout);
                scroller.content.gameObject.AddLayoutGroup<VerticalLayoutGroup>(0f, TextAnchor.MiddleCenter, true, true);
            }

            scroller.scrollHorizontally = false;
        }

        // Recalculated after changing the slide endpoints and safe-area edge, so the panel picks
        // up the new values.
        animatableInterfacePanel.RecalculatePosition();

		TargetInfo.instance.AdjustToTargetPanelPosition(newPosition);

		// The cells named Options and LevelProgress get fixed minimum sizes: 250 by 200 at the
		// bottom, 150 by 150 on the sides.
		LayoutElement options = scroller.content.Find("Options").GetComponent<LayoutElement>();
		if (newPosition == PanelPosition.Bottom)
		{
			options.minWidth = 250;
			options.minHeight = 200;
		}
		else
		{
			options.minWidth = 150;
			options.minHeight = 150;
		}

		LayoutElement levelProgress = scroller.content.Find("LevelProgress").GetComponent<LayoutElement>();
		if (newPosition == PanelPosition.Bottom)
		{
			levelProgress.minWidth = 250;
			levelProgress.minHeight = 200;
		}
		else
		{
			levelProgress.minWidth = 150;
			levelProgress.minHeight = 150;
		}

        InGameControllerInterface.UpdateControlHintsPanelPosition(newPosition);

		// Forcing the canvas update makes the new layout sizes current before the scroller
		// re-centres on the saved rect.
		Canvas.ForceUpdateCanvases();
		scroller.SetTo(littleTreasureChestRect);
    }

    public void SnapScrollerToClosestActiveRect( bool invokeOnRectCentered = false )
    {
        scroller.SnapToRectClosestToCenter(invokeOnRectCentered);
    }

    public void AnimateScrollerToOptions()
    {
        scroller.AnimateTo(0);
    }

    /// <summary>
    /// A target preview plays its findable's found sound; any other cell plays a generic interface
    /// sound.
    /// </summary>
    public void PlaySoundForRect(RectTransform rect)
    {
        if(rect.GetComponent<TargetPreview>() != null)
        {
            var targetPreview = rect.GetComponent<TargetPreview>();
            SoundManager.PlayInterfaceSound(targetPreview.connectedFindable.foundSound);
        }
        else
        {
            SoundManager.PlayInterfaceSound(new Sound("Toot", true));
        }
    }

    public void PlayHapticIfAvailable()
    {
        MobileVibrate.Tap();
    }

    /// <summary>
    /// Disables scrolling and waits one frame before reading the content children. It then picks
    /// the starting cell: child 1 if nothing is found, the first unfound target in listOrder if
    /// some remain, or otherwise childCount-2 on levels with targets and the last child on levels
    /// without. That rect is handed to TargetInfo without opening it and centred. After waitTime
    /// the panel animates in, and after the animation plus 0.1 seconds opening is allowed.
    /// </summary>
    IEnumerator WaitAndShowInterface( float waitTime )
    {
        scroller.ToggleScrolling(false);
        yield return null;
        
        RectTransform centeredRect = null;
    
        if(Findable.FoundCount() == 0)
        {
            centeredRect = (RectTransform)scroller.content.transform.GetChild(1);
        }
        else if(!Findable.AllFound())
        {
            List<Findable> targets = Findable.targets.OrderBy(f => f.listOrder).ToList();
            
            for (int i = 0; i < targets.Count; ++i)
            {
                if (!targets[i].wasFound)
                {
                    centeredRect = targets[i].interfacePreview.rectTransform;
                    break;
                }
            }
        }
        else
        {
            // Example: with eight children, a level with targets centres child 6 and a level
            // without targets centres child 7.
            int backToCellIndex = Findable.LevelHasTargets() ? scroller.content.transform.childCount - 2 : scroller.content.transform.childCount - 1;
            centeredRect = (RectTransform)scroller.content.transform.GetChild(backToCellIndex);
        }

        TargetInfo.instance.SetOpenedRectWithoutOpening(centeredRect);
        scroller.SetTo(centeredRect);

        yield return new WaitForSeconds(waitTime);

        animatablePanel.AnimateIn();

        yield return new WaitForSeconds(animatablePanel.animationDuration + 0.1f);

        allowTargetInfoToBeOpened = true;

        if(Findable.LevelHasTargets())
        {
            if(!Findable.AllFound())
            {
                // Firing OnRectCentered runs the same handlers as a user centring the cell; this
                // happens only while targets remain, or on a level without targets whose challenge
                // is not completed.
                scroller.OnRectCentered.Invoke(centeredRect);
            }
        }
        else if(!SaveGame.GetLevelChallengeCompleted(LevelManager.CurrentLevel()))
        {
            scroller.OnRectCentered.Invoke(centeredRect);
        }

        InGameControllerInterface.AnimateOnScreenControls(true);
    }

    void OnDestroy()
    {
        // Removes the listener added in Start, so the static event does not keep calling this
        // panel after it is destroyed.
        CanvasHelper.OnResolutionOrOrientationChanged.RemoveListener(DetermineTargetPanelPosition);
    }

    public enum PanelPosition
    {
        Bottom, 
        Left, 
        Right
    }
}
