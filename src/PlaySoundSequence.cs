/*
 * Plays its sounds one after another as interface sounds and then raises onSequenceEnd. A call
 * made while a sequence runs is ignored.
 */
using UnityEngine;
using System.Collections;

public class PlaySoundSequence : MonoBehaviour 
{
	public float startDelay;
	public Sound[] sounds;
	public UnityEngine.Events.UnityEvent onSequenceEnd;
	bool isPlaying;

	public void Play()
	{
		if(isPlaying == false)
		{
			StartCoroutine(PlaySequence());
		}
	}

	IEnumerator PlaySequence()
	{
		isPlaying = true;
		if(startDelay > 0)
		{
			yield return new WaitForSeconds(startDelay);
		}
		for(int i=0; i<sounds.Length; i++)
		{
			AudioClip newCip = SoundManager.PlayInterfaceSound(sounds[i]);
			// Each sound waits its clip length plus 0.1s, so clips of 2s and 3s after a 1s delay
			// end the sequence at 6.2s.
			yield return new WaitForSeconds(newCip.length + 0.1f);
		}
		onSequenceEnd.Invoke();
		isPlaying = false;
	}


}
