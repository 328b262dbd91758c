using UnityEngine;

/// <summary>
/// Used for interactions in which a player quick taps.
/// For holding down, see in child class.
/// Is also the base class for other TriggerBehaviours.
/// </summary>
public class TriggerSoundQuickTap : TriggerBehaviour
{
  public Sound soundOnQuickTap;

  /// <summary>
  /// When false, every PlaySound returns false, while the GameObject itself stays active.
  /// </summary>
  protected bool active = true;

  public virtual void Awake()
  {
  }

  protected virtual void CheckForEmptySounds()
  {
    if (string.IsNullOrEmpty(soundOnQuickTap.name))
    {
      Debug.LogWarning("This sound trigger has an empty name!", gameObject);
    }
  }

  public override bool TriggerQuickTap()
  {
    return PlaySound(soundOnQuickTap);
  }

  /// <summary>
  /// Returns true if the sound has been Played
  /// </summary>
  protected virtual bool PlaySound(Sound s)
  {
    // A null sound or an empty name counts as no sound, so the caller gets false and nothing
    // plays.
    if (!active || s == null || s.name == "")
    {
      return false;
    }

    SoundManager.PlaySound(s, transform.position);
    return true;
  }

  public void SetActive(bool state)
  {
    active = state;
  }
}
