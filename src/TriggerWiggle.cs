using UnityEngine;
using System.Collections;

/// <summary>
/// Used for interactions in which a player quick taps.
/// Animates the object (wiggle). For example, in TriggerSpawnParticles.
/// </summary>
public class TriggerWiggle : TriggerBehaviour
{
  public float loopTime = 0.5f;
  public float wiggles = 2.5f;
  public WiggleType wiggleType;

  public enum WiggleType
  {
   Rotational,
   Directional,
   Shake
  }

  bool isWiggling = false;

  void Start()
  {
  }

  void Update()
  {
  }

  /// <summary>
  /// Called by InteractionManager. Note: if this returns false, 
  /// don't forget to add the collider to "clickableObjects" in InteractionManager!
  /// </summary>
  public override bool TriggerQuickTap()
  {
    // Taps during a running wiggle are refused, so the saved pose is never captured mid-wiggle.
    if (isWiggling)
    {
      return false;
    }

    switch (wiggleType)
    {
      case WiggleType.Rotational:
      {
        StartCoroutine(RotationalWiggle());
        break;
      }
      case WiggleType.Directional:
      {
        StartCoroutine(DirectionalWiggle());
        break;
      }
    }

    return true;
  }

  IEnumerator RotationalWiggle()
  {
    isWiggling = true;

    Quaternion orgRot = transform.rotation;
    Rotator rot = gameObject.AddComponent<Rotator>();
    rot.baseAngle = 0f;
    rot.sineAngle = 5f;
    // Each cycle takes loopTime / wiggles, for example 0.5 / 2.5 = 0.2 s. The whole wiggle lasts
    // loopTime.
    rot.loopTime = loopTime / wiggles;
    rot.clockwise = false;
      
    yield return new WaitForSeconds(loopTime);

    // Restoring the saved rotation removes whatever angle the sine had reached when it stopped.
    transform.rotation = orgRot;
    Destroy(rot);

    isWiggling = false;
  }

  IEnumerator DirectionalWiggle()
  {
    isWiggling = true;

    Vector3 orgPos = transform.position;
    MoveOnSinus sinus = gameObject.AddComponent<MoveOnSinus>();
    // Moves along angle 0 with an amplitude of 0.04 units.
    sinus.angle = 0f;
    sinus.loopTime = loopTime / wiggles;
    sinus.height = 0.04f;
    sinus.addRandomOffset = false;
      
    yield return new WaitForSeconds(loopTime);

    transform.position = orgPos;
    Destroy(sinus);

    isWiggling = false;
  }
}
