/*
 * Extends the single-range check to two ranges, accepting values inside either one, or only values
 * outside both.
 */
using UnityEngine;

public class InteractionRequirementDual : InteractionRequirement
{

    [MinMax(-1, 1)]
    public Vector2 triggerRange2 = new Vector2(-1, -0.7f);

    public bool valueMustBeInside = true;

    public override bool IsInRange(float val)
    {
        // With the defaults, 0.85 and -0.9 pass when inside is required, while 0 passes only when
        // valueMustBeInside is false.
        if (valueMustBeInside)
            return (val >= triggerRange.x && val <= triggerRange.y) || (val >= triggerRange2.x && val <= triggerRange2.y);
        else
            return (val < triggerRange.x || val > triggerRange.y) && (val < triggerRange2.x || val > triggerRange2.y);
    }

    [InspectorButton]
    void DebugValues()
    {
        Debug.Log("Value for " + valueBehaviour.gameObject.name + ": " + valueBehaviour.GetCurrentValue());
    }
}
