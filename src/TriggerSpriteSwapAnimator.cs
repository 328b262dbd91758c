/*
 * On a quick tap, toggles each listed SpriteSwapAnimator: playing ones stop and idle ones start.
 * Each change fires its UnityEvent and sets currentValue to 0 or 1. Flags can limit this to the
 * first successful tap, or to starting animators only.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class TriggerSpriteSwapAnimator : TriggerBehaviour
{
    public SpriteSwapAnimator[] animators;

    
    /// <summary>
    /// Older serialized names map onto this field, so saved scenes keep their value.
    /// </summary>
    [FormerlySerializedAs("loop")] [FormerlySerializedAs("toggle")] [FormerlySerializedAs("triggerOnce")]
    public bool triggerMultipleTimes = true;
    public bool onlyTriggerWhenStopped;

    private bool triggered = false;

    public UnityEvent onAnimatorStart;
    public UnityEvent onAnimatorStopped;

    public override bool TriggerQuickTap()
    {
        if (!triggerMultipleTimes && triggered)
        {
            return false;
        }

        bool triggeredSomething = false;

        foreach(SpriteSwapAnimator animator in animators)
        {
            // With onlyTriggerWhenStopped set, a playing animator is skipped and does not count as
            // triggered.
            if (animator.playing && !onlyTriggerWhenStopped)
            {
                animator.Stop();
                onAnimatorStopped.Invoke();
                // When animators are in mixed states, currentValue ends up matching the last one
                // changed.
                currentValue = 0;
                triggered = true;
                
                triggeredSomething = true;

            }
            else if (!animator.playing)
            {
                onAnimatorStart.Invoke();
                animator.Play();
                currentValue = 1;
                triggered = true;
                
                triggeredSomething = true;
            }
        }

        // Returns false when nothing changed, for example with an empty array or a blocked repeat
        // tap.
        return triggeredSomething;
    }

}
