/*
 * A one-axis UI scroll view that moves its content by touch or mouse drag, tvOS touch, controller
 * axis or mouse wheel, then eases it so an active child of the content sits centred. Update reads
 * input each frame: a drag writes the content position directly, with rubber-band resistance past
 * the window bounds, and a release starts a snap. AnimateTo records the snap's start point, target
 * and start time, and Update's snapping branch plays that animation; SetTo jumps at once instead.
 * Child and viewport positions are compared through screen space with the camera. OnRectCentered
 * reports a new nearest child during a drag, and OnRectQuickTap reports a tapped child or a
 * controller step.
 */
using System;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired;

public class ScrollViewSnappable : MonoBehaviour
{
	/// <summary>
	/// A non-generic subclass of the generic UnityEvent, so the event can be serialized and shown
	/// in the inspector.
	/// </summary>
	[Serializable]
	public class ScrollRectEvent : UnityEngine.Events.UnityEvent<RectTransform> { }

	/// <summary>
	/// Set in Awake, so it refers to whichever instance woke last.
	/// </summary>
	public static ScrollViewSnappable instance;

	/// <summary>
	/// Awake turns this off on tvOS, so tvOS scrolling only runs after ToggleScrolling(true).
	/// </summary>
	private bool scrollingEnabled = true;

	private RectTransform viewport;
	public RectTransform content;
	/// <summary>
	/// The offsets of window set the bounds that the content edges are measured against for
	/// overshoot.
	/// </summary>
	public RectTransform window;
	private Camera cam;
	public bool scrollHorizontally = true;
	public bool enableMouseScrolling = false;
	public bool enableSecondaryControls = false;
	/// <summary>
	/// Nothing assigns false to this, so every release that ends a drag snaps.
	/// </summary>
	private bool snapToClosestContentChild = true;
	public ScrollRectEvent OnRectCentered;
	public ScrollRectEvent OnRectQuickTap;

	private bool snapping;
	private Vector2 contentTouchEndPosition;
	private float touchEndTime;
	private Vector2 contentRetreatPosition;

	private bool requireControllerReset = false;
	/// <summary>
	/// controllerStartSnapTime is -1 while no held-input sequence is running. retreatSpeed is the
	/// snap duration in seconds.
	/// </summary>
	private float controllerLastSnapTime = 0f, controllerStartSnapTime = -1f, retreatSpeed = 0.3f;

	private bool isDragging = false;
	/// <summary>
	/// For touch, touchStartLocalInRect is the press point in viewport space. For tvOS, it is the
	/// accumulated finger delta, used directly as the drag offset.
	/// </summary>
	private Vector2 touchStartLocalInRect, contentTouchStartPosition;
	private float overshot;
	RectTransform rectClosestToCenter;
	Rewired.Player input;
	/// <summary>
	/// Collected once, inactive buttons included. They are made non-interactable during a drag, so
	/// a drag's release is not taken as a click.
	/// </summary>
	Button[] buttonsInScrollView;

	void Awake()
	{
		instance = this;

		if (cam == null) {
			cam = FindObjectOfType<Camera>();
		}
		if (viewport == null) {
			viewport = this.transform as RectTransform;
		}
		if (Application.platform == RuntimePlatform.tvOS) {
			scrollingEnabled = false;
		}

		input = ReInput.players.GetPlayer (0);
		buttonsInScrollView = GetComponentsInChildren<Button> (true);
	}
		
	void OnDisable()
	{
		// The release that re-enables the buttons will not come to a disabled view.
		if (isDragging) {
			for (int i = 0; i < buttonsInScrollView.Length; i++) {
				buttonsInScrollView [i].interactable = true;
			}
		}
		isDragging = false;
	}

