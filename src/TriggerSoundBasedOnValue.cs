using UnityEngine;

/// <summary>
/// This component uses a "valueBehaviour" to play a sound only if the value
/// is in a certain range.
/// This makes a sound only high pitch when a draggable slider is really at the end
/// of its range, for example.
/// This makes a hard drum only play when a node is hit really hard, rather
/// than in a soft way.
/// </summary>
public class TriggerSoundBasedOnValue : TriggerSound
{
  [MinMax(-1f, 1f)]
  public Vector2 triggerRange = new Vector2(0.7f, 1f);
  public ValueBehaviour valueBehaviour;

  void Start()
  {
    if(valueBehaviour == null)
    {
      Debug.LogWarning("No ValueBehaviour was entered here.", this);
    }
  }

  /// <summary>
  /// Plays only while the linked value lies within triggerRange, with both bounds included. With
  /// 0.7–1, a value of 0.69 stays silent. A missing valueBehaviour logs a warning on every attempt.
  /// </summary>
  protected override bool PlaySound(Sound s)
  {
    if (!active || s == null || s.name == "")
    {
      return false;
    }

    if (valueBehaviour == null)
    {
      Debug.LogWarning("No ValueBehaviour was entered here.", this);
      return false;
    }

    if (valueBehaviour.currentValue < triggerRange.x ||
        valueBehaviour.currentValue > triggerRange.y)
    {
      return false;
    }

    SoundManager.PlaySound(s, transform.position);
    return true;
  }
}
