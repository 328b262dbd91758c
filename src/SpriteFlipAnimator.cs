/*
 * Toggles the SpriteRenderer's flipX and/or flipY on a timer, giving a two-pose animation from one
 * sprite. OnEnable, which Play also calls, works out the interval and the optional random speed
 * and phase offsets. Update adds up time and flips each time the interval passes.
 */
using UnityEngine;

public class SpriteFlipAnimator : MonoBehaviour
{
  public bool playing = true;
  public bool flipOverX = true;
  public bool flipOverY;
  public int framesPerSecond = 4;
  public bool randomStartOffset = true;
  public bool randomSpeedOffset = true;
  float delay = 1f;
  float timer;

  SpriteRenderer spriteRenderer;

  void Awake()
  {
    spriteRenderer = GetComponent<SpriteRenderer>();
  }

  void OnEnable()
  {
    timer = 0f;
    // Values above 99 are read as a delay in hundredths of a second instead of as a rate. For
    // example, 150 gives 1.5 seconds, while 4 gives 0.25 seconds.
    if (framesPerSecond > 99)
    {
      delay = framesPerSecond / 100f;
    }
    else
    {
      delay = 1f / framesPerSecond;
    }
    if (randomSpeedOffset)
    {
      // Scales the delay by a random factor between 0.8 and 1.2.
      delay = delay * 0.8f + Random.value * 0.4f * delay;
    }

    if (randomStartOffset)
    {
      timer += Random.value * delay;
    }
  }

  void Update()
  {
    if (!playing)
    {
      return;
    }
    if (timer < delay)
    {
      timer += Time.deltaTime;
    }
    else
    {
      // Subtracting the delay instead of zeroing the timer carries leftover time into the next
      // interval.
      timer -= delay;
      Flip();
    }
  }

  public void TogglePlaying()
  {
    playing = !playing;
  }

  public void Play()
  {
    playing = true;
    OnEnable();
  }

  public void Stop()
  {
    playing = false;
  }

  public void Flip()
  {
    if (flipOverX)
    {
      spriteRenderer.flipX = !spriteRenderer.flipX;
    }
    if (flipOverY)
    {
      spriteRenderer.flipY = !spriteRenderer.flipY;
    }
  }
}
