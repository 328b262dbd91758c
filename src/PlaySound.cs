/*
 * Plays one Sound on request, either positioned in the world or as an interface sound, after Awake
 * has applied the inspector volume to it once.
 */
using UnityEngine;

public class PlaySound : MonoBehaviour 
{
	public Sound sound;
	[Range(0f,1f)]
	public float volume = 1;
	public bool playIn3D = true;
	[HideWhenFalse("playIn3D")]
	public bool isInteraction = false;

	void Awake()
	{
		sound.OverrideVolume(volume);
	}

	public void Play()
	{
		if(playIn3D == true)
		{
			SoundManager.PlaySound(sound, transform.position, isInteraction);
		}
		else 
		{
			SoundManager.PlayInterfaceSound(sound);
		}
	}
}
