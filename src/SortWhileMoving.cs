/*
 * Sets the sorting order of this sprite, or of its Character, every LateUpdate. With no
 * relativeToRenderers it hands the job to the LevelTools depth sorting. With a list, it looks only
 * at the listed renderers that overlap it. It then places itself just below the lowest of them
 * when relativePush is set, or just above the highest otherwise. Any CharacterWalker on the object
 * is notified through OnSort after each pass.
 */
using UnityEngine;
using MiniatureTools;

public class SortWhileMoving : MonoBehaviour
{
  [Header("Optional:")]
  public SpriteRenderer[] relativeToRenderers;
  public bool relativePush;

  int tmpSortOrder = int.MaxValue;

  SpriteRenderer spriteRenderer;
  Character character;
  CharacterWalker walker;

  SpriteRenderer[] tmpOverlappingRenderers;

  void Start()
  {
    spriteRenderer = GetComponent<SpriteRenderer>();
    character = GetComponent<Character>();
    walker = GetComponent<CharacterWalker>();
  }

  public void SetRenderers(SpriteRenderer[] renderers, bool push)
  {
    relativeToRenderers = renderers;
    relativePush = push;
  }

  void LateUpdate()
  {
    if (relativeToRenderers.Length > 0)
    {
      // Starts at an extreme value, so the first overlapping renderer's order replaces it.
      tmpSortOrder = (relativePush ? int.MaxValue : int.MinValue + 1);
      if (character != null)
      {
        tmpOverlappingRenderers = LevelTools.GetOverlappingSprites(character, relativeToRenderers);
      }
      else
      {
        tmpOverlappingRenderers = LevelTools.GetOverlappingSprites(spriteRenderer, relativeToRenderers);
      }
      for (int i = 0; i < tmpOverlappingRenderers.Length; i++)
      {
        if ((relativePush && tmpOverlappingRenderers[i].sortingOrder <= tmpSortOrder) || (!relativePush && tmpOverlappingRenderers[i].sortingOrder >= tmpSortOrder))
        {
          tmpSortOrder = tmpOverlappingRenderers[i].sortingOrder;
        }
      }

      // If the value is still at its starting extreme, nothing overlapped, and the current order
      // is left alone this frame.
      if (tmpSortOrder != int.MaxValue && tmpSortOrder != int.MinValue + 1)
      {
        if (character != null)
        {
          // Characters are pushed 5 below the lowest overlap, while plain sprites are pushed only
          // 1 below. For example, a lowest overlap of 10 gives 5 for a character and 9 for a
          // sprite, and a highest overlap of 10 gives 11 when not pushing.
          LevelTools.SetCharacterSortOrder(character, relativePush ? tmpSortOrder - 5 : tmpSortOrder + 1);
        }
        else
        {
          spriteRenderer.sortingOrder = relativePush ? tmpSortOrder - 1 : tmpSortOrder + 1;
        }
      }
    }
    else
    {
      if (character != null)
      {
        LevelTools.SortCharacterDepth(character);
      }
      else
      {
        LevelTools.SortDepth(spriteRenderer);
      }
    }

    if (walker != null)
    {
      walker.OnSort();
    }
  }
}
