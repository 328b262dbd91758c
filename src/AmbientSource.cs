/*
 * Plays a Sound's clips through the attached AudioSource: with maxTimeBetweenPlays at zero one
 * clip loops nonstop, otherwise Update plays a clip after the previous one ends plus a random
 * wait. Awake caches the source's starting volume and pitch as the base for randomizing and
 * fading, and Start fetches the clips, so continuous play begins there. SetDistanceMute stops the
 * source and resumes it through OnDisable and OnEnable.
 */
using UnityEngine;
using System.Collections;
using MiniatureTools;

[RequireComponent(typeof(AudioSource))]
public class AmbientSource : MonoBehaviour 
{

	public Sound sound;

	public float maxTimeBetweenPlays = 5f;

	public bool randomizeVolume;
	[HideWhenFalse("randomizeVolume")]
	public float maxVolumeOffset = 0.2f;
	float originalVolume;

	public bool randomizePitch;
	[HideWhenFalse("randomizePitch")]
	public float maxPitchOffset = 0.1f;
	float originalPitch;

	AudioSource source;
	AudioClip[] clips;

	float nextPlayTime;
	int currentClipId;

	bool isFadingVolume;
	bool isFadingPitch;
	Coroutine volumeFade, pitchFade;

	public bool disregardDistanceMuting;
	bool distanceMuted = false;
	[System.NonSerialized]
	public float sourceMaxDistanceSqrd = 1f;
	[System.NonSerialized]
	public int distanceMuteCheckFrame = 0;
	static int nextDistanceMuteCheckFrame = 0;

	void Awake()
	{
		source = GetComponent<AudioSource>();
		source.playOnAwake = false;
		// These starting values centre the random ranges in PlaySource and are the targets of
		// FadeIn and SetVolumeMultipier.
		originalVolume = source.volume;
		originalPitch = source.pitch;
		transform.position = transform.position.SetZ(-10);

		if(string.IsNullOrEmpty(sound.name))
		{
			Debug.LogError("This ambient source doesn't have a sound name: " + gameObject.name, gameObject);
			enabled = false;
		}

		if(source.outputAudioMixerGroup == null)
		{
			Debug.LogError("This ambient source is missing an audio group: " + name, gameObject);
			enabled = false;
		}

		if(disregardDistanceMuting == false)
		{
			sourceMaxDistanceSqrd = (source.maxDistance * source.maxDistance);
			// Sources that register one after another get 0, 1, 2, 0, 1 and so on, because the
			// shared counter wraps to -1 before the increment.
			distanceMuteCheckFrame = nextDistanceMuteCheckFrame;
			if(nextDistanceMuteCheckFrame >= 2)
			{
				nextDistanceMuteCheckFrame = -1;
			}
			nextDistanceMuteCheckFrame ++ ;
			SoundManager.RegisterAmbientSource(this, true);
		}

		source.loop = (maxTimeBetweenPlays == 0);
	}

	void OnEnable()
	{
		if(maxTimeBetweenPlays > 0)
		{
			nextPlayTime = Time.time + Random.value * maxTimeBetweenPlays;
		}
		// Before Start, clips is null, so nothing plays here on the first enable and Start begins
		// continuous play instead.
		if(maxTimeBetweenPlays == 0 && clips != null)
		{
			PlaySource();
		}
	}

	void OnDisable()
	{
		source.Stop();
		source.enabled = false;
	}

	// Use this for initialization
	void Start () 
	{
		clips = SoundManager.GetAllClips(sound);
		if(clips == null || clips.Length == 0)
		{
			Debug.LogError("This ambient source doesn't have any audio clips!", gameObject);
			enabled = false;
			return;
		}
		if(sound.playAny == false)
		{
			// Update only changes currentClipId when playAny is set, so without it only the first
			// clip is ever used.
			source.clip = clips[currentClipId];
		}
		else if(maxTimeBetweenPlays == 0)
		{
			currentClipId = Random.Range(0, clips.Length);
			source.clip = clips[currentClipId];
		}
		if(maxTimeBetweenPlays == 0)
		{
			if(CameraControls.instance != null)
			{
				SoundManager.CheckDistanceMuteAmbientSource(this);
			}
			PlaySource();
		}

	}
	