    void Update()
    {
		// Controller / tvOS
		if (ApplicationManager.currentInputType == InputType.Controller) {
			if (Application.platform == RuntimePlatform.tvOS) {
				// Each frame of tvOS touch adds the finger's delta, scaled by 0.3, to the offset.
				if (scrollingEnabled && Inp.ut.any) {
					if (!isDragging) {
						isDragging = true;
						touchStartLocalInRect = Vector2.zero;
						contentTouchStartPosition = content.anchoredPosition;
					} else {
						touchStartLocalInRect += Inp.ut.DeltaPosition (Inp.ut.GetTouch (0).fingerId) * 0.3f;
					}
				} else if (isDragging) {
					isDragging = false;

					if (snapToClosestContentChild || overshot != 0) {
						RectTransform rect = GetRectClosestToCenter ();
						if (rect != null) {
							AnimateTo (rect);
						} else {
							// With no active child, the view falls back to the child at index 0.
							AnimateTo (0);
						}
					}
				}
			} else if (scrollingEnabled && enableSecondaryControls && HasMultipleActiveChildren ()) {
				// Controller
				string action = (scrollHorizontally ? "UIHorizontalSecondary" : "UIVerticalSecondary");

				float axisValue = input.GetAxisRaw (action);

				// When the axis returns near zero, the lockout clears and the timing resets to the
				// 0.3 s first step.
				if (requireControllerReset && Mathf.Abs (axisValue) < 0.1f) {
					controllerStartSnapTime = -1;
					retreatSpeed = 0.3f;
					requireControllerReset = false;
				}

				// Require reset after a while, even if axis returns to below threshold
				if (requireControllerReset && Time.time > controllerStartSnapTime + 0.75f && Time.time > controllerLastSnapTime + retreatSpeed + 0.05f) {
					// Holding the stick steps at t=0. The next step comes after 0.75 s, once 0.35
					// s have also passed since the last step. After that, retreatSpeed is 0.1, so
					// steps repeat about every 0.15 s.
					requireControllerReset = false;
					retreatSpeed = 0.1f;
				}

				// Stepping starts above 0.2 but reset needs below 0.1, and this gap stops jitter
				// near the threshold. A positive axis value moves to the next sibling.
				if (Mathf.Abs (axisValue) > 0.2f && !requireControllerReset) {
					AnimateScrollToNeightbor (axisValue > 0 ? false : true);
				}
			
			}
		} else {
			// Dragging
			if (scrollingEnabled && Inp.ut.firstDown) {
				if (Inp.ut.isOverUI) {
					// A drag begins only if the press lands inside the viewport rect.
					if (RectTransformUtility.ScreenPointToLocalPointInRectangle (viewport, Inp.ut.firstPosition, cam, out touchStartLocalInRect)) {
						if (viewport.rect.Contains (touchStartLocalInRect)) {
							isDragging = true;
							contentTouchStartPosition = content.anchoredPosition;
						}
					}
				}
			}
			// On release
			if (isDragging && Inp.ut.firstUp) {
				isDragging = false;

				// A longer press snaps to the nearest child. A quick tap instead centres the child
				// under the finger.
				if (!Inp.ut.firstQuickTap) {
					if (snapToClosestContentChild || overshot != 0) {
						RectTransform rect = GetRectClosestToCenter ();
						if (rect != null) {
							AnimateTo (rect);
						} else {
							AnimateTo (0);
						}
					}

					for (int i = 0; i < buttonsInScrollView.Length; i++) {
						buttonsInScrollView [i].interactable = true;
					}
					
					EventSystem.current.SetSelectedGameObject (null);

				} else {
					// Each active child is hit-tested in its own local space, and the first hit
					// wins.
					for (int i = 0; i < content.childCount; i++) {
						if (content.GetChild (i).gameObject.activeSelf) {
							RectTransform childRect = content.GetChild (i).GetComponent<RectTransform> ();
							Vector2 touchEndLocalInRect;

							RectTransformUtility.ScreenPointToLocalPointInRectangle (childRect, Inp.ut.firstPosition, cam, out touchEndLocalInRect);
							if (touchEndLocalInRect.x >= childRect.rect.xMin && touchEndLocalInRect.x < childRect.rect.xMax && touchEndLocalInRect.y >= childRect.rect.yMin && touchEndLocalInRect.y < childRect.rect.yMax) {

								AnimateTo (childRect);

								OnRectQuickTap.Invoke (childRect);

								break;
							}

						}
					}
				}
			}

			// Mouse wheel scrolling
			if (!isDragging && scrollingEnabled && enableMouseScrolling) {
				// The wheel uses the same lockout flag, but without the timing reset. A step needs
				// a value above 2, and the lockout lifts 0.75 s after the last step.
				float axisValue = input.GetAxis ("Zoom");

				if (requireControllerReset && Mathf.Abs (axisValue) < 0.1f) {
					requireControllerReset = false;
				}

				// Require reset after a while, even if axis returns to below threshold
				if (requireControllerReset && Time.time > controllerLastSnapTime + 0.75f) {
					requireControllerReset = false;
				}

				if (Mathf.Abs (axisValue) > 2f && !requireControllerReset) {
					AnimateScrollToNeightbor (axisValue > 0 ? false : true);
				}
			}
		}
        
        if (isDragging)
        {
            float deltaLocal = 0;
			// Controller deltaLocal
			if (ApplicationManager.currentInputType == InputType.Controller) {
				// For the controller, the accumulated value itself is the offset from the drag's
				// start position.
				deltaLocal = scrollHorizontally ? touchStartLocalInRect.x : touchStartLocalInRect.y;
			} else {
				// Touch deltaLocal
				Vector2 touchCurrentLocalInRect;
				RectTransformUtility.ScreenPointToLocalPointInRectangle (viewport, Inp.ut.firstPosition, cam, out touchCurrentLocalInRect);

				deltaLocal = scrollHorizontally ? touchCurrentLocalInRect.x - touchStartLocalInRect.x : touchCurrentLocalInRect.y - touchStartLocalInRect.y;
			}

            // With a zero offset, the content, the buttons and the events stay untouched this
            // frame.
            if (deltaLocal == 0)
            {
                return;
            }

			// Buttons are disabled only once the press has lasted past a quick tap.
			if ( ApplicationManager.currentInputType != InputType.Controller && Inp.ut.firstIsPastQuickTap) {
				for (int i = 0; i < buttonsInScrollView.Length; i++) {
					buttonsInScrollView [i].interactable = false;
				}
			}
            
            float candidateContentPosition = scrollHorizontally ? contentTouchStartPosition.x + deltaLocal : contentTouchStartPosition.y + deltaLocal;
            float contentSizeHalf = scrollHorizontally ? content.sizeDelta.x / 2 : content.sizeDelta.y / 2;
            
            // The vertical offsets are negated to match the sign of the vertical position.
            float windowMin = scrollHorizontally ? window.offsetMin.x : -window.offsetMin.y;
            float windowMax = scrollHorizontally ? window.offsetMax.x : -window.offsetMax.y;
            
            // Example: content width 1000 (half 500), windowMin 0, start position 400, delta +200.
            // The candidate is 600, and 600-500=100 > 0, so overshot is 100.
            if (deltaLocal > 0 && candidateContentPosition - contentSizeHalf > windowMin)
            {
                overshot = (candidateContentPosition - contentSizeHalf) - windowMin;
            }
            else if (deltaLocal < 0 && candidateContentPosition + contentSizeHalf < windowMax)
            {
                overshot = (candidateContentPosition + contentSizeHalf) - windowMax;
            }
            else
            {
                overshot = 0;
            }
            
            // Elasticity
            if (overshot != 0)
            {
                float viewSizeHalf = scrollHorizontally ? viewport.rect.width / 2 : viewport.rect.height / 2;
                
                float c = 0.55f;
                // The rubber-band curve grows with overshoot but never exceeds half the view size.
                // Example: viewSizeHalf 400, overshot 100 gives 0.55·100·400/(400+55) ≈ 48.4. The
                // position then becomes 600-(100-48.4) ≈ 548.4.
                float scaledOvershot = (c * Mathf.Abs(overshot) * viewSizeHalf / (viewSizeHalf + c * Mathf.Abs(overshot))) * Mathf.Sign(overshot);
                
                candidateContentPosition = candidateContentPosition - (overshot - scaledOvershot);
            }
            
            // The cross axis is always forced to 0.
            content.anchoredPosition = scrollHorizontally ? new Vector2(candidateContentPosition, 0.0f) : new Vector2(0.0f, candidateContentPosition);


			// OnRectCentered event
			RectTransform closestRect = GetRectClosestToCenter();
			// This fires only when the nearest child changes, not on every frame.
			if (closestRect != null && closestRect != rectClosestToCenter) {
				rectClosestToCenter = closestRect;
				OnRectCentered.Invoke(rectClosestToCenter);
			}

			
		} else if (snapping) {
			// SmoothStep and Lerp both clamp. Once retreatSpeed seconds have passed, the content
			// sits on the target and snapping ends.
			content.anchoredPosition = Vector2.Lerp (contentTouchEndPosition, contentRetreatPosition, Mathf.SmoothStep (0f, 1f, (Time.time - touchEndTime) / retreatSpeed));

			if (content.anchoredPosition == contentRetreatPosition) {
				snapping = false;
			}
		}
	}

