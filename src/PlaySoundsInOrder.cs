/*
 * Plays one of its sounds per Play call, cycling through the array in order, either in 3D or as
 * interface sounds.
 */
using UnityEngine;

public class PlaySoundsInOrder : MonoBehaviour 
{
	public Sound[] sounds;
	private int currentSoundIndex = 0;
	[Range(0f,1f)]
	public float volume = 1;
	public bool playIn3D = true;
	[HideWhenFalse("playIn3D")]
	public bool isInteraction = false;

	void Awake()
	{
		for(int i=0;i<sounds.Length;i++) 
		{	
			sounds[i].OverrideVolume(volume);
		}
	}

	public void Play()
	{
		if(playIn3D == true)
		{
			SoundManager.PlaySound(sounds[currentSoundIndex], transform.position, isInteraction);
		}
		else 
		{
			SoundManager.PlayInterfaceSound(sounds[currentSoundIndex]);
		}
		currentSoundIndex ++ ;

		// With three sounds, successive calls play 0, 1, 2, then 0 again.
		if(currentSoundIndex >= sounds.Length)
		{
			currentSoundIndex = 0;
		}
	}
}
