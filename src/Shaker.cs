/*
 * Jitters the transform's local position around its starting point in steps, framesPerSecond times
 * a second. Each step picks a random offset inside shakeIntensity, scaled by currentValue and
 * centred on the start position.
 */
using UnityEngine;
using MiniatureTools;

public class Shaker : ValueBehaviour
{
  public Vector2 shakeIntensity = new Vector2(0.01f, 0.01f);
  public int framesPerSecond = 15;
  float spf = 0.16f;

  Vector3 startPosition;

  float timer;

  Transform myTransform;

  void Start()
  {
    myTransform = transform;
    startPosition = myTransform.localPosition;
    spf = 1f / framesPerSecond;
    currentValue = 1f;
    // Gives each shaker a random starting phase, so several shakers do not step in sync.
    timer += Random.value * spf;
  }

  void Update()
  {
    if (timer < spf)
    {
      timer += Time.deltaTime;
      return;
    }
    if (timer > spf)
    {
      timer -= spf;
      // Subtracting half the intensity centres the random range. For example, an intensity of 0.01
      // at currentValue 1 gives offsets from -0.005 to 0.005 on each axis.
      myTransform.localPosition = startPosition - (Vector3)shakeIntensity * 0.5f * currentValue + new Vector3(
        Random.value * shakeIntensity.x * currentValue,
        Random.value * shakeIntensity.y * currentValue,
        0f
      );
    }
  }

  public void SetShakeIntensity(float val)
  {
    currentValue = val;
  }
}
