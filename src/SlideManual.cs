/*
 * Moves the object along the line from point0Red to point1Green, placing it by a 0..1 value that
 * is clamped each update. ChangeValue sets a direction that moves the value at maxSpeed per
 * second. With inertia on, the movement keeps going and fades out over the following frames. Every
 * change is reported through onValueSet.
 */
using UnityEngine;
using MiniatureTools;

public class SlideManual : ValueBehaviour
{
  public float maxSpeed = 0.5f;
  public Vector2 point0Red;
  public Vector2 point1Green;
  public bool inertia = true;
  public bool invertedValue;

  Vector3 startLocalPosition = Vector3.zero;
  Vector3 offsetToLine = Vector3.zero;

  float direction;

  bool shouldUpdateValue;

  public SendValueEvent onValueSet;

  void Awake()
  {
    if (point0Red == point1Green)
    {
      Debug.LogWarning("Both points on this slider are on the same position! That can't be right...", gameObject);
    }

    // Projects the object's own local origin onto the line to find its starting offset and its
    // initial value; an origin at the midpoint yields 0.5.
    offsetToLine = MathVector.ClosestPointOnLine(point1Green, point0Red, Vector2.zero);
    currentValue = ((Vector2)offsetToLine - point0Red).magnitude / (point1Green - point0Red).magnitude;
    if (invertedValue)
    {
      currentValue = 1f - currentValue;
    }

    startLocalPosition = transform.localPosition;
  }

  void Update()
  {
    if (shouldUpdateValue || (inertia && direction != 0))
    {
      // Direction scales the speed. With inertia it shrinks by 10% each frame and snaps to zero
      // below 0.01, so the slide coasts to a stop after input ends.
      SetSliderValue(Mathf.Clamp01(currentValue + maxSpeed * direction * Time.deltaTime));
      if (inertia)
      {
        direction *= 0.9f;
        if (Mathf.Abs(direction) < 0.01f)
        {
          direction = 0f;
        }
      }
      shouldUpdateValue = false;
    }
  }

  public void SetSliderValue(float val)
  {
    currentValue = val;
    val = invertedValue ? 1f - val : val;
    // Taking offsetToLine away makes the initial value map back to the exact starting position.
    transform.localPosition = startLocalPosition - offsetToLine + Vector3.Lerp(point0Red, point1Green, val);
    onValueSet.Invoke(currentValue);
  }

  public void ChangeValue(float direction)
  {
    shouldUpdateValue = true;
    this.direction = direction;
  }
}
