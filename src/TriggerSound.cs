using UnityEngine;

/// <summary>
/// Used for interactions in which a player either quick taps, or holds down a finger.
/// For quick tap sounds, see in parent class.
/// Plays a sound when pressed, or another sound when released.
/// If the Trigger is held down for too long, the sound when released won't play.
/// You can also animate the GameObject (as in TriggerSwitch).
/// </summary>
public class TriggerSound : TriggerSoundQuickTap
{
  public Sound soundOnDown;
  public Sound soundOnUp;
  
  public override void Awake()
  {
    base.Awake();
  }

  protected override void CheckForEmptySounds()
  {
    if (string.IsNullOrEmpty(soundOnQuickTap.name)
     && string.IsNullOrEmpty(soundOnDown.name)
     && string.IsNullOrEmpty(soundOnUp.name))
    {
      Debug.LogWarning("This sound trigger doesn't have any sounds!", gameObject);
    }
  }

  /// <summary>
  /// Returns false, so nothing counts as handled, when soundOnDown has no name or the trigger is
  /// inactive.
  /// </summary>
  public override bool TriggerDown()
  {
    return PlaySound(soundOnDown);
  }

  public override bool TriggerUp()
  {
    // A controller has no quick-tap flag, so a hold longer than 0.4 s since the tap started is
    // treated as past a quick tap. Shorter presses play nothing on release.
    if (ApplicationManager.currentInputType == InputType.Controller)
    {
      if (Time.time - InteractionManager.instance.tapStartTime > 0.4f)
      {
        return PlaySound(soundOnUp); // simulate ControllerDownUp "Level2"
      }
    }
    else if (Inp.ut.firstIsPastQuickTap)
    {
      return PlaySound(soundOnUp);
    }
    return false;
  }
}
