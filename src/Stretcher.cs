/*
 * Scales the transform along its local Y axis between smallest and largest. In automatic mode,
 * currentValue cycles from 0 to 1 every loopTime seconds and a sine turns it into the scale,
 * giving a smooth pulse. Otherwise ChangeSize drives Y directly at one unit per stretchTime
 * seconds, clamped to the range, and inertia can let the motion fade out. SetScale jumps straight
 * to a linear point between the two ends.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using MiniatureTools;

public class Stretcher : ValueBehaviour
{
  public bool automatic = true;
  [HideWhenFalse("automatic")]
  public float loopTime = 2f;
  float multiplier = 1f;
  [HideWhenTrue("automatic")]
  public bool inertia;
  [HideWhenTrue("automatic")]
  public float stretchTime = 2f;
  bool shouldUpdateValue;
  float direction;

  [Range(0f, 1f)]
  public float offset;
  public bool randomOffset;

  public float smallest = 1f;
  public float largest = 2f;

  Vector3 lowest;
  Vector3 highest;

  Transform myTransform;

  void Awake()
  {
    myTransform = transform;
    // X and Z are fixed from the scale at Awake; only Y changes.
    lowest = new Vector3(myTransform.localScale.x, smallest, myTransform.localScale.z);
    highest = new Vector3(myTransform.localScale.x, largest, myTransform.localScale.z);
  }

  void Start()
  {
    if (automatic)
    {
      // An explicit offset takes priority over randomOffset.
      if (offset > 0)
      {
        currentValue = offset;
      }
      else if (randomOffset)
      {
        currentValue = Random.value;
      }
      // The sine maps the phase onto 0..1. A phase of 0 gives the midpoint, 0.25 gives largest and
      // 0.75 gives smallest.
      myTransform.localScale = Vector3.Lerp(lowest, highest, (Mathf.Sin(currentValue * Mathf.PI * 2)+1)/2);
    }
  }

  void Update()
  {
    if (automatic)
    {
      // multiplier, set by SetMultiplier, scales how fast the cycle runs.
      currentValue += Time.deltaTime * (1f / loopTime) * multiplier;
      if (currentValue > 1f)
      {
        currentValue -= 1f;
      }
      myTransform.localScale = Vector3.Lerp(lowest, highest, (Mathf.Sin(currentValue * Mathf.PI * 2) + 1) / 2);
    }
    else if (shouldUpdateValue || (inertia && direction != 0))
    {
      Vector3 currentScale = myTransform.localScale;
      // The value is read from the scale before this frame's change, so it trails the actual scale
      // by one frame.
      currentValue = (currentScale.y - smallest) / (largest - smallest);
      myTransform.localScale = new Vector3(
        currentScale.x,
        Mathf.Clamp(currentScale.y + (direction * (1f / stretchTime) * Time.deltaTime), smallest, largest),
        currentScale.z
      );
      // Inertia decays the direction by 10% each frame and snaps it to zero below 0.01.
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

  public void SetScale(float scale)
  {
    myTransform.localScale = Vector3.Lerp(lowest, highest, scale);
    currentValue = scale;
  }

  public void ChangeSize(float direction)
  {
    this.direction = direction;
    shouldUpdateValue = true;
  }

  public void SetMultiplier(float mult)
  {
    multiplier = mult;
  }
}
