/*
 * Keeps a looping ambient source playing while the trigger is held. A press enables it and fades
 * it in over 0.2 s, and a release fades it out. Either edge can also play a one-shot sound at the
 * object's position.
 */
using UnityEngine;

public class TriggerSoundWhileHolding : TriggerSound
{
    public AmbientSource ambientToEnable;

    void Start()
    {
        // A nonzero gap between plays means the ambient does not loop steadily while held.
        if (ambientToEnable.maxTimeBetweenPlays != 0f)
        {
            Debug.LogWarning("The ambient source this enables doesn't loop, giving this soundtrigger weird behaviour.", ambientToEnable.gameObject);
        }
        // Start disables the ambient so it stays silent until the first press.
        ambientToEnable.enabled = false;
    }

    protected override void CheckForEmptySounds()
    {
		if (!ambientToEnable)
        {
            Debug.LogWarning("This sound trigger doesn't have any sounds!", gameObject);
        }    
    }

    public override bool TriggerDown()
    {
        ambientToEnable.enabled = true;
        ambientToEnable.FadeIn(0.2f);
        if (soundOnDown.name != string.Empty)
        {
            soundOnDown.PlayInWorld(transform.position);
        }
        return true;
    }

    public override bool TriggerUp()
    {
        // The source stays enabled after the fade-out, and the next press fades it in again.
        ambientToEnable.FadeOutToZeroInTime(0.2f);
        if (soundOnUp.name != string.Empty)
        {
            soundOnUp.PlayInWorld(transform.position);
        }
        return true;
    }
}
