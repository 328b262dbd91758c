/*
 * Turns the transform about its local Z axis in one of two automatic modes. With sineAngle at 0 it
 * spins continuously, one full turn per loopTime seconds. Otherwise it swings back and forth
 * around baseAngle with a sine wave whose total sweep is sineAngle, and it reports the phase in
 * currentValue. When automatic is off, SetRotation drives the same swing from an outside 0..1
 * value. Awake caches the starting local rotation, and both swing paths build their result from
 * it.
 */
using UnityEngine;
using UnityEngine.Events;
using MiniatureTools;

public class Rotator : ValueBehaviour
{
  public bool automatic = true;
  [HideWhenFalse("automatic")]
  public bool clockwise = true;
  [HideWhenFalse("automatic")]
  public float loopTime = 1f;
  [HideWhenFalse("automatic")]
  public bool offsetByPi;
  [HideWhenFalse("automatic")]
  public bool randomOffsetLoopTime;

  [Range(0f, 360f)]
  public float spriteAngle;
  [Range(0f, 360f)]
  public float sineAngle;
  [Range(0f, 360f)]
  public float baseAngle;
  float speed = 1f;
  float rotationT;

  Transform myTransform;
  Quaternion originalRotation;

  void Awake()
  {
    myTransform = transform;
    originalRotation = myTransform.localRotation;
  }

  void Start()
  {
    if (randomOffsetLoopTime)
    {
      // Changes the period by up to 30% either way.
      loopTime *= Random.Range(0.7f, 1.3f);
    }
    if (offsetByPi)
    {
      // Starts the swing half a cycle ahead, so two otherwise equal rotators move in opposition.
      rotationT += Mathf.PI;
    }
  }

  void Update()
  {
    if (automatic && loopTime > 0)
    {
      if (sineAngle == 0)
      {
        // The rate is 360/loopTime degrees per second, negated when clockwise; for example,
        // loopTime 2 gives 180 degrees per second.
        myTransform.Rotate(Vector3.forward, (clockwise ? -1 : 1) * (1f / loopTime * 360f) * Time.deltaTime * speed);
      }
      else
      {
        // The phase advances 2π every loopTime seconds and is wrapped back into 0..2π.
        // currentValue exposes this phase as a fraction from 0 to 1.
        rotationT += Time.deltaTime * (1f / loopTime * Mathf.PI * 2f) * speed;
        if (rotationT > Mathf.PI * 2f)
        {
          rotationT -= Mathf.PI * 2f;
        }
        currentValue = rotationT / (Mathf.PI * 2f);
        // The angle is the offset from the sprite's drawn angle to baseAngle, mirrored when
        // clockwise, plus half of sineAngle times the sine. For example, sineAngle 60 swings ±30
        // degrees around that offset.
        float angleDiff = (baseAngle - spriteAngle) * (clockwise ? -1f : 1f) + sineAngle * (Mathf.Sin(rotationT) / 2f);
        myTransform.localRotation = originalRotation * Quaternion.AngleAxis(angleDiff, Vector3.forward);
      }
    }
  }

  public void SetAutomatic(bool a)
  {
    automatic = a;
  }

  public void ToggleAutomatic()
  {
    automatic = !automatic;
  }

  public void SetLoopTime(float val)
  {
    loopTime = val;
  }

  public void SetSpeed(float val)
  {
    speed = val;
  }

  public void SetSineAngle(float val)
  {
    sineAngle = val;
  }

  public void SetRotationInverse(float val)
  {
    // Mirrors the input, so 0 and 1 swap ends of the swing.
    SetRotation(1f - val);
  }

  public void SetRotation(float val)
  {
    currentValue = val;
    // Maps val linearly across the swing. A value of 0.5 lands on -baseAngle, and 0 or 1 lands
    // sineAngle/2 to either side; for example, sineAngle 90 with val 1 gives -baseAngle + 45.
    myTransform.localRotation = originalRotation * Quaternion.AngleAxis(-baseAngle + (currentValue - 0.5f) * sineAngle, Vector3.forward);
  }

  private void OnDrawGizmosSelected()
  {
    // A continuous spin is shown only as a sphere. Otherwise the lines show spriteAngle in yellow,
    // baseAngle in blue and the two swing limits in cyan.
    if (automatic && sineAngle == 0)
    {
      Gizmos.color = Color.cyan;
      Gizmos.DrawWireSphere(transform.position, 0.2f);
      return;
    }
    Gizmos.color = Color.yellow;
    Gizmos.DrawLine(transform.position, transform.position + MathVector.ToVector3(spriteAngle) * 0.5f);
    Gizmos.color = Color.blue;
    Gizmos.DrawLine(transform.position, transform.position + MathVector.ToVector3(baseAngle) * 0.5f);
    Gizmos.color = Color.cyan;
    Gizmos.DrawLine(transform.position, transform.position + MathVector.ToVector3(baseAngle + sineAngle * 0.5f) * 0.35f);
    Gizmos.DrawLine(transform.position, transform.position + MathVector.ToVector3(baseAngle - sineAngle * 0.5f) * 0.35f);
  }
}