	/// <summary>
	/// Turning scrolling off does not end a drag already in progress.
	/// </summary>
	public void ToggleScrolling(bool enable) {
		scrollingEnabled = enable;
	}

	public void SnapToRectClosestToCenter(bool invokeOnRectCentered = true) {
		RectTransform rect = GetRectClosestToCenter ();
		if (rect != null) {
			AnimateTo (rect);
			if (invokeOnRectCentered) {
				// The event fires even if the rect was already centred.
				OnRectCentered.Invoke (rect);
			}
		}
	}

	public void AnimateTo(RectTransform rectTransform)
	{
        // Layout is refreshed first, so the measured child position is current.
        Canvas.ForceUpdateCanvases();

        Vector2 positionInRect = GetRectInRectPosition(rectTransform, content);
		// The target is the child's position relative to the content, negated along the scroll
		// axis.
		contentRetreatPosition = scrollHorizontally ? new Vector2 (-positionInRect.x, 0.0f) : new Vector2 (0.0f, -positionInRect.y);

		snapping = true;
		// The animation always starts from where the content is now, so it can interrupt another
		// snap.
		contentTouchEndPosition = content.anchoredPosition;
		touchEndTime = Time.time;
	}

	public void AnimateTo(int index) {

		AnimateTo(content.transform.GetChild(index).transform as RectTransform);
	}

