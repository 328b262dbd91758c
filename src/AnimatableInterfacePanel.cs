using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Events;
using Debug = UnityEngine.Debug;

/// <summary>
/// An animatable UI panel which interpolates between two RectTransform positions.
/// </summary>
public class AnimatableInterfacePanel : MonoBehaviour
{

  /// <summary>
  /// The resting position when animated fully out.
  /// </summary>
  public Vector2 positionAtZero = Vector2.zero;

  /// <summary>
  /// The resting position when animated fully in.
  /// </summary>
  public Vector2 positionAtOne = Vector2.zero;

  /// <summary>
  /// The animation curve to use when animating in.
  /// </summary>
  public AnimationCurve curveIn = AnimationCurve.EaseInOut(0, 0, 1, 1);

  /// <summary>
  /// The animation curve to use when animating out.
  /// </summary>
  public AnimationCurve curveOut = AnimationCurve.EaseInOut(0, 0, 1, 1);

  /// <summary>
  /// The animation duration. The position curves will be normalized to this time value.
  /// </summary>
  public float animationDuration = 0.75f;

  /// <summary>
  /// True to animate in, false to animate out.
  /// </summary>
  public bool animateIn = true;

  /// <summary>
  /// Normalised progress, from 0 (out) to 1 (in). It can briefly pass either end during a step, and
  /// Update then clamps it.
  /// </summary>
  private float animatablePosition = 0;

  private RectTransform rectTransform;

  public float currentAnimatablePosition { get { return animatablePosition; } }
  /// <summary>
  /// An exact comparison works because Update writes exactly 1 when animating in finishes.
  /// </summary>
  public bool isAtOne { get { return (animatablePosition == 1); } }

  /// <summary>
  /// Sent when an animation starts towards position zero or one.
  /// </summary>
  public UnityEvent onStartAnimatingToZero = null;
  public UnityEvent onStartAnimatingToOne = null;

  /// <summary>
  /// Sent when an animation ends at position zero or one.
  /// </summary>
  public UnityEvent onPositionAtZero = null;
  public UnityEvent onPositionAtOne = null;

  /// <summary>
  /// True if the panel is animating.
  /// </summary>
  public bool isAnimating = false;

  public enum Edge { None, Left, Right, Top, Bottom };

  /// <summary>
  /// For mobiles with a small notch, you can have the panel compensate for the safe area.
  /// The panel will stretch to the specified edge so that positionAtZero is at the visible edge.
  /// </summary>
  public Edge safeAreaCompensation = Edge.None;

  private Vector2 compensatedPositionAtZero = Vector2.zero;

  void Awake()
  {
    RecalculatePosition();
  }

  void Update()
  {
    if (!isAnimating) return;
    if (animateIn)
    {
      // Advances by 1/animationDuration per second. With 0.75 s, a full sweep from 0 to 1 takes
      // 0.75 s whatever the frame rate.
      animatablePosition += (Time.deltaTime / animationDuration);
    }
    else
    {
      animatablePosition -= (Time.deltaTime / animationDuration);
    }
    // Set runs before the clamp, so the last step may evaluate the curve slightly past either end.
    // The lines below then snap to the exact resting position.
    Set(animatablePosition);
    if (animateIn)
    {
      if (animatablePosition >= 1f)
      {
        animatablePosition = 1f;
        rectTransform.anchoredPosition = positionAtOne;
        onPositionAtOne.Invoke();
        isAnimating = false;
      }
    }
    else
    {
      if (animatablePosition <= 0)
      {
        animatablePosition = 0f;
        rectTransform.anchoredPosition = compensatedPositionAtZero;
        onPositionAtZero.Invoke();
        isAnimating = false;
      }
    }

  }

  /// <summary>
  /// positionAtZero and the safe-area gap are read only here, so call this again whenever either
  /// may have changed.
  /// </summary>
  public void RecalculatePosition()
  {
    if (safeAreaCompensation != Edge.None)
    {
      compensatedPositionAtZero = GetCompensatedPosition(positionAtZero);
    }
    else
    {
      compensatedPositionAtZero = positionAtZero;
    }
    Set(animatablePosition);
  }

  /// <summary>
  /// You can explicitly set the interface panel's normalized position.
  /// </summary>
  /// <param name="normalizedPosition">Normalized position.</param>
  public void Set(float normalizedPosition)
  {
    animatablePosition = normalizedPosition;
    // The curve follows the current direction, so reversing mid-way can jump if curveIn and
    // curveOut differ.
    var curve = animateIn ? curveIn : curveOut;
    // Fetched lazily because Set can run from Awake, before anything else has cached the
    // RectTransform.
    if (rectTransform == null) rectTransform = GetComponent<RectTransform>();
    rectTransform.anchoredPosition = Vector2.Lerp(compensatedPositionAtZero, positionAtOne, curve.Evaluate(animatablePosition));
  }

  /// <summary>
  /// Animates the interface panel in.
  /// </summary>
  public void AnimateIn()
  {
    // The event fires before isAnimating is set. Calling again doesn't restart anything: movement
    // continues from the current position.
    onStartAnimatingToOne.Invoke();
    isAnimating = true;
    animateIn = true;
  }

  /// <summary>
  /// Animates the interface panel out.
  /// </summary>
  public void AnimateOut()
  {
    onStartAnimatingToZero.Invoke();
    isAnimating = true;
    animateIn = false;
  }
  /// <summary>
  /// Top and Right add the gap and Bottom and Left subtract it. A gap of 40 on Top turns (0,100)
  /// into (0,140).
  /// </summary>
  private Vector2 GetCompensatedPosition(Vector2 originalPosition)
  {
    Vector2 p = originalPosition;
    if (safeAreaCompensation != Edge.None)
    {
      if (safeAreaCompensation == Edge.Top)
      {
        p.y += CanvasHelper.GetSafeAreaGap(Vector2.up);
      }
      else if (safeAreaCompensation == Edge.Bottom)
      {
        p.y -= CanvasHelper.GetSafeAreaGap(Vector2.down);
      }
      else if (safeAreaCompensation == Edge.Left)
      {
        p.x -= CanvasHelper.GetSafeAreaGap(Vector2.left);
      }
      else if (safeAreaCompensation == Edge.Right)
      {
        p.x += CanvasHelper.GetSafeAreaGap(Vector2.right);
      }
    }
    return p;
  }

}
