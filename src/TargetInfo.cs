/*
 * Shows a pop-up info box beside the targets panel for whichever cell the panel has centred. A
 * target preview shows its localized hint, the level-progress cell shows an unlock count, and any
 * other rect shows the options buttons. OpenForRect picks the branch from the rect's components
 * and remembers the rect, so OpenForLastRect and the language-change handler can rebuild the box
 * later. Update closes the box on a controller Tap, on a stick push or tvOS swipe away from the
 * options, or on a pointer press outside the UI. TargetsPanel calls AdjustToTargetPanelPosition so
 * the box is re-anchored and its layout groups swapped whenever the panel moves.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MiniatureTools;
using Rewired;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using I2.Loc;

public class TargetInfo : MonoBehaviour
{
	// public static properties
	public static TargetInfo instance;

    // public properties inspector
    public Localize descriptionLocalize;
    /// <summary>
    /// Text written by descriptionLocalize; OpenForTargetPreview and OpenForProgressPanel rewrite
    /// it after setting the term.
    /// </summary>
    public Text description;

    public Localize areaNameLocalize;
    /// <summary>
    /// Visible only in options mode, since EnableDescription always sets them opposite to the
    /// description; SetOptionsElementsOrder also reorders them as siblings.
    /// </summary>
    public GameObject[] optionsButtons;
    public GameObject optionsCancelButton;

    /// <summary>
    /// Set only for target previews; supplies the localisation key and the name used in the
    /// unparsable-tag log.
    /// </summary>
    private Findable connectedFindable;
    /// <summary>
    /// Kept after Close, so OpenForLastRect and language changes can reopen the same cell;
    /// TargetsPanel can also preset it without opening.
    /// </summary>
    private RectTransform openedRect;
    /// <summary>
    /// None means closed; IsClosedAndCanBeOpened checks for it, and Update enables the scroll-back
    /// gestures only while it is Options.
    /// </summary>
    [NonSerialized] public InfoType openedType;

	private Rewired.Player input;

	/// <summary>
	/// Compared with LocalizationManager.CurrentLanguage; for these languages bracketed hint text
	/// is enlarged instead of bolded.
	/// </summary>
	private readonly static string[] asianFonts = new string[] { "Chinese (Simplified)", "Chinese (Traditional)", "Japanese", "Korean" };
	/// <summary>
	/// For these languages bracket pairs that span lines are split so each line gets its own bold
	/// pair.
	/// </summary>
	private readonly static string[] rtlLanguages = new string[] { "Arabic" };

    void Awake()
    {
        // Singleton used by TargetsPanel; it must be set before TargetsPanel positions itself,
        // because PositionTargetsPanel calls AdjustToTargetPanelPosition through it.
        instance = this;

		input = Rewired.ReInput.players.GetPlayer(0);

        areaNameLocalize.SetTerm("Interface/" + LevelManager.CurrentLevel() + "-name");
        // The box starts hidden, but the localize subscription below stays active while hidden and
        // is removed only in OnDestroy.
        gameObject.SetActive(false);
        LocalizationManager.OnLocalizeEvent += OnFindableDescriptionUpdate;
        EnableDescription(true);
    }

	void Update()
	{
		if (ApplicationManager.currentInputType == InputType.Controller)
		{
			if (input.GetButtonDown("Tap"))
			{
				Close();
			}
			if (openedType == InfoType.Options )
			{
				if(Application.platform == RuntimePlatform.tvOS)
				{
					// The swipe delta is read only once the first touch has a history count above
					// two.
					if (Inp.ut.any && Inp.ut.firstHistoryCount > 2)
					{
						Vector2 delta = Inp.ut.DeltaPosition(Inp.ut.GetTouch(0).fingerId);
						// With the panel at the bottom the swipe must move more than 200 units
						// left; with a side panel it must move more than 100 units up.
						if (
							(TargetsPanel.instance.currentTargetsPanelPosition == TargetsPanel.PanelPosition.Bottom && delta.x < -200f) || 
							(TargetsPanel.instance.currentTargetsPanelPosition != TargetsPanel.PanelPosition.Bottom && delta.y > 100f))
						{
							// Passing false skips ContinueInGame, because control goes to the
							// scroller instead: it animates to a neighbour and gets focus after
							// the 0.25 second delay in WaitAndEnableScroll.
							Close(false);
							ScrollViewSnappable.instance.AnimateScrollToNeightbor(false);
							EventSystem.current.SetSelectedGameObject(null);
							StartCoroutine(WaitAndEnableScroll());
						}
					}
				}
				else
				{
					// The secondary stick axis matches the panel's scroll direction: horizontal
					// for a bottom panel, vertical for a side panel; only a push above 0.8 in the
					// positive direction closes.
					var value = input.GetAxisRaw(TargetsPanel.instance.currentTargetsPanelPosition == TargetsPanel.PanelPosition.Bottom ? "UIHorizontalSecondary" : "UIVerticalSecondary");
					if (value > 0.8f)
					{
						Close();
						EventSystem.current.SetSelectedGameObject(null);
						ScrollViewSnappable.instance.AnimateScrollToNeightbor(false);
					}
				}
			}
		} else if (Inp.ut.firstDown && !Inp.ut.isOverUI)
		{
			Close();
		}
	}

    public void OpenForRect(RectTransform rect)
    {
        // A null or destroyed rect is ignored, so OpenForLastRect does nothing before a rect has
        // been remembered.
        if (!rect) return;

        openedRect = rect;

        // TargetPreview is checked before LevelProgressPanel; a rect with neither component falls
        // through to the options view.
        if (rect.GetComponent<TargetPreview>() != null)
        {
            OpenForTargetPreview(rect.GetComponent<TargetPreview>());
        }
        else if (rect.GetComponent<LevelProgressPanel>() != null)
        {
            OpenForProgressPanel(rect.GetComponent<LevelProgressPanel>());
        }
        else
        {
            OpenOptions();
        }
    }

    void OpenForTargetPreview(TargetPreview preview)
    {
        openedType = InfoType.Target;
        connectedFindable = preview.connectedFindable;

        EnableDescription(true);
        // The bracket markup below is applied to description.text as it stands right after the
        // term is set.
        descriptionLocalize.SetTerm(connectedFindable.GetLocalisationKey("description"));
        gameObject.SetActive(true);

        if (Array.IndexOf(rtlLanguages, LocalizationManager.CurrentLanguage) != -1) {
		    string[] lines = description.text.Split('\n'); 

			int firstTagOccurance = -1;
			int lastTagOccurance = -1;
			for (int i = 0; i < lines.Length; ++i) {
				if (lines[i].Contains("[")) {
					firstTagOccurance = i;
				}
				if (lines[i].Contains("]")) {
					lastTagOccurance = i;
				}
			}
			// If only one kind of bracket is present, the brackets are stripped and nothing is
			// made bold.
			if (firstTagOccurance != -1 || lastTagOccurance != -1) {
				if (firstTagOccurance == -1 || lastTagOccurance == -1) {
					Debug.Log("Hint with unparsable tag found, and not making anything bold. Findable: "+connectedFindable.name+". Raw hint:" + description.text);
					description.text = description.text.Replace("[", "").Replace("]","");
				} else if (firstTagOccurance == lastTagOccurance) {
					description.text = description.text.Replace("[", "<b>").Replace("]", "</b>");
				}
				else {
					lines[firstTagOccurance] = lines[firstTagOccurance] + "]";
					lines[lastTagOccurance] = "[" + lines[lastTagOccurance];
					string reorganisedText = string.Join("\n", lines);
					reorganisedText = reorganisedText.Replace("[", "<b>").Replace("]", "</b>"); ;

					description.text = reorganisedText;
				}
			}

        } else if (Array.IndexOf(asianFonts, LocalizationManager.CurrentLanguage) != -1) {
            // Bracketed text is set to size 50 rather than bold for these languages.
            description.text = description.text.Replace("[", "<size=50>").Replace("]","</size>");
        } else {
            description.text = description.text.Replace("[", "<b>").Replace("]", "</b>");
		}


    }

    void OpenForProgressPanel(LevelProgressPanel progressPanel)
    {
        openedType = InfoType.Progress;

        EnableDescription(true);
        descriptionLocalize.SetTerm(progressPanel.GetProgressTerm());
        gameObject.SetActive(true);

		// %count% is replaced only when more than one target is left; otherwise the localized term
		// text is left as it is.
		if (Findable.LevelHasTargets() && Findable.TargetsLeftForUnlock() > 1)
		{
			description.text = InterfaceTools.GetReplacedText(progressPanel.GetProgressTerm(), "%count%", Findable.TargetsLeftForUnlock().ToString());
		}
    }

    /// <summary>
    /// Options mode hides the description, shows the buttons and scrolls the panel to content index
    /// 0; controller users also get the options selected.
    /// </summary>
    public void OpenOptions()
    {
        openedType = InfoType.Options;
        EnableDescription(false);
        gameObject.SetActive(true);
        
		TargetsPanel.instance.AnimateScrollerToOptions();
        if (ApplicationManager.currentInputType == InputType.Controller)
        {
            InGameControllerInterface.SetSelectedOptions();
        }
    }

    void EnableDescription(bool enable)
    {
        description.gameObject.SetActive(enable);

        for(int i = 0; i < optionsButtons.Length; i++)
        {
            optionsButtons[i].SetActive(!enable);
        }

        // The cancel button is only ever hidden here, for non-controller input; nothing in this
        // method shows it.
        if(ApplicationManager.currentInputType != InputType.Controller)
        {
            optionsCancelButton.SetActive(false);
        }
    }

    /// <summary>
    /// openedRect is kept, so the same cell can be reopened later; only the type and visibility are
    /// reset.
    /// </summary>
    public void Close(bool backToGame = true)
    {
        openedType = InfoType.None;
        gameObject.SetActive(false);

        // Close(false) is used by the tvOS swipe, which hands focus to the scroller instead of
        // returning to the game.
        if (backToGame && ApplicationManager.currentInputType == InputType.Controller)
        {
            InGameControllerInterface.ContinueInGame();
        }
    }

    public void OpenForLastRect()
    {
        OpenForRect(openedRect);
    }

    public RectTransform GetLastOpenedRect()
    {
        return openedRect;
    }

    public void SetOpenedRectWithoutOpening(RectTransform rect)
    {
        openedRect = rect;
    }

    public bool IsClosedAndCanBeOpened()
    {
        // Stays false until the TargetsPanel intro coroutine has finished and sets
        // allowTargetInfoToBeOpened.
        return TargetsPanel.instance.allowTargetInfoToBeOpened && openedType == InfoType.None;
    }

    void OnFindableDescriptionUpdate()
    {
        // Language changes are ignored while the box is hidden or before any rect is known;
        // otherwise OpenForRect rebuilds the text and bracket markup in the new language.
        if (!gameObject.activeSelf || openedRect == null) return;

        OpenForRect(openedRect);
    }

    /// <summary>
    /// Anchors the box 217.5 units in from the edge where the panel sits and points the arrow
    /// toward that edge. The bottom layout uses a horizontal outer group with a vertical background
    /// group, and side layouts use the reverse. Each old group is destroyed immediately before its
    /// replacement is added.
    /// </summary>
    public void AdjustToTargetPanelPosition( TargetsPanel.PanelPosition newPosition )
    {
        var rectTransform = GetComponent<RectTransform>();
        var horizontalLayout = rectTransform.GetComponent<HorizontalLayoutGroup>();
        var verticalLayout = rectTransform.GetComponent<VerticalLayoutGroup>();

        var background = rectTransform.Find("Background").gameObject;
        var bgHorizontalLayout = background.GetComponent<HorizontalLayoutGroup>();
        var bgVerticalLayout = background.GetComponent<VerticalLayoutGroup>();

        var arrow = background.transform.Find("Arrow") as RectTransform;

        if (newPosition == TargetsPanel.PanelPosition.Bottom)
        {
            rectTransform.pivot = new Vector2(0.5f, 0f);
            rectTransform.anchorMax = rectTransform.anchorMin = new Vector2(0.5f, 0f);
            rectTransform.anchoredPosition = new Vector2(0f, 217.5f);

            if (verticalLayout != null)
            {
                DestroyImmediate(verticalLayout);
                rectTransform.gameObject.AddLayoutGroup<HorizontalLayoutGroup>(0f, TextAnchor.LowerCenter, true, true);
            }

            if (bgHorizontalLayout != null)
            {
                DestroyImmediate(bgHorizontalLayout);
                // The new background group gets 20 spacing and padding of 50 horizontally and 30
                // vertically, the same values the side branch uses below.
                bgVerticalLayout = background.AddLayoutGroup<VerticalLayoutGroup>(20f, TextAnchor.LowerCenter, true, true) as VerticalLayoutGroup;
                bgVerticalLayout.padding = new RectOffset(50, 50, 30, 30);
            }

            arrow.anchorMax = arrow.anchorMin = new Vector2(0.5f, 0f);
            arrow.anchoredPosition = new Vector2(0f, -7f);
            arrow.rotation = Quaternion.identity;

            SetOptionsElementsOrder(true);
            // Returns early so the side-panel alignment code below is not applied to the bottom
            // layout.
            return;
        }
        else if (newPosition == TargetsPanel.PanelPosition.Left)
        {
            rectTransform.pivot = new Vector2(0f, 0.5f);
            rectTransform.anchorMax = rectTransform.anchorMin = new Vector2(0f, 0.5f);
            rectTransform.anchoredPosition = new Vector2(217.5f, 0f);

            arrow.anchorMax = arrow.anchorMin = new Vector2(0f, 0.5f);
            arrow.anchoredPosition = new Vector2(-7f, 0f);
            // The arrow is turned -90 degrees for the left panel and 90 degrees for the right
            // panel, each time at 7 units outside the matching edge.
            arrow.rotation = Quaternion.Euler(0f, 0f, -90f);

            SetOptionsElementsOrder(false);
        }
        else // PanelPosition.Right
        {
            rectTransform.pivot = new Vector2(1f, 0.5f);
            rectTransform.anchorMax = rectTransform.anchorMin = new Vector2(1f, 0.5f);
            rectTransform.anchoredPosition = new Vector2(-217.5f, 0f);

            arrow.anchorMax = arrow.anchorMin = new Vector2(1f, 0.5f);
            arrow.anchoredPosition = new Vector2(7f, 0f);
            arrow.rotation = Quaternion.Euler(0f, 0f, 90f);

            SetOptionsElementsOrder(true);
        }

        if (horizontalLayout != null)
        {
            DestroyImmediate(horizontalLayout);
            verticalLayout = instance.gameObject.AddLayoutGroup<VerticalLayoutGroup>(0f, TextAnchor.MiddleCenter, true, true) as VerticalLayoutGroup;
        }
        // Children hug the side of the screen where the panel is: MiddleLeft for Left, MiddleRight
        // for Right.
        verticalLayout.childAlignment = newPosition == TargetsPanel.PanelPosition.Left ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight;

        if (bgVerticalLayout != null)
        {
            DestroyImmediate(bgVerticalLayout);
            bgHorizontalLayout = background.AddLayoutGroup<HorizontalLayoutGroup>(20f, TextAnchor.MiddleCenter, true, true) as HorizontalLayoutGroup;
            bgHorizontalLayout.padding = new RectOffset(50, 50, 30, 30);
        }
        bgHorizontalLayout.childAlignment = newPosition == TargetsPanel.PanelPosition.Left ? TextAnchor.MiddleLeft : TextAnchor.MiddleRight;
    }

    /// <summary>
    /// Sibling indices start at 1, so index 0 keeps whatever child holds it. Chronological order
    /// gives indices 1, 2, 3 to three buttons in array order. Otherwise they receive 3, 2, 1, which
    /// leaves them reversed; for example children X, b0, b1, b2 become X, b2, b1, b0.
    /// </summary>
    void SetOptionsElementsOrder( bool chronological )
    {
        int counter = chronological ? 0 : optionsButtons.Length - 1;
        counter += 1;
        for (int i = 0; i < optionsButtons.Length; i++)
        {
            optionsButtons[i].transform.SetSiblingIndex(counter);
            counter = chronological ? counter + 1 : counter - 1;
        }
    }
	/// <summary>
	/// The delay lets the close and scroll animation start before the controller selection moves to
	/// the scroller.
	/// </summary>
	IEnumerator WaitAndEnableScroll()
	{
		yield return new WaitForSeconds(0.25f);
		InGameControllerInterface.SetSelectedScroll();
	}
	void OnDestroy()
    {
        // The event is static, so it is unsubscribed here to stop a destroyed box from being
        // called.
        LocalizationManager.OnLocalizeEvent -= OnFindableDescriptionUpdate;
    }

    public enum InfoType
    {
        None,
        Target,
        Options,
        Progress
    }
}