	/// <summary>
	/// SetTo cancels any drag or snap and records the rect as centred without firing
	/// OnRectCentered.
	/// </summary>
	public void SetTo(RectTransform rectTransform)
	{
		isDragging = false;
		snapping = false;

		Vector2 positionInRect = GetRectInRectPosition(rectTransform, content);
		content.anchoredPosition = scrollHorizontally ? new Vector2 (-positionInRect.x, 0.0f) : new Vector2 (0.0f, -positionInRect.y);
		rectClosestToCenter = rectTransform;
	}

	public void SetTo(int index) {
		
		SetTo(content.transform.GetChild(index).transform as RectTransform);
	}
	
	
	/// <summary>
	/// The lazy setup lets this run even before Awake. The closest child is the one whose pivot is
	/// nearest the viewport's local origin along the scroll axis. On a tie the earlier sibling
	/// wins, and with no active child the result is null.
	/// </summary>
	public RectTransform GetRectClosestToCenter() {

		if (cam == null) {
			cam = FindObjectOfType<Camera>();
		}
		if (viewport == null) {
			viewport = this.transform as RectTransform;
		}

		float closestDistance = float.PositiveInfinity;
		RectTransform closestRect = null;
		for (int i = 0; i < content.childCount; i++) {
			RectTransform child = content.GetChild(i) as RectTransform;
			if (child.gameObject.activeSelf) {
				float distance = Mathf.Abs (scrollHorizontally ? GetRectInRectPosition (child, viewport).x : GetRectInRectPosition (child, viewport).y);
				if (distance < closestDistance) {
					closestDistance = distance;
					closestRect = child;
				}
			}

		}
		return closestRect;
	}
	
	private Vector2 GetRectInRectPosition(RectTransform insideRect, RectTransform outsideRect)
	{

		// The pivot of insideRect (its local origin) is projected to the screen, then into the
		// local space of outsideRect.
		Vector3 insideRectWorldPos = insideRect.transform.TransformPoint(Vector3.zero);
		Vector2 screenPointLocalInRect = Vector2.zero;
		Vector2 screenPoint = Vector2.zero;

		screenPoint = RectTransformUtility.WorldToScreenPoint(cam, insideRectWorldPos);
		RectTransformUtility.ScreenPointToLocalPointInRectangle(outsideRect, screenPoint, cam, out screenPointLocalInRect);
		
		return screenPointLocalInRect;
	}

	/// <summary>
	/// The walk skips inactive siblings in the given direction. It returns startRect at either end,
	/// and the caller treats that as no move.
	/// </summary>
	private RectTransform GetRectActiveNeightbor(RectTransform startRect, bool left) {

		int increment = left ? -1 : 1;
		int index = startRect.GetSiblingIndex() + increment;
		while (increment > 0 ? index <= content.transform.childCount-1 : index >= 0) {
			if (content.transform.GetChild(index).gameObject.activeSelf) {
				return content.transform.GetChild(index) as RectTransform;
			} else {
				index += increment;	
			}
		}

		return startRect;
	}

	private bool HasMultipleActiveChildren() {

		// With fewer than two children, there is nothing to count.
		if (content.transform.childCount < 2) {
			return false;
		}

		int activeChildren = 0;
		for (int i = 0; i < content.transform.childCount; i++) {
			if ( content.transform.GetChild(i).gameObject.activeSelf ) {
				activeChildren ++;
			}
		}

		return activeChildren >= 2;
	}

	public void AnimateScrollToNeightbor(bool left) {
		// The lockout is set even when no step happens, so held input at an edge does not retry
		// every frame.
		requireControllerReset = true;
		RectTransform closestRectTransform = GetRectClosestToCenter ();
		if (closestRectTransform == null) {
			return;
		}
		RectTransform neightborRectTransform = GetRectActiveNeightbor (closestRectTransform, left);

		// We found a different, reachable rect
		if (neightborRectTransform != closestRectTransform) {
			// The first step of a hold records when the sequence began, which the 0.75 s repeat
			// delay uses.
			if (controllerStartSnapTime == -1) {
				controllerStartSnapTime = Time.time;
			}
			controllerLastSnapTime = Time.time;
			AnimateTo (neightborRectTransform);

			// Controller and wheel steps report through the same event as a quick tap.
			OnRectQuickTap.Invoke (neightborRectTransform);
		}
	}
}