	// Update is called once per frame
	void Update () 
	{
		if(distanceMuted == true)
		{
			return;
		}
		if(maxTimeBetweenPlays > 0)
		{
			if(Time.time > nextPlayTime)
			{
				if(sound.playAny == true)
				{
					int lastClipId = currentClipId;
					// With one clip the redraw loop could never exit. With three clips and clip 1
					// just played, draws repeat until they give 0 or 2.
					if(clips.Length >= 2)
					{
						while(lastClipId == currentClipId)
						{
							currentClipId = Random.Range(0, clips.Length);
						}
					}
					source.clip = clips[currentClipId];
				}
				PlaySource();
				// The wait counts from the start of this clip: a 3-second clip with
				// maxTimeBetweenPlays 5 plays again 3 to 8 seconds later.
				nextPlayTime = Time.time + clips[currentClipId].length + Random.value * maxTimeBetweenPlays;
			}			
		}

	}

	void PlaySource()
	{
		if(distanceMuted == true)
		{
			return;
		}
		if(source.isPlaying == true)
		{
			return;
		}
		if(randomizeVolume == true)
		{
			if(isFadingVolume == false)
			{
				// The range is the original value plus or minus the offset, so 0.8 with 0.2 gives
				// 0.6 to 1.0. It is skipped during a fade so the fade keeps control.
				source.volume = originalVolume - maxVolumeOffset + Random.value * maxVolumeOffset * 2;
			}
		}
		if(randomizePitch == true)
		{
			if(isFadingPitch == false)
			{
				source.pitch = originalPitch - maxPitchOffset + Random.value * maxPitchOffset * 2;
			}
		}
		source.enabled = true;
		source.Play();
		if(maxTimeBetweenPlays == 0)
		{
			// The loop begins at a random sample rather than at its start.
			source.timeSamples = Random.Range(0, source.clip.samples);
		}

	}

	public void FadeIn(float fadeTime = 1)
	{
		if(volumeFade != null) StopCoroutine(volumeFade);
		volumeFade = StartCoroutine(FadeVolume(originalVolume, fadeTime));
	}

	public void FadeOutToZeroInTime(float fadeTime = 1)
	{
		if(volumeFade != null) StopCoroutine(volumeFade);
		volumeFade = StartCoroutine(FadeVolume(0, fadeTime));
	}

	public void FadeOutInHalfASecondToVolume(float volume)
	{
		if(volumeFade != null) StopCoroutine(volumeFade);
		volumeFade = StartCoroutine(FadeVolume(volume, 0.5f));
	}

	IEnumerator FadeVolume(float endVolume, float fadeTime)
	{
		isFadingVolume = true;
		float startVolume = source.volume;
		float startTime = Time.time;
		// Mathf.Lerp clamps its factor to 1, so once fadeTime has passed the volume equals
		// endVolume exactly and the loop ends.
		while(source.volume != endVolume)
		{
			source.volume = Mathf.Lerp(startVolume, endVolume, (Time.time - startTime)/fadeTime);
			yield return new WaitForEndOfFrame();
		}
		isFadingVolume = false;
	}

	public void FadePitchInHalfASecond(float pitch)
	{
		if(pitchFade != null) StopCoroutine(pitchFade);
		pitchFade = StartCoroutine(FadePitch(pitch, 0.5f));
	}

	IEnumerator FadePitch(float endPitch, float fadeTime)
	{
		isFadingPitch = true;
		float startPitch = source.pitch;
		float startTime = Time.time;
		while(source.pitch != endPitch)
		{
			source.pitch = Mathf.Lerp(startPitch, endPitch, (Time.time - startTime)/fadeTime);
			yield return new WaitForEndOfFrame();
		}
		isFadingPitch = false;
	}

	public void SetDistanceMute(bool mute)
	{
		distanceMuted = mute;	
		// Only an active, enabled component is toggled, and the AudioSource's enabled state keeps
		// a stop or restart from being repeated.
		if(gameObject.activeInHierarchy && enabled)
		{
			if(distanceMuted == true && source.enabled == true)
			{
				OnDisable();
			}
			else if(distanceMuted == false && source.enabled == false)
			{
				OnEnable();
			}
		}
	}

	public void SetVolumeMultipier(float multipier)
	{
		// Scales the cached starting volume, so calls don't compound: 0.8 with 0.5 gives 0.4. A
		// running volume fade overwrites this on its next frame.
		source.volume = originalVolume * multipier;
	}

	void OnDestroy()
	{
		SoundManager.RegisterAmbientSource(this, false);
	}
}
