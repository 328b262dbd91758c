/*
 * Fades an AmbientSource in while this object moves and out when it stops, with optional one-shot
 * sounds at each start and stop.
 */
using UnityEngine;

public class PlaySoundOnMovement : MonoBehaviour 
{
	// reference to the source to control volume
	public AmbientSource ambientSource;
	public Sound soundOnMovementStart;
	public Sound soundOnMovementStop;
	
	Vector3 lastPosition;
	bool shouldPlay;
	float lastPlayTime;
	

	void Start () 
	{
		lastPosition = transform.position;
		ambientSource.gameObject.SetActive(false);
	}

	void Update () 
	{
		// Unity's Vector3 comparison ignores differences below about 1e-5, so very small moves
		// count as standing still.
		if(transform.position != lastPosition)
		{
			lastPosition = transform.position;
			if(shouldPlay == false)
			{
				shouldPlay = true;
				ambientSource.gameObject.SetActive(true);
				ambientSource.FadeIn(0.2f);
				if(soundOnMovementStart.name != string.Empty)
				{
					// The start and stop one-shots share lastPlayTime, so either one is skipped if
					// a one-shot played less than 0.2 seconds ago.
					if(Time.time > lastPlayTime + 0.2f)
					{
						lastPlayTime = Time.time;
						soundOnMovementStart.PlayInWorld(transform.position);
					}
				}
			}
		}
		else
		{
			if(shouldPlay)
			{
				shouldPlay = false;
				ambientSource.FadeOutToZeroInTime(0.2f);
				if(soundOnMovementStop.name != string.Empty)
				{
					if(Time.time > lastPlayTime + 0.2f)
					{
						lastPlayTime = Time.time;
						soundOnMovementStop.PlayInWorld(transform.position);
					}
				}
			}			
		}
	}
}
