/*
 * Plays a sound when the tracked value moves more than a threshold away from the last value that
 * played, or when it lands exactly on 0, 1 or -1.
 */
using UnityEngine;

public class TriggerSoundAtIntervals : TriggerSound
{
    public float triggerAtDeltaValue = 0.2f;
    public Sound soundOnInterval;
    
    protected override void CheckForEmptySounds()
    {
        if (string.IsNullOrEmpty(soundOnInterval.name))
        {
            Debug.LogWarning("This sound on interval trigger doesn't have a sound on interval!", gameObject);
        }
    }

	public void SetCurrentValue(float newCurrentValue)
    {
        // With threshold 0.2 and currentValue 0.5, a value of 0.6 does nothing and leaves 0.5
        // stored, so slow drift builds up; 0.75 plays.
        if (
                Mathf.Abs(currentValue - newCurrentValue) > triggerAtDeltaValue
            || 
                (
                       (currentValue   != 0f && newCurrentValue == 0f)
                    || (currentValue   != 1f && newCurrentValue == 1f)
                    || (currentValue   != -1f && newCurrentValue == -1f)
                )
        )
        {
            currentValue = newCurrentValue;
            // The value still updates at level-load time zero, but no sound plays.
            if (Time.timeSinceLevelLoad != 0f)
            {
                PlaySound(soundOnInterval);
            }
        }
    }
}
