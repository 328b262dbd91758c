/*
 * Slides the object along a straight track between two local points, following a finger drag or
 * controller axes, and turns its place on the track into currentValue. TriggerDown starts a drag,
 * Update projects each input point onto the track and recomputes the value, and TriggerUp ends the
 * drag. Values go out through OnSliderChange, and with animateBackToZero the object eases back to
 * its zero point some time after release.
 */
using UnityEngine;
using UnityEngine.Serialization;
using System.Collections;
using MiniatureTools;

/// <summary>
/// Used for interactions in which a player drags the object with a finger.
/// Example of use: a draggable switch, or volume slider.
/// </summary>
public class TriggerSlider : TriggerBehaviour
{
  public Vector2 maxPosition = Vector2.up;
  public Vector2 minPosition = Vector2.zero;
  public bool centerIsZero;
  [HideWhenFalse("centerIsZero")]
  public bool snapToZeroIfClose = true;
  [FormerlySerializedAs("sendSliderWhileReleased")]
  public bool sendValueWhileReleased;
  public bool invertedControls;
  public ValueBehaviour.SendValueEvent OnSliderChange;
  public bool animateBackToZero;
  [HideWhenFalse("animateBackToZero")]
  public float backToZeroDelay = 5f;

  Vector3 animateBackStart = Vector3.zero;
  float animateBackT;
  Vector2 touchStart = Vector2.zero;
  Vector2 touchDelta = Vector2.zero;
  /// <summary>
  /// Track ends in world space, fixed once in Start; because TransformPoint depends on the object's
  /// own position, caching them keeps the track still while the object slides along it.
  /// </summary>
  Vector3 max;
  Vector3 min;
  Vector3 offsetToTouch = Vector3.zero;
  Vector3 offsetToLine = Vector3.zero;
  float minMaxMagnitude;
  bool isDraggable = true;
  bool isDragging = false;
  bool isWiggling = false;
  float lastDraggingTime;
  Rewired.Player input;

  void Start()
  {
    max = transform.TransformPoint(maxPosition); // world-space
    min = transform.TransformPoint(minPosition); // world-space
    minMaxMagnitude = (max - min).magnitude;

    // Compensate for initial sprite object position offset from the agent
    offsetToLine = transform.InverseTransformPoint(MathVector.ClosestPointOnLineSegment(min, max, transform.position));

    // The starting value is computed and sent once so listeners begin in step with where the
    // object was placed.
    SetCurrentValueBasedOnPosition();
    OnSliderChange.Invoke(currentValue);

    input = Rewired.ReInput.players.GetPlayer(0);
  }

  /// <summary>
  /// Called by InteractionManager. Note: if this returns false, 
  /// don't forget to add the collider to "clickableObjects" in InteractionManager!
  /// </summary>
  override public bool TriggerUp()
  {
    if (isDragging)
    {
      isDragging = false;

      if (ApplicationManager.currentInputType == InputType.Controller)
      {
        CustomCursor.SetCursorVisible(true);

        // Touch drags snap to the centre inside Update, so for controllers the snap is applied
        // once here on release.
        if (centerIsZero && snapToZeroIfClose && Mathf.Abs(currentValue) < 0.1f)
        {
          transform.position = min + (max - min) * 0.5f - offsetToLine;
        }
      }

      if (animateBackToZero)
      {
        lastDraggingTime = Time.time;
        animateBackT = 0;
        animateBackStart = transform.position + offsetToLine;
      }
      return true;
    }
    return false;
  }

  /// <summary>
  /// Called by InteractionManager. Note: if this returns false, 
  /// don't forget to add the collider to "clickableObjects" in InteractionManager!
  /// </summary>
  public override bool TriggerDown()
  {
    isDragging = true;

    Vector3 touchPos = Vector3.zero;

    if (ApplicationManager.currentInputType == InputType.Controller)
    {
      touchStart = transform.position;
      touchPos = transform.position;
    }
    else
    {
      touchStart = Inp.ut.firstPosition;
      touchPos = Inp.ut.To2DWorld(touchStart);
    }
    // Keeping the finger's offset from the object stops the object from jumping to put its pivot
    // under the finger; for controllers this offset is zero.
    offsetToTouch = touchPos - transform.position;

    touchDelta = Vector2.zero;
    if (ApplicationManager.currentInputType == InputType.Controller)
    {
      CustomCursor.SetCursorVisible(false);
    }

    CameraControls.instance.WaitForInteraction();
    return true;
  }
  
  public override bool TriggerQuickTap()
  {
    if(!isWiggling)
    {
      StartCoroutine("AddDecayingWiggle");
      return true;
    }

    return false;
  }

