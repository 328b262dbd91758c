/*
 * Each quick tap advances to the next sprite, shows it and sets currentValue to the index over the
 * last index. Reaching the last sprite invokes onEnd at the end of that frame, and the loop and
 * shuffle options decide what happens after it.
 */
using UnityEngine;

/// <summary>
/// Swaps the current sprite
/// One interaction will move forth by one sprite in the Sprites array.
/// </summary>
public class TriggerSpriteSwap : TriggerBehaviour
{
  public bool loop = true;
  public SpriteRenderer spriteRenderer;
  public Sprite[] sprites;
  public bool randomSpriteOrder;

  int currentSpriteId = 0;

  public UnityEngine.Events.UnityEvent onEnd;
  bool onEndActivated;

  void Start()
  {
    if(spriteRenderer == null)
    {
      spriteRenderer = GetComponent<SpriteRenderer>();
    }

    if(spriteRenderer == null)
    {
      Transform spriteTransform = transform.Find("Generated-SpriteRenderer");
      if(spriteTransform)
      {
        spriteRenderer = spriteTransform.GetComponent<SpriteRenderer>();
      }
    }

    if(spriteRenderer == null)
    {
      Debug.LogWarning("Missing SpriteRenderer for this TriggerSpriteSwap", gameObject);
    }

    if(randomSpriteOrder)
    {
      ShuffleSprites();
    }
  }

  /// <summary>
  /// Swaps every slot with a random slot from itself to the end, giving each order of the sprites
  /// an equal chance.
  /// </summary>
  void ShuffleSprites()
  {
    for(int i=0; i < sprites.Length; i++) 
    {
      int rnd = Random.Range(i, sprites.Length);
      Sprite temp = sprites[rnd];
      sprites[rnd] = sprites[i];
      sprites[i] = temp;
    }
  }

  public void ResetToFirstFrame()
  {
    currentSpriteId = 0;
    spriteRenderer.sprite = sprites[currentSpriteId];

    // With 5 sprites, index 2 gives 2 / 4 = 0.5.
    currentValue = currentSpriteId / (float)(sprites.Length - 1); // 0 - 1
    onEndActivated = false;
  }
  
  /// <summary>
  /// Exposed for manual triggering, for Unity Events.
  /// </summary>
  public void Trigger()
  {
    TriggerQuickTap();
  }

  /// <summary>
  /// Triggered by InteractionManager
  /// </summary>
  public override bool TriggerQuickTap()
  {
    currentSpriteId++;

    if(loop)
    {
      // With loop, onEnd fires on every arrival at the last sprite; stepping past it wraps to 0
      // and reshuffles when random order is on.
      if(currentSpriteId == sprites.Length - 1)
      {
        StartCoroutine(WaitAndInvokeAfterFrameEnd());
      }

      if(currentSpriteId >= sprites.Length)
      {
        currentSpriteId = 0;
        if(randomSpriteOrder)
        {
          ShuffleSprites();
        }
      }
    }
    else
    {
      // Without loop, onEnd fires only once until ResetToFirstFrame clears the flag, and taps past
      // the end return false and leave the sprite as it is.
      if(currentSpriteId == sprites.Length - 1)
      {
        if(!onEndActivated)
        {
          onEndActivated = true;
          StartCoroutine(WaitAndInvokeAfterFrameEnd());
        }
      }
      else if(currentSpriteId >= sprites.Length)
      {
        return false;
      }
    }

    spriteRenderer.sprite = sprites[currentSpriteId];
    currentValue = currentSpriteId / (float)(sprites.Length - 1); // 0 - 1
    return true;
  }

  System.Collections.IEnumerator WaitAndInvokeAfterFrameEnd()
  {
    // Waiting for the end of the frame lets listeners see the new sprite and this frame's other
    // updates.
    yield return new WaitForEndOfFrame();

    onEnd.Invoke();
  }
}
