/*
 * Steps a SpriteRenderer through the frames array at framesPerSecond. It can shuffle the order,
 * loop with random pauses, or stop on the last frame. OnEnable checks the frames and calls Play
 * when playing is set. Update advances currentFrame as time accumulates and calls Stop when a
 * non-looping run ends. Stop shows the remembered original sprite, no sprite, or the current
 * frame. currentValue is 1 while playing and 0 after Stop.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class SpriteSwapAnimator : ValueBehaviour
{
  public SpriteRenderer spriteRenderer;
  public bool playing = true;
  [HideWhenTrue("playing")]
  public bool setFirstFrameOnEnable = true;
  public int framesPerSecond = 2;
  public bool setOriginalSpriteOnStop;
  Sprite originalSprite;
  [HideWhenTrue("setOriginalSpriteOnStop")]
  public bool emptySpriteOnStop;
  public bool loop = true;
  [HideWhenFalse("loop")]
  public bool randomTimeBetweenLoop;
  [HideWhenFalse("randomTimeBetweenLoop")]
  public float maxTimeBetweenLoop = 2f;
  [FormerlySerializedAs("randomOrder")]
  public bool randomFrameOrder;
  float delay = 0.16f;
  public bool randomTimeOffset = true;
  [HideWhenFalse("randomFrameOrder")]
  public bool randomlyFlipX;

  public Sprite[] frames;
  int currentFrame;
  float timer;

  /// <summary>
  /// Positive values are frames per second. Negative values mean seconds per frame, so -4 returns
  /// 0.25 fps, one frame every 4 seconds.
  /// </summary>
  public float fps
  {
    get
    {
      if (framesPerSecond > 0)
      {
        return framesPerSecond;
      }
      else
      {
        return 1f / -framesPerSecond;
      }
    }
  }

  void OnEnable()
  {
    // Disables the component when the array is missing, empty or entirely null, so later code does
    // not index an empty array.
    if (!AnimatorHasFrames())
    {
      Debug.Log("Empty spritesheet animator here!", gameObject);
      enabled = false;
      return;
    }
    if (spriteRenderer == null)
    {
      spriteRenderer = GetComponent<SpriteRenderer>();
    }
    if (setOriginalSpriteOnStop)
    {
      // Captured on each enable, before Play replaces the sprite.
      originalSprite = spriteRenderer.sprite;
    }
    if (randomFrameOrder)
    {
      ShuffleSprites();
    }
    if (playing)
    {
      Play();
    }
    if (!playing && setFirstFrameOnEnable)
    {
      // When not playing, shows whichever frame index was kept, which is 0 on the first enable.
      spriteRenderer.sprite = frames[currentFrame];
    }
  }

  public void Stop()
  {
    playing = false;
    currentValue = 0;
    if (setOriginalSpriteOnStop)
    {
      spriteRenderer.sprite = originalSprite;
    }
    else if (emptySpriteOnStop)
    {
      spriteRenderer.sprite = null;
    }
    else
    {
      spriteRenderer.sprite = frames[currentFrame];
    }
  }

  public void ResetToFirstFrame()
  {
    spriteRenderer.sprite = frames[0];
  }

  public void Play()
  {
    if (!AnimatorHasFrames())
    {
      Debug.Log("Empty spritesheet animator here!", gameObject);
      enabled = false;
      return;
    }
    delay = 1f / fps;
    if (randomTimeOffset)
    {
      // A random starting phase within one frame keeps several animators out of step.
      timer = Random.value * delay;
    }
    else
    {
      timer = 0;
    }
    currentFrame = 0;
    currentValue = 1f;
    playing = true;
    // If the first frame matches the original sprite, it is skipped so starting is visible, unless
    // it is the only frame.
    if (setOriginalSpriteOnStop && frames.Length > 1 && frames[currentFrame] == originalSprite)
    {
      currentFrame = 1;
    }
    spriteRenderer.sprite = frames[currentFrame];
  }

  public void TogglePlay()
  {
    if (playing)
    {
      Stop();
    }
    else
    {
      Play();
    }
  }

  public void PlayWithDelay(float playDelay)
  {
    Play();
    // The negative timer makes Update count up from -playDelay, so the first frame is held
    // playDelay seconds longer.
    timer = -playDelay;
  }

  public void GoToFrame(int frame)
  {
    if (frame >= frames.Length || frame < 0)
    {
      Debug.LogError("Can't set the frame to an index that's higher than the max!", gameObject);
      return;
    }
    currentFrame = frame;
    spriteRenderer.sprite = frames[currentFrame];
  }

  public void NextFrame()
  {
    // On a non-looping array, stepping past the end resets the index to 0 but returns without
    // changing the sprite.
    currentFrame++;
    if (currentFrame >= frames.Length)
    {
      currentFrame = 0;
      if (!loop)
      {
        return;
      }
      if (randomFrameOrder)
      {
        ShuffleSprites();
      }
    }
    spriteRenderer.sprite = frames[currentFrame];
  }

  void ShuffleSprites()
  {
    // Fisher-Yates shuffle hurray http://wiki.unity3d.com/index.php/Fisher-Yates_Shuffle
    Sprite lastSprite = frames[frames.Length - 1];
    // Reshuffles while the previous last frame lands first, so a looping shuffle does not show the
    // same sprite twice in a row. The length check skips single-frame arrays, and the Exists check
    // ends the loop when every frame is that same sprite.
    do
    {
      for (int i = 0; i < frames.Length; i++)
      {
        // Each slot swaps with a random slot from itself to the end, leaving every order equally
        // likely.
        int swapIndex = Random.Range(i, frames.Length);
        Sprite spriteSwap = frames[swapIndex];
        frames[swapIndex] = frames[i];
        frames[i] = spriteSwap;
      }
    } while (frames.Length > 1 && frames[0] == lastSprite && System.Array.Exists(frames, frame => frame != lastSprite));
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
      timer -= delay;
      currentFrame++;
      if (currentFrame >= frames.Length)
      {
        if (randomFrameOrder)
        {
          ShuffleSprites();
        }
        if (loop)
        {
          currentFrame = 0;
          if (randomTimeBetweenLoop)
          {
            // Pushes the timer below zero by up to maxTimeBetweenLoop seconds, adding a pause
            // before frame 0 shows again.
            timer -= Random.value * maxTimeBetweenLoop;
          }
        }
        else
        {
          // Parks on the last frame before Stop, so Stop's default branch shows that frame.
          currentFrame = frames.Length - 1;
          Stop();
          return;
        }
      }

      spriteRenderer.sprite = frames[currentFrame];

      if (randomlyFlipX)
      {
        spriteRenderer.flipX = Random.value > 0.5f ? true : false;
      }
    }
  }

  bool AnimatorHasFrames()
  {
    if (frames == null || frames.Length == 0)
    {
      return false;
    }

    bool hasSprites = false;
    for (int i = 0; i < frames.Length; i++)
    {
      if (frames[i] != null)
      {
        hasSprites = true;
        break;
      }
    }
    if (!hasSprites)
    {
      return false;
    }
    return true;
  }

  public void Empty()
  {
    Stop();
    spriteRenderer.sprite = null;
  }

  public void SetLoop(bool l)
  {
    loop = l;
  }

  /// <summary>
  /// Unity calls Reset in the editor when the component is added or reset. It seeds frames with the
  /// renderer's current sprite.
  /// </summary>
  void Reset()
  {
    spriteRenderer = GetComponent<SpriteRenderer>();
    frames = new Sprite[] { GetComponent<SpriteRenderer>().sprite };
  }
}