  void Update()
  {
    // lastDraggingTime stays 0 until the first release, so the ease-back cannot run before the
    // slider has been dragged once.
    if(!isDragging && animateBackToZero && 
       lastDraggingTime != 0f && 
       animateBackT < 1f &&
       Time.time > lastDraggingTime + backToZeroDelay)
    {
      // Progress grows by 1.5 per second, so the return takes about 0.67 s, shaped by SmoothStep.
      // Each target is where the value reads 0: the centre with centerIsZero, max when controls
      // are inverted, otherwise min.
      animateBackT = Mathf.Clamp01(animateBackT + Time.deltaTime * 1.5f);

      if(centerIsZero)
      {
        transform.position = Vector3.Lerp(animateBackStart, Vector3.Lerp(min, max, 0.5f), Mathf.SmoothStep(0f, 1f, animateBackT))
                             - offsetToLine;
      }
      else if (invertedControls)
      {
        transform.position = Vector3.Lerp(animateBackStart, max, Mathf.SmoothStep(0f, 1f, animateBackT))
                             - offsetToLine;
      }
      else
      {
        transform.position = Vector3.Lerp(animateBackStart, min, Mathf.SmoothStep(0f, 1f, animateBackT))
                             - offsetToLine;
      }

      SetCurrentValueBasedOnPosition();
    }

    if (isDragging && isDraggable)
    {
      if (ApplicationManager.currentInputType == InputType.Controller)
      {
        // Axis values are scaled by 0.03, added to the position each frame, and the result is
        // projected back onto the track.
        touchDelta = new Vector2(input.GetAxis("Move Horizontal"), input.GetAxis("Move Vertical")) * 0.03f;
        transform.position = 
          (Vector3)MathVector.ClosestPointOnLineSegment(min, max, (Vector2)transform.position + touchDelta)
          - offsetToLine;
        SetCurrentValueBasedOnPosition();
      }
      else
      {
        // Deltas are summed since TriggerDown, so the screen point is the start plus the whole
        // movement; it becomes a world point, loses offsetToTouch and is clamped onto the segment.
        touchDelta += Inp.ut.firstDeltaPosition;

        Vector3 touchPos = Inp.ut.To2DWorld(touchStart + touchDelta);
        transform.position = 
          (Vector3)MathVector.ClosestPointOnLineSegment(min, max, touchPos - offsetToTouch)
          - offsetToLine;
        SetCurrentValueBasedOnPosition();

        if (centerIsZero && snapToZeroIfClose && Mathf.Abs(currentValue) < 0.1f)
        {
          transform.position = min + (max - min) * 0.5f - offsetToLine;
        }
      }
    }

    // While dragging the value is sent every frame; after release only if sendValueWhileReleased
    // is set and the value differs from lastCurrentValue or is not zero.
    if (isDragging || (sendValueWhileReleased && (currentValue - lastCurrentValue != 0 || currentValue != 0)))
    {
      OnSliderChange.Invoke(currentValue);
    }
  }

  /// <summary>
  /// Value is the distance from min along the track divided by its length. Example with min (0,0),
  /// max (0,1) and the object at (0,0.52): raw 0.52, and with centerIsZero 0.52*2-1 = 0.04, which
  /// snapToZeroIfClose turns into 0 since it is under 0.1.
  /// </summary>
  void SetCurrentValueBasedOnPosition()
  {
    // value is 0 at min and 1 at max
    currentValue = (transform.position + offsetToLine - min).magnitude / minMaxMagnitude; // 0 - 1

    if(invertedControls)
    {
      currentValue = 1f - currentValue;
    }

    if (centerIsZero)
    {
      currentValue = currentValue * 2 - 1f;
    }

    if (centerIsZero && snapToZeroIfClose && Mathf.Abs(currentValue) < 0.1f)
    {
      currentValue = 0f;
    }
  }

  public void EnableDraggable(bool enable)
  {
    isDraggable = enable;
  }

  void OnDrawGizmosSelected()
  {
    Gizmos.color = Color.blue;
    Gizmos.DrawLine(transform.TransformPoint(maxPosition),
                    transform.TransformPoint(minPosition));
  }

  /// <summary>
  /// Adds a temporary MoveOnSinus with an angle taken from the track's direction, keeps it for
  /// about 0.25 s or until a drag begins, then restores the position and removes it; isWiggling
  /// blocks a second wiggle meanwhile.
  /// </summary>
  IEnumerator AddDecayingWiggle()
  {
    isWiggling = true;

    Vector3 orgPos = transform.position;
    MoveOnSinus sinus = gameObject.AddComponent<MoveOnSinus>();
    sinus.angle = 90f - MathVector.ToAngle(min - max);
    sinus.loopTime = 0.25f;
    sinus.height = 0.04f;
    sinus.addRandomOffset = false;

    float wiggleLength = 0.25f;

    while (wiggleLength > 0 && !isDragging)
    {
      wiggleLength -= Time.deltaTime;
      yield return new WaitForSeconds(Time.deltaTime);
    }

    transform.position = orgPos;
    Destroy(sinus);

    isWiggling = false;
  }
}
