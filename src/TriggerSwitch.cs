using UnityEngine;

/// <summary>
/// Used for interactions in which a player quick taps (instead of holding down a finger).
/// Example of use: a draggable switch, a toggle button, an "activate gravity" button.
/// This script does not do any animation! You are responsible for animating (rotating, moving) the drawn sprites, etc.
/// Tip: Duplicate this script to make your own triggers for your own project.
/// </summary>
public class TriggerSwitch : TriggerBehaviour
{
  public ValueBehaviour.SendValueEvent valueEvents;

  void Start()
  {
    // Sent once at start so listeners match the initial value.
    valueEvents.Invoke(currentValue);
  }

  /// <summary>
  /// Called by InteractionManager.
  /// Simple TriggerBehaviours like this one can usually skip over
  /// the TriggerDown call and go straight to TriggerQuickTap or TriggerUp.
  /// </summary>
  public override bool TriggerQuickTap()
  {
    // Any value other than exactly 1, including a fraction, turns into 1.
    currentValue = currentValue == 1 ? 0 : 1;
    valueEvents.Invoke(currentValue);
    return true;
  }
}
