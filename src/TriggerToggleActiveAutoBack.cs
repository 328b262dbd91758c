using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class TriggerToggleActiveAutoBack : TriggerToggleActive
{
    public float minAutoBackTime = 3f;
    public float maxAutoBackTime = 6f;
    private float backTime;
    void Update()
    {
        // While the value is 1, Update calls the base toggle once the random deadline passes.
        if (currentValue == 1f && Time.time > backTime) {
            base.TriggerQuickTap();
        }
    }
    public override bool TriggerQuickTap()
    {
        // Taps are refused until the automatic switch back happens.
        if (currentValue == 1f) {
            return false;
        }
        // With min 3, max 6 and Random.value 0.5, the deadline is 4.5 s from now.
        backTime = Time.time + minAutoBackTime + (maxAutoBackTime - minAutoBackTime) * Random.value;
        return base.TriggerQuickTap();
    }
}
