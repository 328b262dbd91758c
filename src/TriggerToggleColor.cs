using UnityEngine;
using UnityEngine.Serialization;

/// <summary>
/// This class is responsible for toggling the color of SpriteRenderers in and out.
/// Example of use: to blackout a background while something happens.
/// </summary>
public class TriggerToggleColor : TriggerBehaviour
{
  public SpriteRenderer[] spriteRenderersToToggle;
  [FormerlySerializedAs("darkOnAwake")]
  public bool darkOnStart = true;

  void Start()
  {
    if (spriteRenderersToToggle.Length == 0)
    {
      Debug.LogWarning("No SpriteRenderers to Toggle in: " + gameObject.name, gameObject);
    }

    if (darkOnStart)
    {
      currentValue = 0;
      for (int i=0; i < spriteRenderersToToggle.Length; i++)
      {
        spriteRenderersToToggle[i].color = Color.black;
      }
    }
    else
    {
      // When not starting dark, the renderer colours are left as they are.
      currentValue = 1;
    }
  }

  /// <summary>
  /// Called by InteractionManager
  /// </summary>
  public override bool TriggerQuickTap()
  {
    // Only a value of 1 gives white. The colour is replaced outright, so any earlier tint is lost.
    currentValue = currentValue == 1 ? 0 : 1; // use this for toggling only one object

    for (int i=0; i < spriteRenderersToToggle.Length; i++)
    {
      spriteRenderersToToggle[i].color = currentValue == 1 ? Color.white : Color.black;
    }

    return true;
  }
}
