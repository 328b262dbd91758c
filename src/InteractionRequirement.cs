/*
 * Gates every TriggerBehaviour on its GameObject on a value from a ValueBehaviour falling inside
 * triggerRange. It registers itself with those triggers in Start, and IsMet is the check they can
 * query.
 */
using UnityEngine;

public class InteractionRequirement : MonoBehaviour
{
    public ValueBehaviour valueBehaviour;
    
    [MinMax(-1, 1)]
    public Vector2 triggerRange = new Vector2(0.7f, 1);

    void Start()
    {
        if(valueBehaviour == null)
            Debug.LogWarning("Missing valuebehaviour for InteractionRequirement - " + name, this);

        // Registration happens once in Start, so triggers added later never see this requirement.
        var triggers = gameObject.GetComponents<TriggerBehaviour>();

        for (int i = 0; i < triggers.Length; i++)
        {
            triggers[i].requirements.Add(this);
        }
    }

    [InspectorButton]
    void DebugValues()
    {
        Debug.Log("Value for " + valueBehaviour.gameObject.name + ": " + valueBehaviour.GetCurrentValue());
    }
    public bool IsMet()
    {
        // With no value source the requirement always counts as met.
        if (valueBehaviour == null)
            return true;

        return IsInRange(valueBehaviour.GetCurrentValue());
    }

    public virtual bool IsInRange(float val)
    {
        // Bounds are inclusive: with the default 0.7 to 1, a value of 0.8 passes and 0.5 fails.
        return (val >= triggerRange.x && val <= triggerRange.y);
    }

    public void Remove()
    {
        Destroy(this);
    }
}
